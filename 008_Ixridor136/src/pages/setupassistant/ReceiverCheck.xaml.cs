/*
 * Provides the setup page that confirms the receiver delivers a signal, judged only by whether the
 * first RC input channel is non-zero. The page is skipped when that already holds at entry.
 * Otherwise activation enables RC input and subscribes to its event, and each update, run on the
 * UI thread, switches the icon, the text and the Next button between OK and error. Deactivation
 * reverses both steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for ReceiverCheck.xaml
    /// </summary>
    public partial class ReceiverCheck : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;
        /// <summary>
        /// Result of the latest channel check, set on every update that carries input data.
        /// </summary>
        private bool rcok;

        public ReceiverCheck(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // The page starts in the error state until the first input update arrives.
            lblState.Content = (string)FindResource("SETUP_RECEIVERCHECK_ERROR");
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_RECEIVERCHECK");
        }

        public bool canEnter()
        {
            // Entry is allowed when there is no input yet or channel 0 reads 0; a non-zero channel
            // 0 means the receiver already works, so the page is skipped.
            bool rccheck = false;
            communication.messages.RAWRCInputMessage rcInput = IxridorDevice.getInstance().rcInput;

            if (rcInput != null)
            {
                if (rcInput.channels[0] != 0)
                {
                    rccheck = true;
                }
            }
            return !rccheck;
        }

        public void activated()
        {
            parentFrame.enableNextButton(false);
            // RC input is on only while this page is shown; deactivated turns it off again.
            IxridorInterface.rcInputEnabled = true;
            IxridorDevice.getInstance().RCInputAvailable += OnRCInputAvailable;
        }

        public void deactivated(bool moveForward)
        {
            IxridorInterface.rcInputEnabled = false;
            IxridorDevice.getInstance().RCInputAvailable -= OnRCInputAvailable;
        }

        private void OnRCInputAvailable(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                communication.messages.RAWRCInputMessage rcInput = IxridorDevice.getInstance().rcInput;

                if (rcInput != null)
                {
                    // A null rcInput leaves the icon, the text and the button as the previous
                    // update set them.
                    rcok = rcInput.channels[0] != 0;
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
