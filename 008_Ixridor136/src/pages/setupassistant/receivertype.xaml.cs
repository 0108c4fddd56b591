/*
 * A wizard page lets the user pick a receiver type and confirms that live RC input arrives. On
 * activation it disables Next, turns on the global RC input flag, subscribes to the device's
 * RCInputAvailable event and checks the radio button that matches the stored
 * "system.rcin_receivertype" value. Deactivation clears the flag and removes the subscription.
 * Each input event is marshalled to the UI thread, where a nonzero first channel enables Next and
 * shows the ok image and text. Clicking a radio button records its code, and the configuration is
 * sent on a background thread only when that code differs from the stored value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.communication.messages;
using System.Threading;
using System.Windows.Threading;

namespace Ixridor_1_3_6.pages.setupassistant
{
    public partial class ReceiverType : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Host wizard frame, used only to switch the Next button on and off.
        /// </summary>
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// Code of the last clicked radio button; every click handler overwrites it before
        /// saveReceiverType reads it.
        /// </summary>
        private int receiverType = 5;

        public ReceiverType(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
            // The page starts in the error state until OnRCInputAvailable sees a valid frame.
            lblState.Content = (string)FindResource("SETUP_RECEIVERCHECK_ERROR");
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_RECEIVERTYPE");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
            // Next stays disabled until an input event shows a nonzero first channel.
            parentFrame.enableNextButton(false);

            // ENABLE DEVICE RC INPUT
            IxridorInterface.rcInputEnabled = true;

            // LISTEN TO RC INPUT
            IxridorDevice.getInstance().RCInputAvailable += OnRCInputAvailable;

            // SET SELECTION BASED ON CONFIG VALUE
            long? value = IxridorDevice.getInstance().getConfigValue("system.rcin_receivertype");
            if (value != null && value != null)
            {
                // Each case must use the same code as the matching click handler below. A stored
                // code with no case here, such as 1, leaves the radio buttons as they were.
                switch (value)
                {
                    case 2:
                        typePPM.IsChecked = true;
                        break;

                    case 3:
                        typeSBUS.IsChecked = true;
                        break;

                    case 4:
                        typeHOTT.IsChecked = true;
                        break;

                    case 5:
                        typeSRXL.IsChecked = true;
                        break;

                    case 6:
                        typeJETI.IsChecked = true;
                        break;

                    case 9:
                        typeJETIEX.IsChecked = true;
                        break;

                    case 7:
                        typeJR.IsChecked = true;
                        break;

                    case 8:
                        typeHitec.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Undoes both steps of activated; moveForward is ignored. Removing the handler matters
        /// because each activation adds it again, so without it a re-entered page would handle
        /// every event twice.
        /// </summary>
        public void deactivated(bool moveForward)
        {
            // DISABLE RC INPUT
            IxridorInterface.rcInputEnabled = false;

            // STOP LISTENING TO RC INPUT
            IxridorDevice.getInstance().RCInputAvailable -= OnRCInputAvailable;
        }

        private void OnRCInputAvailable(object sender, EventArgs e)
        {
            // The event may be raised off the UI thread, and WPF controls may only be touched from
            // their own thread. BeginInvoke queues the work, so rcInput is read when the work
            // runs, not when the event fired.
            Dispatcher.BeginInvoke(
                new System.Action(() =>
                {
                    RAWRCInputMessage rcInput = IxridorDevice.getInstance().rcInput;
                    if (rcInput != null)
                    {
                        // A first channel of 0 counts as no signal; any other value enables Next.
                        bool valid = rcInput.channels[0] != 0;
                        parentFrame.enableNextButton(valid);
                        if (valid)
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
                })
                , new object[0]);
        }
        
        /// <summary>
        /// Each handler sets the code that activated's switch maps back to the same radio button.
        /// </summary>
        private void typePPM_Click(object sender, EventArgs e)
        {
            receiverType = 2;
            saveReceiverType();
        }

        private void typeSBUS_Click(object sender, EventArgs e)
        {
            receiverType = 3;
            saveReceiverType();
        }

        private void typeHOTT_Click(object sender, EventArgs e)
        {
            receiverType = 4;
            saveReceiverType();
        }

        private void typeSRXL_Click(object sender, EventArgs e)
        {
            receiverType = 5;
            saveReceiverType();
        }

        private void typeJETI_Click(object sender, EventArgs e)
        {
            receiverType = 6;
            saveReceiverType();
        }

        private void typeJETIEX_Click(object sender, EventArgs e)
        {
            receiverType = 9;
            saveReceiverType();
        }

        private void typeJR_Click(object sender, EventArgs e)
        {
            receiverType = 7;
            saveReceiverType();
        }

        private void typeHitec_Click(object sender, EventArgs e)
        {
            receiverType = 8;
            saveReceiverType();
        }

        private void saveReceiverType()
        {
            long? value = IxridorDevice.getInstance().getConfigValue("system.rcin_receivertype");
            // If the stored value is 3 and SBUS (3) is clicked again, nothing is written or sent.
            // Clicking PPM (2) writes 2 and starts a send. A missing stored value always leads to
            // a save.
            if (value == null || value != receiverType)
            {
                IxridorDevice.getInstance().setConfigValue("system.rcin_receivertype", receiverType);
                // The send runs on its own thread, so the click handler returns without waiting
                // for it.
                Thread t = new Thread(new ThreadStart(saveReceiverTypeThread));
                t.Start();
            }
        }

        /// <summary>
        /// The argument true is passed through unchanged; its meaning lies in IxridorDevice.
        /// </summary>
        private void saveReceiverTypeThread()
        {
            IxridorDevice.getInstance().sendConfiguration(true);
        }
    }
}
