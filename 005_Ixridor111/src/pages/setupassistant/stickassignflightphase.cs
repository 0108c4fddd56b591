/*
 * Assigns the receiver channel for the flight-mode switch in the setup assistant. While the page
 * is active, RC input and the selector's automatic channel pick are switched on. On leaving, both
 * are switched off and the selected index is written to the "mode_234" channel-mapping config
 * entry. This page makes no enableNextButton call, so leaving index 18 selected does not block
 * Next.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.pages.receiver;

namespace Ixridor_1_1_1.pages.setupassistant
{
    public partial class StickAssignFlightphase : UserControl, SetupAssistantPageInterface
    {
        private const int CHANNEL_OFF = 18;
        private SetupAssistantFrame parentFrame;

        public StickAssignFlightphase(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            this.channelSelector.ChannelName = (string)this.FindResource("RECEIVER_FLIGHTMODE_234");

            // Index 18 is the starting selection; if the user picks nothing, this value is what
            // deactivated() stores.
            this.channelSelector.SelectedIndex = CHANNEL_OFF;
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_STICKASSIGN");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
            IxridorInterface.rcInputEnabled = true;
            this.channelSelector.AutoSelectChannel = true;
        }

        public void deactivated()
        {
            IxridorInterface.rcInputEnabled = false;
            this.channelSelector.AutoSelectChannel = false;

            // Only updates the stored config value; nothing in this class uploads it.
            IxridorDevice.getInstance().setConfigValue("system.rcin_channelmapping.mode_234", this.channelSelector.SelectedIndex);
        }
    }
}
