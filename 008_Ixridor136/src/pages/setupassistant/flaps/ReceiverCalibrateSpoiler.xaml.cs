/*
 * Guides calibration of the proportional spoiler receiver channel. It uses the same status-driven
 * bar and label display as the flap calibration page. Here only the two end positions are checked,
 * and Next is enabled from the start, so the readings guide the user without blocking progress.
 * deactivated unsubscribes and sends an RC input calibration message with fullcalibration set to
 * 0.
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
    /// Interaction logic for ReceiverCalibrateSpoiler.xaml
    /// </summary>
    public partial class ReceiverCalibrateSpoiler : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Hosting frame; its CustomData decides whether this page is entered.
        /// </summary>
        private SetupAssistantFrame parentFrame;

        public ReceiverCalibrateSpoiler(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);


            this.prgSpoiler.Padding = 12;

            // In bar units (raw reading minus 3000), the low-end green band -1050..-970
            // corresponds to raw readings of 1950..2030. The high-end green band 900..1000
            // corresponds to raw readings of 3900..4000.
            this.prgSpoiler.addBackroundRange(-1100, -1050, Color.FromRgb(236, 141, 56));
            this.prgSpoiler.addBackroundRange(-1050, -970, Color.FromRgb(100, 210, 70));
            this.prgSpoiler.addBackroundRange(-970, -830, Color.FromRgb(236, 141, 56));

            this.prgSpoiler.addBackroundRange(1000, 1100, Color.FromRgb(236, 141, 56));
            this.prgSpoiler.addBackroundRange(900, 1000, Color.FromRgb(100, 210, 70));
            this.prgSpoiler.addBackroundRange(800, 900, Color.FromRgb(236, 141, 56));

            this.prgSpoiler.Foreground = new SolidColorBrush(Color.FromArgb(80, 100, 100, 100));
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

                    // As on the flap page, the bar shows the raw reading minus 3000 and the label
                    // shows it halved.
                    this.prgSpoiler.Value = msg.rcin_flaps_proportional_spoiler - 3000;

                    int value = msg.rcin_flaps_proportional_spoiler / 2;
                    // There is no centre window here; only the end positions around 1990 and 990
                    // are judged.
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
                    // For example, a raw reading of 1990 halves to 995, which lies inside
                    // 970..1020, so the label turns green with ideal 990.
                    if (value > 900 && value < 1100)
                    {
                        // 990
                        if (value > 970 && value < 1020)
                        {
                            valueState = true;
                        }
                        labelState = true;
                        lblIdealValue.Content = 990;
                    }
                    // The label is green inside a tight window, orange elsewhere in a wide window,
                    // and transparent otherwise.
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
            // The presence of this key alone shows the page, regardless of the flap choices.
            if (parentFrame.CustomData.ContainsKey(FlapsSettings.ShowSpoilerCalibrationKey))
            {
                return true;
            }
            // Unlike the flap calibration page, any flap type is accepted, and SWITCH_PROPORTIONAL
            // qualifies as well as PROPORTIONAL.
            return (parentFrame.CustomData.ContainsKey(FlapsSettings.FlapsActivatedKey) &&
                   (bool)parentFrame.CustomData[FlapsSettings.FlapsActivatedKey] == true &&
                   ((FlapsSettings.FlapsControl)parentFrame.CustomData[FlapsSettings.FlapsControlKey] == FlapsSettings.FlapsControl.PROPORTIONAL ||
                    (FlapsSettings.FlapsControl)parentFrame.CustomData[FlapsSettings.FlapsControlKey] == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL));
        }

        public void activated()
        {
            // Next is enabled immediately; the status handler never changes it.
            parentFrame.enableNextButton(true);
            IxridorInterface.rcInputEnabled = false;
            
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusDataAvailable);
        }

        public void deactivated(bool moveForward)
        {
            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusDataAvailable);

            // Sent on leaving whether the user moves forward or back, as on the flap calibration
            // page.
            RCInputCalibrationMessage msg = new RCInputCalibrationMessage();
            msg.fullcalibration = 0;
            IxridorDevice.getInstance().sendMessageAndReceive(RCInputCalibrationMessage.RCINPUT_CALIBRATION, msg.getBuffer());
        }

    }
}
