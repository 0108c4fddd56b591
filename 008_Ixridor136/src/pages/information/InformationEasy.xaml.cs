/*
 * Displays live device information: identity and versions, flight mode and phase, uptime,
 * temperature, supply voltage, stabilisation gains, processed RC inputs, a gyro plot for three
 * axes, and a decoded status message. Two device events drive it, one for version data and one for
 * each status update. Both handlers read the device singleton's latest message and queue their UI
 * writes through the dispatcher. The status handler also rewrites the hardware label from the
 * version data, adding the display note. It rebuilds the status text only when the error bits
 * change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;
using System.Windows.Documents;

namespace Ixridor_1_3_6.pages.information
{
    /// <summary>
    /// Interaction logic for InformationEasy.xaml
    /// </summary>
    public partial class InformationEasy : UserControl
    {
        /// <summary>
        /// Bit flags of StatusMessage.errormode; several can be set at once, and each set bit adds
        /// one line to the status message.
        /// </summary>
        private const int ERRORMODE_BROWNOUT = 0x01;
        private const int ERRORMODE_WATCHDOG = 0x02;
        private const int ERRORMODE_I2C = 0x04;
        private const int ERRORMODE_GYROCALIB = 0x08;
        private const int ERRORMODE_RCCALIB = 0x10;
        private const int ERRORMODE_RCINPUT = 0x20;
        private const int ERRORMODE_UNCONFIGURED = 0x40;

        public InformationEasy()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Each axis gets a fixed colour and is added to the diagram once, so status updates
            // only append samples.
            diagramSensorAileron.color = Colors.Red;
            diagramSensorAileron.visible = true;

            diagramSensorElevator.color = Colors.Blue;
            diagramSensorElevator.visible = true;

            diagramSensorRudder.color = Colors.Green;
            diagramSensorRudder.visible = true;

            diagramm.lineList.Add(diagramSensorAileron);
            diagramm.lineList.Add(diagramSensorElevator);
            diagramm.lineList.Add(diagramSensorRudder);

            // The handlers queue their work with Dispatcher.BeginInvoke, so label updates run on
            // this control's UI thread whatever thread raises the event.
            IxridorDevice.getInstance().VersionInfoAvailable += new EventHandler(OnVersionInfoAvailable);
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusDataAvailable);
            InformationPage.pageSwitch.PageChanged += new EventHandler<PageSwitchEventArgs>(OnPageSwitch);
        }

        private void OnPageSwitch(object sender, PageSwitchEventArgs args)
        {
            if (args.page == this)
                InformationPage.pageSwitch.showSidebar(null);
        }

        private void OnVersionInfoAvailable(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Ixridor_1_3_6.communication.messages.VersionMessage versionInfo = IxridorDevice.getInstance().versionInfo;
                // Version data may not have arrived yet; a null message leaves the labels
                // unchanged.
                if (versionInfo != null)
                {
                    device.Content = VersionHelper.getDeviceNameString(versionInfo);
                    hardware.Content = VersionHelper.getHardwareVersionString(versionInfo);
                    // The software version is bold and the date plain, so a TextBlock with two
                    // inlines replaces plain string content.
                    TextBlock textBlock = new TextBlock();
                    textBlock.Inlines.Add(new Bold(new Run(VersionHelper.getSoftwareVersionString(versionInfo) + ",   ")));
                    textBlock.Inlines.Add(new Run(VersionHelper.getSoftwareDateString(versionInfo)));
                    software.Content = textBlock;
                    serial.Content = VersionHelper.getDeviceSerialString(versionInfo);
                }
            }));
        }

        private void OnStatusDataAvailable(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Ixridor_1_3_6.communication.messages.StatusMessage statusData = IxridorDevice.getInstance().statusData;
                if (statusData != null)
                {
                    Ixridor_1_3_6.communication.messages.VersionMessage versionInfo = IxridorDevice.getInstance().versionInfo;
                    // When oled_present is non-zero, the display note is added after the hardware
                    // text; without version data the label keeps its previous content.
                    if (versionInfo != null)
                        hardware.Content = VersionHelper.getHardwareVersionString(versionInfo) + ((statusData.oled_present != 0) ? " " + (string)FindResource("INFOEASY_DEVICE_WITHDISPLAY") : "");

                    // getConfigValue returns long?, and a null result compares unequal to 0, so a
                    // missing value also shows the phase.
                    long? flaps_phase_switch = IxridorDevice.getInstance().getConfigValue("system.flaps_phase_switch");
                    if (flaps_phase_switch != 0)
                        flightmode.Content = statusData.mode.ToString() + "   " + (string)FindResource("INFOEASY_PHASE") + " " + statusData.flaps_mode;
                    else
                        flightmode.Content = statusData.mode.ToString();

                    uptime.Content = calculate_uptime(statusData.uptime);
                    temperature.Content = statusData.temperature + "°";
                    voltage.Content = calculate_voltage(statusData.voltage1, statusData.voltage2);

                    // Stabi
                    gainAileron.Value = statusData.gain_aileron;
                    gainElevator.Value = statusData.gain_elevator;
                    gainRudder.Value = statusData.gain_rudder;

                    rcinputAileron.setValue(statusData.rcin_aileron_processed, statusData.rcin_aileron_processed * 2);
                    rcinputElevator.setValue(statusData.rcin_elevator_processed, statusData.rcin_elevator_processed * 2);
                    rcinputRudder.setValue(statusData.rcin_rudder_processed, statusData.rcin_rudder_processed * 2);

                    // Each update appends one sample per axis; cropLines runs after the append and
                    // before InvalidateVisual requests a redraw.
                    diagramSensorAileron.data.Add(statusData.gyro_aileron);
                    diagramSensorElevator.data.Add(statusData.gyro_elevator);
                    diagramSensorRudder.data.Add(statusData.gyro_rudder);
                    diagramm.cropLines();
                    diagramm.InvalidateVisual();

                    //Debug
                    if (statusData.errormode != lastErrormode)
                    {
                        // Example: errormode 0x05 turns the text red and lists the brownout line,
                        // then the I2C line, each ending in a newline; lines follow the order of
                        // the checks, not the bit order.
                        string message = "";
                        error.Foreground = new SolidColorBrush((statusData.errormode == 0) ? Colors.Green : Colors.Red);
                        if ((statusData.errormode & ERRORMODE_UNCONFIGURED) != 0)
                            message += FindResource("INFOEASY_STATE_NOCONFIG") + "\n";
                        if ((statusData.errormode & ERRORMODE_BROWNOUT) != 0)
                            message += FindResource("INFOEASY_STATE_BROWNOUT") + "\n";
                        if ((statusData.errormode & ERRORMODE_WATCHDOG) != 0)
                            message += FindResource("INFOEASY_STATE_WATCHDOG") + "\n";
                        if ((statusData.errormode & ERRORMODE_I2C) != 0)
                            message += FindResource("INFOEASY_STATE_I2C") + "\n";
                        if ((statusData.errormode & ERRORMODE_GYROCALIB) != 0)
                            message += FindResource("INFOEASY_STATE_GYROCALIB") + "\n";
                        if ((statusData.errormode & ERRORMODE_RCCALIB) != 0)
                            message += FindResource("INFOEASY_STATE_RCCALIB") + "\n";
                        if ((statusData.errormode & ERRORMODE_RCINPUT) != 0)
                            message += FindResource("INFOEASY_STATE_RCINPUT") + "\n";

                        // An empty message means no listed flag is set, so the ready text is
                        // shown, plus the trim-flight hint when mode is 0.
                        if (message == "")
                        {
                            message = (string)FindResource("INFOEASY_STATE_READY");
                            if (statusData.mode == 0)
                                message += "\n" + (string)FindResource("INFOEASY_STATE_TRIMFLIGHT");
                        }

                        error.Content = message;
                        lastErrormode = statusData.errormode;
                    }
                }
            }));
        }

        /// <summary>
        /// Raw readings are in twentieths of a volt, so 100 shows 5.0; devices reporting 12 or more
        /// servos show both supplies separated by a slash, and others only the first.
        /// </summary>
        private string calculate_voltage(long voltage1, long voltage2)
        {
            if (VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo) >= 12)
                return String.Format("{0:0.0} " + (string)FindResource("INFOEASY_VOLT")
                    + " / {1:0.0} " + (string)FindResource("INFOEASY_VOLT")
                    , voltage1 / 20.0
                    , voltage2 / 20.0);
            else
                return String.Format("{0:0.0}", voltage1 / 20.0) + " " + (string)FindResource("INFOEASY_VOLT");
        }

        private string calculate_uptime(long uptime)
        {
            string s = "";
            // Uptime counts thirtieths of a second and integer division drops the remainder: 5430
            // becomes 181 s, shown as 3:01 with the minutes label.
            TimeSpan time = new TimeSpan(0, 0, (int)(uptime / 30L));
            if (time.Days > 0)
            {
                s = time.ToString(@"d\:hh\:mm\:ss") + " " + (string)FindResource("INFOEASY_TIME_DAYS");
            }
            else if (time.Hours > 0)
            {
                s = time.ToString(@"h\:mm\:ss") + " " + (string)FindResource("INFOEASY_TIME_HOURS");
            }
            else if (time.Minutes > 0)
            {
                s = time.ToString(@"m\:ss") + " " + (string)FindResource("INFOEASY_TIME_MINUTES");
            }
            else
            {
                // Seconds alone print with two digits, so a leading zero is removed: 7 s gives
                // "07" and then "7", and 0 s gives "0".
                s = time.ToString(@"ss") + " " + (string)FindResource("INFOEASY_TIME_SECONDS");
                if (s.StartsWith("0"))
                    s = s.Substring(1);
            }
            return s;
        }

        private DiagrammComponent.Line diagramSensorAileron = new DiagrammComponent.Line();
        private DiagrammComponent.Line diagramSensorElevator = new DiagrammComponent.Line();
        private DiagrammComponent.Line diagramSensorRudder = new DiagrammComponent.Line();
        /// <summary>
        /// Starts at 0xffffff, so the first status update normally differs and builds the message;
        /// a later errormode equal to the stored value skips the rebuild.
        /// </summary>
        private int lastErrormode = 0xffffff;
    }
}
