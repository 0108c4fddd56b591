using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for StickAssignFlaps.xaml
    /// </summary>
    public partial class StickAssignFlaps : System.Windows.Controls.UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        // Constructor to initialize the control
        public StickAssignFlaps(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;

            // Load the XAML file
            InitializeComponent();

            // Add the resources of the form
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Set the channel to none, so we catch the first movement
            channelSelector.SelectedIndex = 18;
            channelSelector.ChannelName = (string)FindResource("RECEIVER_FLAPS");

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
            // Only for purely proportional control, and never for the spoiler layout. With that
            // layout the spoiler channel page takes this role instead.
            return (parentFrame.CustomData.ContainsKey("flaps_activated") &&
                (bool)parentFrame.CustomData["flaps_activated"] &&
                (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"] == FlapsSettings.FlapsControl.PROPORTIONAL &&
                !((FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS4_SPOILER));
        }

        // Gets called if the page is loaded
        public void activated()
        {
            // Live receiver input lets the selector pick a channel by detecting stick movement
            // while this page is shown.
            IxridorInterface.rcInputEnabled = true;
            channelSelector.AutoSelectChannel = true;
            // Next stays disabled while index 18, the "none" entry set in the constructor, is
            // selected. This forces the user to move a control first.
            parentFrame.enableNextButton(!(channelSelector.SelectedIndex == 18));
        }

        // Gets called if the page is left
        public void deactivated(bool moveForward)
        {
            // Input capture is switched off before saving so the selection cannot change
            // afterwards.
            IxridorInterface.rcInputEnabled = false;
            channelSelector.AutoSelectChannel = false;
            // The mapping is written and sent whenever the page is left, whether moving forward or
            // back. That can include index 18 after going back.
            communication.IxridorDevice.getInstance().setConfigValue("system.rcin_channelmapping.flaps_proportional_flaps", channelSelector.SelectedIndex);
            communication.IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnChannelSelectionChanged(object sender, EventArgs args)
        {
            // The handler is attached after the initial index is set, so construction does not
            // touch the Next button.
            parentFrame.enableNextButton(!(channelSelector.SelectedIndex == 18));
        }
    }
}
