using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for StickAssignSpoiler.xaml
    /// </summary>
    public partial class StickAssignSpoiler : System.Windows.Controls.UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        // Constructor to initialize the control
        public StickAssignSpoiler(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;

            // Load the XAML file
            InitializeComponent();

            // Add the resources of the form
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Set the channel to none, so we catch the first movement
            channelSelector.SelectedIndex = 18;
            channelSelector.ChannelName = (string)FindResource("RECEIVER_SPOILER");

            // Add the callback
            channelSelector.SelectionChanged += OnChannelSelectionChanged;
        }

        // Get the name of the step
        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_STICKASSIGN");
        }

        // Check if the page has to be shown or if it can be skipped
        public bool canEnter()
        {
            // Shown for either proportional mode. Proportional spoiler can come from proportional
            // control or from switch control with the spoiler checkbox set.
            return (parentFrame.CustomData.ContainsKey("flaps_activated") &&
                (bool)parentFrame.CustomData["flaps_activated"] &&
                ((FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"] == FlapsSettings.FlapsControl.PROPORTIONAL ||
                (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"] == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL));
        }

        // Gets called if the page is loaded
        public void activated()
        {
            IxridorInterface.rcInputEnabled = true;
            channelSelector.AutoSelectChannel = true;
            // Same gate as the flaps page: Next is blocked until a channel other than index 18 is
            // picked.
            parentFrame.enableNextButton(!(channelSelector.SelectedIndex == 18));
        }

        // Gets called if the page is left
        public void deactivated(bool moveForward)
        {
            // Capture stops before the spoiler mapping is saved and sent.
            IxridorInterface.rcInputEnabled = false;
            channelSelector.AutoSelectChannel = false;
            // Saved and sent on every exit, in either direction.
            communication.IxridorDevice.getInstance().setConfigValue("system.rcin_channelmapping.flaps_proportional_spoiler", channelSelector.SelectedIndex);
            communication.IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnChannelSelectionChanged(object sender, EventArgs args)
        {
            parentFrame.enableNextButton(!(channelSelector.SelectedIndex == 18));
        }
    }
}
