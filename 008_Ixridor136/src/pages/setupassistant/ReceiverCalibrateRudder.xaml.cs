/*
 * Handles the rudder step of receiver calibration. The page subscribes to device status updates
 * while active and marshals each one to the UI thread. There, rcin_rudder minus 3000 drives a
 * centred bar, and rcin_rudder halved is displayed and matched against windows near 1500, 1990 and
 * 1010, with green for ideal and orange for merely valid. Next becomes available only for a
 * centre-band reading. On leaving, the page unsubscribes and sends a calibration message with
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
    /// Interaction logic for ReceiverCalibrateRudder.xaml
    /// </summary>
    public partial class ReceiverCalibrateRudder : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Owning frame; it supplies enableNextButton and the CustomData flags.
        /// </summary>
        private SetupAssistantFrame parentFrame;

        /// <summary>
        /// Builds one calibration page for the rudder channel.
        /// </summary>
        public ReceiverCalibrateRudder(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // The ranges follow the bar scale of raw minus 3000: green for ±40 and ±900 to ±1000,
            // orange for the margins between; e.g. a centred raw 3000 shows bar 0 in green.
            prgRudder.Padding = 12;
            prgRudder.addBackroundRange(-1100, -1000, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgRudder.addBackroundRange(1000, 1100, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgRudder.addBackroundRange(-1000, -900, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgRudder.addBackroundRange(900, 1000, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgRudder.addBackroundRange(-900, -800, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgRudder.addBackroundRange(800, 900, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgRudder.addBackroundRange(-40, 40, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgRudder.addBackroundRange(-195, -40, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgRudder.addBackroundRange(40, 195, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgRudder.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(80, 100, 100, 100));
        }

        private void OnStatusDataAvailable(object sender, EventArgs args)
        {
            // The handler defers the work to the UI thread because event threads are not
            // guaranteed; statusData is fetched at run time, so it may be newer than the event.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage statusBuffer = IxridorDevice.getInstance().statusData;
                if (statusBuffer != null)
                {
                    bool isIdeal = false;
                    bool isValid = false;

                    prgRudder.Value = (statusBuffer.rcin_rudder - 3000);
                    // Integer halving: raw 3039 gives 1519, the top of the centre ideal band,
                    // while 3040 gives 1520, which is only valid.
                    int value = statusBuffer.rcin_rudder / 2;

                    // Exclusive, non-overlapping windows, so a reading matches at most one of them
                    // and sets at most one target label.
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
                        // The upper ideal band is 1951–1999; a reading of 2050 is valid but not
                        // ideal.
                        if (value > 1950 && value < 2000)
                        {
                            isIdeal = true;
                        }
                        isValid = true;
                        lblIdealValue.Content = 1990;
                    }
                    if (value > 900 && value < 1100)
                    {
                        if (value > 1000 && value < 1050)
                        {
                            isIdeal = true;
                        }
                        isValid = true;
                        lblIdealValue.Content = 1010;
                    }
                    // Only a centre-window match leaves the label at 1500 with isValid true;
                    // end-window ideals such as 1990 keep Next disabled.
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
            // An absent key allows entry, and a stored false skips the page; the value must be a
            // bool or the cast throws.
            if (parentFrame.CustomData.ContainsKey("RUDDER"))
            {
                return ((bool)parentFrame.CustomData["RUDDER"]);
            }
            return true;
        }

        public void activated()
        {
            // Next stays disabled until a qualifying status update; rcInputEnabled is cleared
            // before the handler is attached.
            parentFrame.enableNextButton(false);
            IxridorInterface.rcInputEnabled = false;
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
        }

        public void deactivated(bool moveForward)
        {
            // Called on both forward and backward exits. The handler is detached before the
            // calibration message is sent, so no later event updates the page.
            IxridorDevice.getInstance().StatusDataAvailable -= OnStatusDataAvailable;
            RCInputCalibrationMessage rcInputCalibrationMessage = new RCInputCalibrationMessage();
            rcInputCalibrationMessage.fullcalibration = 0;
            IxridorDevice.getInstance().sendMessageAndReceive(RCInputCalibrationMessage.RCINPUT_CALIBRATION, rcInputCalibrationMessage.getBuffer());
        }
    }
}
