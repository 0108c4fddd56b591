/*
 * Assigns the receiver channel for aileron in the setup assistant. The channel selector starts at
 * index 18, which this page treats as "not assigned", since Next is enabled only for any other
 * index. While the page is active, RC input and the selector's automatic channel pick are switched
 * on. On leaving, both are switched off and the selected index is written to the aileron
 * channel-mapping config entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.pages.receiver;

namespace Ixridor_1_1_1.pages.setupassistant
{
    public partial class StickAssignAileron : UserControl, SetupAssistantPageInterface
    {
        private const int CHANNEL_OFF = 18;
        private SetupAssistantFrame parentFrame;

        public StickAssignAileron(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            this.channelSelector.ChannelName = (string)this.FindResource("RECEIVER_AILERON");

            this.channelSelector.SelectedIndex = CHANNEL_OFF;
            // Keeps Next in step with each selection change while the page is shown.
            this.channelSelector.SelectionChanged += OnChannelSelectionChanged;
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
            // Sets Next at once, because a selection kept from an earlier visit raises no change
            // event.
            this.parentFrame.enableNextButton(this.channelSelector.SelectedIndex != CHANNEL_OFF);
        }

        public void deactivated()
        {
            IxridorInterface.rcInputEnabled = false;
            this.channelSelector.AutoSelectChannel = false;

            // The raw index is stored, so 18 is written when nothing was chosen. Nothing in this
            // class uploads the configuration.
            IxridorDevice.getInstance().setConfigValue("system.rcin_channelmapping.aileron", this.channelSelector.SelectedIndex);
        }

        private void OnChannelSelectionChanged(object sender, EventArgs args)
        {
            this.parentFrame.enableNextButton(this.channelSelector.SelectedIndex != CHANNEL_OFF);
        }


    }
}
