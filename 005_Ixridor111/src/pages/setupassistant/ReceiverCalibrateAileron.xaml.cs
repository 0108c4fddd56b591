/*
 * Setup assistant page that shows the live aileron receiver input while it is calibrated.
 * Activating the page disables Next, sends the configuration, turns rcInputEnabled off and
 * subscribes to the device's StatusDataAvailable event. Each status update is queued to the UI
 * thread, drawn on the bar and checked against three target positions. Back and Next are enabled
 * only while the stick is held in the tight centre window. Deactivating the page unsubscribes and
 * sends an RCInputCalibrationMessage with fullcalibration set to 0.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Ixridor_1_1_1.pages;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.pages.setupassistant;
using System.Windows.Media;

namespace Ixridor_1_1_1.pages.setupassistant
{
    public partial class ReceiverCalibrateAileron : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public ReceiverCalibrateAileron(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            prgAileron.Padding = 12;
            // The bar shows the raw input minus 3000, so these bands line up with the windows in
            // OnStatusDataAvailable. Green covers -40..40 at centre (raw 3000, v 1500) and
            // -1000..-900 and 900..1000 at the two ends, with orange bands just around each.
            prgAileron.addBackroundRange(-1100, -1000, Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(1000, 1100, Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(-1000, -900, Color.FromRgb(100, 210, 70));
            prgAileron.addBackroundRange(900, 1000, Color.FromRgb(100, 210, 70));
            prgAileron.addBackroundRange(-900, -800, Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(800, 900, Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(-40, 40, Color.FromRgb(100, 210, 70));
            prgAileron.addBackroundRange(-195, -40, Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(40, 195, Color.FromRgb(236, 141, 56));
            prgAileron.Foreground = new SolidColorBrush(Color.FromArgb(80, 100, 100, 100));
        }

        private void OnStatusDataAvailable(object sender, EventArgs args)
        {
            // All control updates are queued through BeginInvoke onto this control's Dispatcher,
            // so the event handler itself returns at once.
            Dispatcher.BeginInvoke(new Action(delegate()
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;

                if (status != null)
                {
                    bool aok = false;
                    bool rcok = false;

                    prgAileron.Value = status.rcin_aileron - 3000;

                    // The three windows on v (half the raw value) do not overlap, so at most one
                    // of them matches. A value outside all three leaves rcok false and
                    // lblIdealValue unchanged. Example: raw 2040 gives v 1020, which falls inside
                    // 900..1100 and the tighter 1000..1050, so it is ok with ideal 1010, and the
                    // bar shows -960 in a green band.
                    int v = status.rcin_aileron / 2;
                    if (v > 1400 && v < 1600)
                    {
                        if (v > 1480 && v < 1520) aok = true;
                        rcok = true;
                        lblIdealValue.Content = 1500;
                    }
                    if (v > 1900 && v < 2100)
                    {
                        if (v > 1950 && v < 2000) aok = true;
                        rcok = true;
                        lblIdealValue.Content = 1990;
                    }
                    if (v > 900 && v < 1100)
                    {
                        if (v > 1000 && v < 1050) aok = true;
                        rcok = true;
                        lblIdealValue.Content = 1010;
                    }

                    // Both buttons require the centre window (ideal 1500) with the tight check
                    // passed, so the page can only be left with the stick near 1500.
                    parentFrame.enableBackButton(rcok && aok && (lblIdealValue.Content.ToString() == "1500"));
                    parentFrame.enableNextButton(rcok && aok && (lblIdealValue.Content.ToString() == "1500"));

                    lblValue.Background = new SolidColorBrush(rcok ? (aok ? Color.FromRgb(100, 210, 70) : Color.FromRgb(236, 141, 56)) : Colors.Transparent);
                    lblValue.Content = v;
                    lblIdealText.Visibility = rcok ? Visibility.Visible : Visibility.Hidden;
                    lblIdealValue.Visibility = rcok ? Visibility.Visible : Visibility.Hidden;
                }
            }));
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_CALIB");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
            parentFrame.enableNextButton(false);

            IxridorDevice.getInstance().sendConfiguration(true);

            IxridorInterface.rcInputEnabled = false;
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusDataAvailable);
        }

        public void deactivated()
        {
            // A new EventHandler for the same method on the same instance compares equal, so this
            // removes the handler added in activated.
            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusDataAvailable);

            RCInputCalibrationMessage m = new RCInputCalibrationMessage();
            m.fullcalibration = 0;
            IxridorDevice.getInstance().sendMessage(RCInputCalibrationMessage.RCINPUT_CALIBRATION, m.getBuffer());
            IxridorDevice.getInstance().readMessage();
        }


    }
}
