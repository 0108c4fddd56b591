/*
 * Guides calibration of the proportional flap receiver channel. It shows the raw reading on a
 * banded progress bar and as a halved value compared against ideal points. activated disables
 * Next, clears the application's rcInputEnabled flag and subscribes to device status. Each status
 * update is marshalled to the UI thread, where the bar, labels and Next button are refreshed. Next
 * is enabled only while the control sits at the centre point. deactivated unsubscribes and sends
 * an RC input calibration message with fullcalibration set to 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for ReceiverCalibrateFlaps.xaml
    /// </summary>
    public partial class ReceiverCalibrateFlaps : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public ReceiverCalibrateFlaps(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // The bands below are in bar units, which are the raw reading minus 3000. The green
            // bands sit near -950, 0 and +950, each with orange margins beside it.
            this.prgFlaps.Padding = 12;

            this.prgFlaps.addBackroundRange(-1100, -1000, Color.FromRgb(236, 141, 56));
            this.prgFlaps.addBackroundRange(1000, 1100, Color.FromRgb(236, 141, 56));

            this.prgFlaps.addBackroundRange(-1000, -900, Color.FromRgb(100, 210, 70));
            this.prgFlaps.addBackroundRange(900, 1000, Color.FromRgb(100, 210, 70));

            this.prgFlaps.addBackroundRange(-900, -800, Color.FromRgb(236, 141, 56));
            this.prgFlaps.addBackroundRange(800, 900, Color.FromRgb(236, 141, 56));

            // The ±40 green band matches the centre check below: raw readings of 2960..3040 halve
            // to 1480..1520.
            this.prgFlaps.addBackroundRange(-40, 40, Color.FromRgb(100, 210, 70));
            this.prgFlaps.addBackroundRange(-195, -40, Color.FromRgb(236, 141, 56));
            this.prgFlaps.addBackroundRange(40, 195, Color.FromRgb(236, 141, 56));

            this.prgFlaps.Foreground = new SolidColorBrush(Color.FromArgb(80, 100, 100, 100));
        }

        private void OnStatusDataAvailable(object sender, EventArgs args)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage msg = IxridorDevice.getInstance().statusData;
                if (msg != null)
                {
                    bool valueState = false;
                    bool labelState = false;

                    // The bar shows the raw reading minus 3000, while the label shows it halved. A
                    // raw reading of 3000 gives bar 0 and value 1500.
                    this.prgFlaps.Value = msg.rcin_flaps_proportional_flaps - 3000;

                    int value = msg.rcin_flaps_proportional_flaps/2;

                    // The three wide windows do not overlap, so at most one branch sets the ideal
                    // value per update.
                    if (value > 1400 && value < 1600)
                    {
                        // 1500
                        if (value > 1480 && value < 1520)
                        {
                            valueState = true;
                        }
                        labelState = true;
                        lblIdealValue.Content = 1500;
                    }
                    // For example, a raw reading of 3960 halves to 1980, which lies inside
                    // 1950..2000, so the label turns green with ideal 1990.
                    if (value > 1900 && value < 2100)
                    {
                        // 1990
                        if (value > 1950 && value < 2000)
                        {
                            valueState = true;
                        }
                        labelState = true;
                        lblIdealValue.Content = 1990;
                    }
                    if (value > 900 && value < 1100)
                    {
                        // 1010
                        if (value > 1000 && value < 1050)
                        {
                            valueState = true;
                        }
                        labelState = true;
                        lblIdealValue.Content = 1010;
                    }
                    // Only a value inside 1480..1520 enables Next; in-range end positions turn the
                    // label green without enabling it. Content holds a boxed int, so it is
                    // compared through its string form.
                    parentFrame.enableNextButton(labelState && valueState && lblIdealValue.Content.ToString() == "1500");

                    // The label is green inside the tight window, orange in the wide window
                    // outside it, and transparent outside every window.
                    lblValue.Background = new SolidColorBrush(labelState ? (valueState ? Color.FromRgb(100, 210, 70) : Color.FromRgb(236, 141, 56)) : Colors.Transparent);
                    lblValue.Content = value;
                    lblIdealText.Visibility = labelState ? Visibility.Visible : Visibility.Hidden;
                    lblIdealValue.Visibility = labelState ? Visibility.Visible : Visibility.Hidden;
                }
            }));
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_CALIB");
        }

        public bool canEnter()
        {
            // The presence of this key alone shows the page, whatever its value and whatever the
            // flap choices.
            if (parentFrame.CustomData.ContainsKey(FlapsSettings.ShowFlapsCalibrationKey))
            {
                return true;
            }

            return (parentFrame.CustomData.ContainsKey(FlapsSettings.FlapsActivatedKey) &&
                   (bool)parentFrame.CustomData[FlapsSettings.FlapsActivatedKey] == true &&
                   (FlapsSettings.FlapsControl)parentFrame.CustomData[FlapsSettings.FlapsControlKey] == FlapsSettings.FlapsControl.PROPORTIONAL &&
                   (FlapsSettings.FlapsType)parentFrame.CustomData[FlapsSettings.FlapsTypeKey] != FlapsSettings.FlapsType.FLAPS4_SPOILER);
        }

        public void activated()
        {
            // Next stays disabled until a status update reports a centred value.
            parentFrame.enableNextButton(false);
            IxridorInterface.rcInputEnabled = false;
            
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusDataAvailable);
        }

        public void deactivated(bool moveForward)
        {
            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusDataAvailable);

            // Sent on leaving whether the user moves forward or back.
            RCInputCalibrationMessage msg = new RCInputCalibrationMessage();
            msg.fullcalibration = 0;
            IxridorDevice.getInstance().sendMessageAndReceive(RCInputCalibrationMessage.RCINPUT_CALIBRATION, msg.getBuffer());
        }

    }
}
