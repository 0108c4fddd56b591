/*
 * Implements the elevator step of receiver calibration. While the page is shown, it listens for
 * device status updates and reflects rcin_elevator twice: on a centred bar, and as a halved value
 * tested against a centre window around 1500 and two end windows around 1990 and 1010. The work
 * for each update is queued to the UI thread. Next is offered only while the reading sits in the
 * narrow centre band. Leaving the page removes the listener and sends a calibration message with
 * fullcalibration set to 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for ReceiverCalibrateElevator.xaml
    /// </summary>
    public partial class ReceiverCalibrateElevator : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Owning frame, needed for the Next button and the CustomData skip flags.
        /// </summary>
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// Builds one calibration page for the elevator channel.
        /// </summary>
        public ReceiverCalibrateElevator(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Bar values are raw minus 3000; green covers ±40 and ±900 to ±1000, and orange covers
            // the neighbouring ranges. A displayed 1010 is raw 2020, which is bar -980, inside the
            // lower green zone.
            prgElevator.Padding = 12;
            prgElevator.addBackroundRange(-1100, -1000, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgElevator.addBackroundRange(1000, 1100, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgElevator.addBackroundRange(-1000, -900, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgElevator.addBackroundRange(900, 1000, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgElevator.addBackroundRange(-900, -800, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgElevator.addBackroundRange(800, 900, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgElevator.addBackroundRange(-40, 40, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgElevator.addBackroundRange(-195, -40, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgElevator.addBackroundRange(40, 195, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgElevator.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(80, 100, 100, 100));
        }

        private void OnStatusDataAvailable(object sender, EventArgs args)
        {
            // Status events can arrive on a non-UI thread, so the update is posted to the
            // dispatcher and reads whatever statusData holds when it runs.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage statusBuffer = IxridorDevice.getInstance().statusData;
                if (statusBuffer != null)
                {
                    bool isIdeal = false;
                    bool isValid = false;

                    prgElevator.Value = (statusBuffer.rcin_elevator - 3000);
                    // Halving truncates: raw 2999 gives 1499 while the bar shows -1.
                    int value = statusBuffer.rcin_elevator / 2;

                    // The windows are disjoint and their bounds exclusive; in the centre window
                    // 1401–1599 is valid and 1481–1519 is ideal.
                    if (value > 1400 && value < 1600)
                    {
                        if (value > 1480 && value < 1520)
                        {
                            isIdeal = true;
                        }
                        isValid = true;
                        lblIdealValue.Content = 1500;
                    }
                    if (value > 1900 && value < 2100)
                    {
                        if (value > 1950 && value < 2000)
                        {
                            isIdeal = true;
                        }
                        isValid = true;
                        lblIdealValue.Content = 1990;
                    }
                    if (value > 900 && value < 1100)
                    {
                        // The lower ideal band is 1001–1049; e.g. 1000 is valid yet shown orange.
                        if (value > 1000 && value < 1050)
                        {
                            isIdeal = true;
                        }
                        isValid = true;
                        lblIdealValue.Content = 1010;
                    }
                    // The label check separates a centre hit from an end-window hit. With no
                    // match, isValid is false, so a label left over from an earlier update cannot
                    // open Next.
                    this.parentFrame.enableNextButton(isValid && isIdeal && lblIdealValue.Content.ToString() == "1500");
                    lblValue.Background = new SolidColorBrush(isValid ? (isIdeal ? Color.FromRgb(100, 210, 70) : Color.FromRgb(236, 141, 56)) : Colors.Transparent);
                    lblValue.Content = value;
                    lblIdealText.Visibility = isValid ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    lblIdealValue.Visibility = isValid ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
            }));
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_CALIB");
        }

        public bool canEnter()
        {
            // A missing key means enter, and a stored false skips the page; a stored value that is
            // not a bool makes the cast throw.
            if (parentFrame.CustomData.ContainsKey("ELEVATOR"))
            {
                return ((bool)parentFrame.CustomData["ELEVATOR"]);
            }
            return true;
        }

        public void activated()
        {
            // Next starts disabled, then rcInputEnabled is cleared and the status handler
            // attached, so only status updates can enable Next.
            parentFrame.enableNextButton(false);
            IxridorInterface.rcInputEnabled = false;
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
        }

        public void deactivated(bool moveForward)
        {
            // Runs regardless of moveForward. The handler is detached first so later status events
            // stop updating this page, then the calibration message is sent.
            IxridorDevice.getInstance().StatusDataAvailable -= OnStatusDataAvailable;
            RCInputCalibrationMessage rcInputCalibrationMessage = new RCInputCalibrationMessage();
            rcInputCalibrationMessage.fullcalibration = 0;
            IxridorDevice.getInstance().sendMessageAndReceive(RCInputCalibrationMessage.RCINPUT_CALIBRATION, rcInputCalibrationMessage.getBuffer());
        }
    }
}
