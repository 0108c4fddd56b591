/*
 * A wizard page lets the user pick the input channel for "RECEIVER_FLIGHTMODE_234" and stores the
 * selected index in "system.rcin_channelmapping.mode_234" on every deactivation. RC input and
 * AutoSelectChannel are on only while the page is active. Unlike the aileron, elevator and rudder
 * pages, this page never calls enableNextButton, so leaving index 18 selected does not block Next.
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
    public partial class StickAssignFlightphase : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public StickAssignFlightphase(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
            // Start at index 18. If nothing else is picked, 18 is what deactivated stores.
            channelSelector.SelectedIndex = 18;
            channelSelector.ChannelName = (string)FindResource("RECEIVER_FLIGHTMODE_234");
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_STICKASSIGN");
        }

        public bool canEnter()
        {
            // Returns false only when all three keys exist and all are false. For example, AILERON
            // and ELEVATOR false with RUDDER absent still enters the page.
            if (parentFrame.CustomData.ContainsKey("AILERON") && !((bool)parentFrame.CustomData["AILERON"]))
                if (parentFrame.CustomData.ContainsKey("ELEVATOR") && !((bool)parentFrame.CustomData["ELEVATOR"]))
                    if (parentFrame.CustomData.ContainsKey("RUDDER") && !((bool)parentFrame.CustomData["RUDDER"]))
                        return false;

            return true;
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
            IxridorDevice.getInstance().setConfigValue("system.rcin_channelmapping.mode_234", channelSelector.SelectedIndex);
        }
    }
}
