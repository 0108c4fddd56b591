/*
 * Drives the setup page that shows the live aileron receiver input and decides when Next may be
 * pressed. On activation it subscribes to the device's status event. Each event is queued to the
 * UI thread, where the raw reading moves a centred bar and is halved into a displayed value. That
 * value is tested against a centre window and two end windows, and Next is enabled only while it
 * sits in the narrow band around 1500. Deactivation unsubscribes and then sends a calibration
 * message with fullcalibration set to 0.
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
    /// Interaction logic for ReceiverCalibrateAileron.xaml
    /// </summary>
    public partial class ReceiverCalibrateAileron : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Owning frame, used for the Next button and for the shared CustomData skip flags.
        /// </summary>
        private SetupAssistantFrame parentFrame;

        public ReceiverCalibrateAileron(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // The bar scale is raw minus 3000, so green marks the centre (±40) and both end zones
            // (±900 to ±1000), with orange margins beside each; e.g. a displayed 1990 is raw 3980,
            // which is bar 980.
            prgAileron.Padding = 12;
            prgAileron.addBackroundRange(-1100, -1000, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(1000, 1100, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(-1000, -900, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgAileron.addBackroundRange(900, 1000, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgAileron.addBackroundRange(-900, -800, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(800, 900, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(-40, 40, System.Windows.Media.Color.FromRgb(100, 210, 70));
            prgAileron.addBackroundRange(-195, -40, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgAileron.addBackroundRange(40, 195, System.Windows.Media.Color.FromRgb(236, 141, 56));
            prgAileron.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(80, 100, 100, 100));
        }

        private void OnStatusDataAvailable(object sender, EventArgs args)
        {
            // The event may be raised off the UI thread, so the update is posted to the
            // dispatcher; statusData is read when the posted work runs, not when the event fired.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage statusBuffer = IxridorDevice.getInstance().statusData;
                if (statusBuffer != null)
                {
                    bool isIdeal = false;
                    bool isValid = false;

                    // One raw reading feeds both views: raw 3010 gives bar 10 and value 1505,
                    // because integer division truncates.
                    prgAileron.Value = (statusBuffer.rcin_aileron - 3000);
                    int value = statusBuffer.rcin_aileron / 2;

                    // The three windows do not overlap, so at most one of them sets the target
                    // label; every bound is exclusive, so exactly 1400 or 1600 counts as invalid.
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
                        // The upper ideal band is 1951–1999; e.g. 1950 is valid but not ideal, so
                        // it is shown orange.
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
                    // The label test tells the centre window apart from the end windows. When no
                    // window matches, the label keeps an older target, but isValid is then false,
                    // so Next opens only for values 1481–1519.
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
            // A stored false skips this page, and a missing key lets it in; a stored value that is
            // not a bool makes the cast throw.
            if (parentFrame.CustomData.ContainsKey("AILERON"))
            {
                return ((bool)parentFrame.CustomData["AILERON"]);
            }
            return true;
        }

        public void activated()
        {
            // Next stays off until a status update lands in the centre ideal band; the
            // configuration is sent before the handler is attached.
            parentFrame.enableNextButton(false);
            IxridorDevice.getInstance().sendConfiguration(true);
            IxridorInterface.rcInputEnabled = false;
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
        }

        public void deactivated(bool moveForward)
        {
            // Runs on every exit, forward or back: the handler is detached first, then a
            // calibration message with fullcalibration 0 is sent through sendMessageAndReceive.
            IxridorDevice.getInstance().StatusDataAvailable -= OnStatusDataAvailable;
            RCInputCalibrationMessage rcInputCalibrationMessage = new RCInputCalibrationMessage();
            rcInputCalibrationMessage.fullcalibration = 0;
            IxridorDevice.getInstance().sendMessageAndReceive(RCInputCalibrationMessage.RCINPUT_CALIBRATION, rcInputCalibrationMessage.getBuffer());
        }
    }
}
