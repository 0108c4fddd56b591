/*
 * Setup assistant page that waits for the receiver to deliver input. It can be entered only while
 * the device has no RC input message or the first channel reads 0. While shown, it turns on
 * rcInputEnabled and listens to RCInputAvailable. It enables Next, with an ok image and text,
 * whenever channel 0 is non-zero.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_1_1.pages;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.setupassistant
{
    public partial class ReceiverCheck : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// This holds the last result of the channel 0 check and is written by OnRCInputAvailable.
        /// </summary>
        private bool rcok = false;

        public ReceiverCheck(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            lblState.Content = (string)FindResource("SETUP_RECEIVERCHECK_ERROR");
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_RECEIVERCHECK");
        }

        public bool canEnter()
        {
            // This local shadows the field, so the field is not touched here.
            bool rcok = false;

            RAWRCInputMessage raw = IxridorDevice.getInstance().rcInput;

            if (raw != null)
            {
                if (raw.channels[0] != 0)
                {
                    rcok = true;
                }
            }

            // Returns false when a non-zero first channel is already present, and true otherwise,
            // including when no input message exists yet.
            return !rcok;
            
        }

        public void activated()
        {
            parentFrame.enableNextButton(false);

            IxridorInterface.rcInputEnabled = true;
            IxridorDevice.getInstance().RCInputAvailable += new EventHandler(OnRCInputAvailable);

        }

        public void deactivated()
        {
            // This undoes both steps of activated.
            IxridorInterface.rcInputEnabled = false;
            IxridorDevice.getInstance().RCInputAvailable -= new EventHandler(OnRCInputAvailable);
        }

        private void OnRCInputAvailable(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(delegate()
            {
                RAWRCInputMessage raw = IxridorDevice.getInstance().rcInput;

                if (raw != null)
                {
                    // Only channel 0 is tested. The label keeps the error text set in the
                    // constructor until the first message arrives.
                    rcok = raw.channels[0] != 0;

                    parentFrame.enableNextButton(rcok);
                    if (rcok)
                    {
                        imageState.Source = ResourceManager.getImageResource("/res/setupassistant/ok.png");
                        lblState.Content = (string)FindResource("SETUP_RECEIVERCHECK_OK");
                    }
                    else
                    {
                        imageState.Source = ResourceManager.getImageResource("/res/setupassistant/error.png");
                        lblState.Content = (string)FindResource("SETUP_RECEIVERCHECK_ERROR");
                    }
                }
            }));
        }

    }
}
