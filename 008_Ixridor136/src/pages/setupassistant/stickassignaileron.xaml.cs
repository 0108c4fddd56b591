/*
 * A wizard page lets the user pick the aileron input channel and stores the choice in
 * "system.rcin_channelmapping.aileron". While the page is active, RC input and the selector's
 * AutoSelectChannel are on. Next is enabled only while the selected index is not 18, and it is
 * re-checked on activation and on every selection change. The page is skipped when the frame's
 * CustomData holds "AILERON" set to false.
 */
using System;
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
    public partial class StickAssignAileron : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public StickAssignAileron(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
            // Start at index 18, which keeps Next disabled until another channel is chosen.
            channelSelector.SelectedIndex = 18;
            channelSelector.ChannelName = (string)FindResource("RECEIVER_AILERON");
            channelSelector.SelectionChanged += OnChannelSelectionChanged;
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_STICKASSIGN");
        }

        public bool canEnter()
        {
            // A missing key counts as enabled. A stored value that is not a bool makes the cast
            // throw.
            return !parentFrame.CustomData.ContainsKey("AILERON") || ((bool)parentFrame.CustomData["AILERON"]);
        }

        public void activated()
        {
            IxridorInterface.rcInputEnabled = true;
            channelSelector.AutoSelectChannel = true;
            // The selector keeps its index between visits, so Next is enabled at once if a channel
            // was picked earlier.
            parentFrame.enableNextButton(channelSelector.SelectedIndex != 18);
        }

        public void deactivated(bool moveForward)
        {
            // DISABLE RC INPUT
            IxridorInterface.rcInputEnabled = false;

            channelSelector.AutoSelectChannel = false;
            // Written on every exit, forward or back, so leaving without a choice stores 18.
            IxridorDevice.getInstance().setConfigValue("system.rcin_channelmapping.aileron", channelSelector.SelectedIndex);
        }

        void OnChannelSelectionChanged(object sender, EventArgs args)
        {
            parentFrame.enableNextButton(channelSelector.SelectedIndex != 18);
        }
    }
}
