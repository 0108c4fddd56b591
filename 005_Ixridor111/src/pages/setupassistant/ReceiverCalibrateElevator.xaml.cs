/*
 * Setup assistant page that shows the live elevator receiver input while it is calibrated.
 * Activating the page disables Next, turns rcInputEnabled off and subscribes to
 * StatusDataAvailable. Each status update is marshalled to the UI thread, drawn on the bar named
 * prgAileron and classified against centre and end windows. Leaving the page unsubscribes and
 * sends an RCInputCalibrationMessage with fullcalibration 0.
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
    public partial class ReceiverCalibrateElevator : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public ReceiverCalibrateElevator(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            prgAileron.Padding = 12;
            // The bands are in bar units, which are the raw elevator value minus 3000. The green
            // -40..40 band matches v 1500, and the green bands at -1000..-900 and 900..1000 match
            // the tight end windows around v 1025 and 1975.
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
            // The handler only queues work onto the Dispatcher, and status is read again inside
            // the queued delegate when it runs.
            Dispatcher.BeginInvoke(new Action(delegate()
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;

                if (status != null)
                {
                    bool aok = false;
                    bool rcok = false;

                    prgAileron.Value = status.rcin_elevator - 3000;

                    // v is half the raw value. Example: raw 3950 gives v 1975, which falls in
                    // 1900..2100 and the tighter 1950..2000, so the label turns green with ideal
                    // 1990, while the bar shows 950. Raw 2000 gives v 1000, which is inside
                    // 900..1100 but not above 1000, so it is shown orange.
                    int v = status.rcin_elevator / 2;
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

                    // Navigation stays disabled at the end positions even when they are ok, and
                    // only the tight centre window around 1500 unlocks Back and Next.
                    parentFrame.enableBackButton(rcok && aok && (lblIdealValue.Content.ToString() == "1500"));
                    parentFrame.enableNextButton(rcok && aok && (lblIdealValue.Content.ToString() == "1500"));


                    // Green means the tight check passed, orange means only the wide window
                    // matched, and transparent means no window matched.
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

            IxridorInterface.rcInputEnabled = false;
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusDataAvailable);
        }

        public void deactivated()
        {
            // This removes the handler added in activated, because delegates for the same method
            // and instance are equal.
            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusDataAvailable);

            RCInputCalibrationMessage m = new RCInputCalibrationMessage();
            m.fullcalibration = 0;
            // readMessage is called directly after the calibration message is sent.
            IxridorDevice.getInstance().sendMessage(RCInputCalibrationMessage.RCINPUT_CALIBRATION, m.getBuffer());
            IxridorDevice.getInstance().readMessage();
        }


    }
}
