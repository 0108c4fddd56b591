/*
 * A wizard page lets the user pick the input channel for "RECEIVER_FLIGHTMODE_1_234" and stores
 * the selected index in "system.rcin_channelmapping.mode_1_234" on every deactivation. RC input
 * and AutoSelectChannel are on only while the page is active. The page is shown only when "PHASE4"
 * is true in the frame's CustomData and not every stick axis is switched off. The page never calls
 * enableNextButton.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.communication.messages;
using System.Windows.Threading;

namespace Ixridor_1_3_6.pages.setupassistant
{
    public partial class StickAssignFlightphase4 : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public StickAssignFlightphase4(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
            // Start at index 18. If nothing else is picked, 18 is what deactivated stores.
            channelSelector.SelectedIndex = 18;
            channelSelector.ChannelName = (string)FindResource("RECEIVER_FLIGHTMODE_1_234");
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_STICKASSIGN");
        }

        public bool canEnter()
        {
            // Same all-three-false rule as the other flight phase and throttle pages, checked
            // before PHASE4.
            if (parentFrame.CustomData.ContainsKey("AILERON") && !((bool)parentFrame.CustomData["AILERON"]))
                if (parentFrame.CustomData.ContainsKey("ELEVATOR") && !((bool)parentFrame.CustomData["ELEVATOR"]))
                    if (parentFrame.CustomData.ContainsKey("RUDDER") && !((bool)parentFrame.CustomData["RUDDER"]))
                        return false;

            // Unlike the axis flags, a missing PHASE4 key means the page is skipped: only an
            // explicit true enters it.
            if (parentFrame.CustomData.ContainsKey("PHASE4") && ((bool)parentFrame.CustomData["PHASE4"]))
                return true;

            return false;
        }

        public void activated()
        {
            IxridorInterface.rcInputEnabled = true;
            channelSelector.AutoSelectChannel = true;
        }

        public void deactivated(bool moveForward)
        {
            // DISABLE RC INPUT
            IxridorInterface.rcInputEnabled = false;

            channelSelector.AutoSelectChannel = false;
            // Stored whether the user moves forward or back.
            IxridorDevice.getInstance().setConfigValue("system.rcin_channelmapping.mode_1_234", channelSelector.SelectedIndex);
        }
    }
}
