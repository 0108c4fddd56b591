/*
 * Lets the user pick the RC receiver type and checks that RC input arrives. Clicking a receiver
 * button, or restoring the stored type when the page is activated, runs one click handler: it
 * records the type, highlights that button and passes the value to saveReceiverType. That method
 * writes the value to the "system.rcin_receivertype" config entry and uploads the configuration on
 * a new thread, but only if the value changed. While the page is active, each RC input event
 * updates a status icon and label and enables Next only when the throttle channel reads nonzero.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;
using System.Windows.Threading;

namespace Ixridor_1_1_1.pages.setupassistant
{
    public partial class ReceiverType : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;
        /// <summary>
        /// Background for the selected receiver button; the other five get the brush saved in
        /// normal.
        /// </summary>
        private SolidColorBrush highlighted = new SolidColorBrush(Colors.Orange);
        /// <summary>
        /// Unselected background, copied from the SRXL button's XAML background so that deselected
        /// buttons return to their original look.
        /// </summary>
        private Brush normal;

        /// <summary>
        /// Receiver codes written to and read from "system.rcin_receivertype"; activated() maps a
        /// stored code back to its button with the switch below.
        /// </summary>
        private const int RECEIVER_PPM = 2;
        private const int RECEIVER_SBUS = 3;
        private const int RECEIVER_HOTT = 4;
        private const int RECEIVER_SRXL = 5;
        private const int RECEIVER_JETI = 6;
        private const int RECEIVER_JR = 7;

        /// <summary>
        /// Starts as SRXL, but no button is highlighted until one of the click handlers runs.
        /// </summary>
        private int receiverType = ReceiverType.RECEIVER_SRXL;

        //////////////////////////////////
        // PUBLIC
        //////////////////////////////////
        public ReceiverType(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            // Merged before the FindResource lookups below so that their keys can resolve from
            // this dictionary.
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Read before any click handler runs; after that this button may already carry the
            // highlight brush.
            this.normal = typeSRXL.Background;

            // Shows the error text until the first RC input event reports a nonzero throttle
            // channel.
            lblState.Content = this.FindResource("SETUP_RECEIVERCHECK_ERROR");
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_RECEIVERTYPE");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
            // Next stays disabled until OnRCInputAvailable sees a nonzero throttle value.
            this.parentFrame.enableNextButton(false);
            IxridorInterface.rcInputEnabled = true;

            // Paired with the unsubscribe in deactivated(); without it the handler would keep
            // firing after the page is left, and each new activation would add another
            // subscription.
            IxridorDevice.getInstance().RCInputAvailable += OnRCInputAvailable;

            // Replays the stored type through its click handler to highlight its button. Because
            // saveReceiverType returns early when the stored value equals the selection, this
            // replay does not upload again. A stored code outside 2..7 matches no case, so no
            // button is highlighted.
            Nullable<long> value = IxridorDevice.getInstance().getConfigValue("system.rcin_receivertype");
            if (value != null && value.HasValue)
            {
                switch (value)
                {
                    case ReceiverType.RECEIVER_PPM:
                        this.typePPM_Click(null, null);
                        break;
                    case ReceiverType.RECEIVER_SBUS:
                        this.typeSBUS_Click(null, null);
                        break;
                    case ReceiverType.RECEIVER_HOTT:
                        this.typeHOTT_Click(null, null);
                        break;
                    case ReceiverType.RECEIVER_SRXL:
                        this.typeSRXL_Click(null, null);
                        break;
                    case ReceiverType.RECEIVER_JETI:
                        this.typeJETI_Click(null, null);
                        break;
                    case ReceiverType.RECEIVER_JR:
                        this.typeJR_Click(null, null);
                        break;
                }
            }
        }

        public void deactivated()
        {
            IxridorInterface.rcInputEnabled = false;
            // Removes the handler added in activated(), so later RC input no longer touches this
            // page.
            IxridorDevice.getInstance().RCInputAvailable -= OnRCInputAvailable;
        }

        //////////////////////////////////
        // PRIVATE
        //////////////////////////////////
        private void OnRCInputAvailable(object sender, EventArgs e)
        {
            // The UI work is queued on the control's dispatcher because WPF elements may only be
            // changed from the thread that owns them.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                 
                RAWRCInputMessage rcin = IxridorDevice.getInstance().rcInput;
                if (rcin != null)
                {
                    // Channel 0 is the throttle check. A raw value of 0 disables Next and shows
                    // the error icon; any other value, such as 1, enables Next and shows the ok
                    // icon.
                    bool throttleActive = rcin.channels[0] != 0;
                    this.parentFrame.enableNextButton(throttleActive);

                    if (throttleActive)
                    {
                        this.imageState.Source = ResourceManager.getImageResource("/res/setupassistant/ok.png");
                        this.lblState.Content = this.FindResource("SETUP_RECEIVERCHECK_OK");
                    }
                    else
                    {
                        this.imageState.Source = ResourceManager.getImageResource("/res/setupassistant/error.png");
                        this.lblState.Content = this.FindResource("SETUP_RECEIVERCHECK_ERROR");
                    }
                }
            }), null);
        }


        private void typePPM_Click(object sender, RoutedEventArgs e)
        {
            // Set before saveReceiverType is called, because that method reads this field to
            // decide whether to write and what to write.
            this.receiverType = RECEIVER_PPM;
            this.typePPM.Background = this.highlighted;
            this.typeSBUS.Background = normal;
            this.typeHOTT.Background = normal;
            this.typeSRXL.Background = normal;
            this.typeJETI.Background = normal;
            this.typeJR.Background = normal;
            // Moves keyboard focus to btnDummy so that none of the six receiver buttons keeps it.
            this.btnDummy.Focus();

            // Each of the six click handlers follows these same steps and differs only in the code
            // and the highlighted button.
            this.saveReceiverType();
        }

        private void typeSBUS_Click(object sender, RoutedEventArgs e)
        {
            this.receiverType = RECEIVER_SBUS;
            this.typePPM.Background = normal;
            this.typeSBUS.Background = this.highlighted;
            this.typeHOTT.Background = normal;
            this.typeSRXL.Background = normal;
            this.typeJETI.Background = normal;
            this.typeJR.Background = normal;
            this.btnDummy.Focus();

            this.saveReceiverType();
        }

        private void typeHOTT_Click(object sender, RoutedEventArgs e)
        {
            this.receiverType = RECEIVER_HOTT;
            this.typePPM.Background = normal;
            this.typeSBUS.Background = normal;
            this.typeHOTT.Background = this.highlighted;
            this.typeSRXL.Background = normal;
            this.typeJETI.Background = normal;
            this.typeJR.Background = normal;
            this.btnDummy.Focus();

            this.saveReceiverType();
        }

        private void typeSRXL_Click(object sender, RoutedEventArgs e)
        {
            this.receiverType = RECEIVER_SRXL;
            this.typePPM.Background = normal;
            this.typeSBUS.Background = normal;
            this.typeHOTT.Background = normal;
            this.typeSRXL.Background = this.highlighted;
            this.typeJETI.Background = normal;
            this.typeJR.Background = normal;
            this.btnDummy.Focus();

            this.saveReceiverType();
        }
        
        private void typeJETI_Click(object sender, RoutedEventArgs e)
        {
            this.receiverType = RECEIVER_JETI;
            this.typePPM.Background = normal;
            this.typeSBUS.Background = normal;
            this.typeHOTT.Background = normal;
            this.typeSRXL.Background = normal;
            this.typeJETI.Background = this.highlighted;
            this.typeJR.Background = normal;
            this.btnDummy.Focus();

            this.saveReceiverType();
        }

        private void typeJR_Click(object sender, RoutedEventArgs e)
        {
            this.receiverType = RECEIVER_JR;
            this.typePPM.Background = normal;
            this.typeSBUS.Background = normal;
            this.typeHOTT.Background = normal;
            this.typeSRXL.Background = normal;
            this.typeJETI.Background = normal;
            this.typeJR.Background = this.highlighted;
            this.btnDummy.Focus();

            this.saveReceiverType();
        }

        /// <summary>
        /// Skips the write and the upload when the device config already holds this code. When no
        /// value is stored, it always writes.
        /// </summary>
        private void saveReceiverType()
        {
            Nullable<long> value = IxridorDevice.getInstance().getConfigValue("system.rcin_receivertype");
            if (value != null && value.HasValue)
            {
                // Compares a long? with an int; for example, a stored 5 with SRXL selected returns
                // here without writing.
                if(value == receiverType)
                    return;
            }

            IxridorDevice.getInstance().setConfigValue("system.rcin_receivertype", receiverType);

            // The upload runs on a new thread, so the click handler returns without waiting for
            // sendConfiguration.
            Thread th = new Thread(new ThreadStart(saveReceiverTypeThread));
            th.Start();

        }

        private void saveReceiverTypeThread()
        {
            // Runs on the thread started in saveReceiverType, not on the UI thread.
            IxridorDevice.getInstance().sendConfiguration(true);
        }



        

    }
}
