using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for StickAssignFlapsphase.xaml
    /// </summary>
    public partial class StickAssignFlapsphase : System.Windows.Controls.UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        // Constructor to initialize the control
        public StickAssignFlapsphase(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;

            // Load the XAML file
            InitializeComponent();

            // Add the resources of the form
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Set the channel to none, so we catch the first movement
            channelSelector.SelectedIndex = 18;
            channelSelector.ChannelName = (string)FindResource("RECEIVER_FLAPS_PHASESWICH");
        }

        // Get the name of the step
        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_STICKASSIGN");
        }

        // Check if the page has to be shown or if it can be skipped
        public bool canEnter()
        {
            // Shown for both switch modes, since each needs a flap phase switch channel.
            return (parentFrame.CustomData.ContainsKey("flaps_activated") &&
                (bool)parentFrame.CustomData["flaps_activated"] &&
                ((FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"] == FlapsSettings.FlapsControl.SWITCH ||
                (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"] == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL));
        }

        // Gets called if the page is loaded
        public void activated()
        {
            IxridorInterface.rcInputEnabled = true;
            // Unlike the other assignment pages, Next is never disabled here.
            channelSelector.AutoSelectChannel = true;
        }

        // Gets called if the page is left
        public void deactivated(bool moveForward)
        {
            IxridorInterface.rcInputEnabled = false;
            channelSelector.AutoSelectChannel = false;
            // Because Next is never disabled, index 18 can be saved as the phase switch channel.
            communication.IxridorDevice.getInstance().setConfigValue("system.rcin_channelmapping.flapsphase_switch", channelSelector.SelectedIndex);
            communication.IxridorDevice.getInstance().sendConfiguration(true);
        }
    }
}
