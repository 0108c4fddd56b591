/*
 * Builds a multi-page A4 PDF report of a device's configuration and version data, saves it under
 * the given file name, and then asks the shell to open it. The public write overload collects its
 * inputs from the device singleton and the interface's text dictionary, and the internal overload
 * stores them in fields that every page method reads. Each page method draws the shared header and
 * footer, a title, and one or more label/value tables that it hands to printTable for layout.
 * printFooter numbers the pages by counting its own calls against a preset total, so pages must be
 * drawn in document order. Text goes through a custom font resolver that loads Verdana or a
 * fallback from disk.
 */
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Windows;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;

namespace Ixridor_1_1_1.util
{
    public class PDFWriter
    {
        /// <summary>
        /// Holds a two-column table as two parallel lists where row i is names[i] and values[i];
        /// printTable walks names by index and reads values at the same index, so rows must go in
        /// through add to keep both lists the same length.
        /// </summary>
        public class Table { public List<string> names = new List<string>(); public List<string> values = new List<string>();
            public void add(string name, string value) { names.Add(name); values.Add(value); }
            /// <summary>
            /// Adds a blank row; the callers use it as vertical spacing between groups of rows and
            /// as filler that keeps side-by-side blocks the same height.
            /// </summary>
            public void add() { this.add("", ""); }
        }
        /// <summary>
        /// Holds a five-column table, a label plus one value per flight mode, as five parallel
        /// lists kept the same length by add.
        /// </summary>
        public class Table4
        {
            public List<string> names = new List<string>(); public List<string> values1 = new List<string>(); public List<string> values2 = new List<string>(); public List<string> values3 = new List<string>(); public List<string> values4 = new List<string>();
            public void add(string name, string value1, string value2, string value3, string value4) { names.Add(name); values1.Add(value1); values2.Add(value2); values3.Add(value3); values4.Add(value4); }
            public void add() { this.add("", "", "", "", ""); }
        }

        /// <summary>
        /// The next four fields are assigned at the start of write and then read by every print
        /// method, so those methods only produce valid output after write has set them.
        /// </summary>
        private Configuration config;
        private VersionMessage info;
        private System.Collections.IDictionary dict;
        /// <summary>
        /// pageCount counts the footers drawn so far and starts at 0. pageCountAll is the total
        /// shown after the slash, 7 for the title, receiver, servo, sensor and three flight mode
        /// pages, and write adds one for a second servo page.
        /// </summary>
        private int pageCount, pageCountAll = 7;
        private string filename;

        /// <summary>
        /// Takes the system configuration and version info from the device singleton, and the text
        /// dictionary from IxridorInterface, then writes the report with them.
        /// </summary>
        public void write(string filename)
        {
            write(filename, IxridorDevice.getInstance().systemConfig, IxridorDevice.getInstance().versionInfo, IxridorInterface.dict);
        }

        /// <summary>
        /// Writes the report of config and info, with the texts of dict, and opens it.
        /// </summary>
        internal void write(string filename, Configuration config, VersionMessage info, System.Collections.IDictionary dict)
        {
            // The file name must be stored before any page is drawn, because printHeader prints it
            // on every page.
            this.filename = filename;
            this.config = config;
            this.info = info;
            this.dict = dict;
            // The resolver is global to PdfSharp, so it is installed only when none is set yet,
            // and a resolver already in place keeps serving fonts.
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new FileFontResolver();

            // This must run before the first footer is drawn, because every footer prints
            // pageCountAll. With 12 servos, for example, the total becomes 8 to match the extra
            // servo page added further down.
            if (VersionHelper.getDeviceServoCount(info) > 8)
                pageCountAll += 1;


            // Create a new PDF document
            PdfDocument document = new PdfDocument();
            // Each label and text in the report is looked up in dict by key and cast with as, so a
            // key whose value is not a string prints as an empty label.
            document.Info.Title = dict["PDF_HEADER"] as string;

            // Create an empty page
            PdfPage page = document.AddPage();
            page.Size = PdfSharp.PageSize.A4;

            // The title page is drawn inline rather than in a separate method. Its footer call
            // raises pageCount to 1, which is why it comes before all the other pages.
            XGraphics gfx = XGraphics.FromPdfPage(page);
            printHeader(gfx);
            printFooter(gfx);

            // All positions on this page are offsets from y, in PDF points from the top edge. With
            // y = 100 the title sits at 100, the device box at 160 and the model setup heading at
            // 280.
            int y = 100;

            var font = new XFont("Verdana", 20, XFontStyleEx.BoldItalic);
            gfx.DrawString(dict["PDF_HEADER"] as string, font, XBrushes.Black,
                new XRect(0, y, page.Width, 30),
                XStringFormats.Center);

            // Draws a light grey box, 480 wide and 80 tall, behind the device info heading and the
            // two small tables placed inside it.
            XSolidBrush b = new XSolidBrush(XColor.FromArgb(240, 240, 240));
            gfx.DrawRectangle(b, 70, y + 60, 480, 80);

            var font2 = new XFont("Verdana", 11, XFontStyleEx.Bold);
            gfx.DrawString(dict["INFOEASY_DEVICE_INFO"] as string, font2, XBrushes.Black,
                new XRect(80, y + 10 + 60, page.Width, 30),
                XStringFormats.TopLeft);

            // The device data is split into two two-row tables drawn side by side at x 100 and x
            // 300, both starting at y 200.
            Table tbl = new Table();
            tbl.add(dict["INFOEASY_DEVICE_TYPE"] as string, VersionHelper.getDeviceNameString(info));
            tbl.add(dict["INFOEASY_DEVICE_HARDWARE"] as string, VersionHelper.getHardwareVersionString(info));
            printTable(tbl, gfx, 100, y + 100);

            tbl = new Table();
            tbl.add(dict["INFOEASY_DEVICE_SERIAL"] as string, VersionHelper.getDeviceSerialString(info));
            // The software row joins the version and its date into a single value, separated by a
            // comma.
            tbl.add(dict["INFOEASY_DEVICE_SOFTWARE"] as string, VersionHelper.getSoftwareVersionString(info) + ", " + VersionHelper.getSoftwareDateString(info));
            printTable(tbl, gfx, 300, y + 100);


            gfx.DrawString(dict["MODELSETUP_LABEL"] as string, font2, XBrushes.Black,
                new XRect(80, y + 80 + 100, page.Width, 30),
                XStringFormats.TopLeft);



            // Picks the model picture in steps. Classic is the default, a delta or extended delta
            // wing overrides it, and a V-tail overrides that. Each choice has a _flaps variant
            // used whenever rcout_dflaps_mode is nonzero. For example, a V-tail with
            // rcout_dflaps_mode 1 gives vtail_flaps.png.
            string plane_pic = config.system.rcout_dflaps_mode != 0 ? "/res/modeltype/classic_flaps.png" : "/res/modeltype/classic.png";
            if (config.system.wingtype == (int)IxridorDevice.WingType.wtExtendedDeltaWing || config.system.wingtype == (int)IxridorDevice.WingType.wtDeltaWing)
                plane_pic = config.system.rcout_dflaps_mode != 0 ? "/res/modeltype/delta_flaps.png" : "/res/modeltype/delta.png";
            if (config.system.wingtype == (int)IxridorDevice.WingType.wtVTail)
                plane_pic = config.system.rcout_dflaps_mode != 0 ? "/res/modeltype/vtail_flaps.png" : "/res/modeltype/vtail.png";
            XImage image2 = loadImage(plane_pic);
            // The picture is drawn at a quarter of its pixel size, at x 170 and y 265.
            gfx.DrawImage(image2, 170, y + 65 + 100, image2.PixelWidth / 4, image2.PixelHeight / 4);


            // The model setup table changes length with the configuration. Each flap group adds
            // its detail rows only when its mode is nonzero, and blank rows separate the groups.
            tbl = new Table();
            tbl.add(dict["MODELSETUP_DIFFERENTATION"] as string, config.system.rcout_differentiation.ToString());
            tbl.add();
            tbl.add(dict["MODELSETUP_FLAPS_FUNCTION"] as string, StringResource.getString("system.rcout_aileron_flaps_mode_" + config.system.rcout_aileron_flaps_mode));
            if (config.system.rcout_aileron_flaps_mode != 0)
            {
                tbl.add(dict["MODELSETUP_FLAPS_SPEED"] as string, config.system.rcout_aileron_flaps_speed.ToString());
                // The offset row appears only in flap mode 2. It shows the stored value divided by
                // 2, so a stored 30 prints as 15.
                if (config.system.rcout_aileron_flaps_mode == 2)
                    tbl.add(dict["MODELSETUP_FLAPS_OFFSET"] as string, (config.system.rcout_aileron_flaps / 2).ToString());
                tbl.add(dict["MODELSETUP_FLAPS_ELEVATORMIX"] as string, config.system.rcout_mix_flaps_on_elevator.ToString());
            }
            tbl.add();
            tbl.add(dict["MODELSETUP_DFLAPS_FUNCTION"] as string, StringResource.getString("system.rcout_dflaps_mode_" + config.system.rcout_dflaps_mode));
            if (config.system.rcout_dflaps_mode != 0)
            {
                tbl.add(dict["MODELSETUP_DFLAPS_SPEED"] as string, config.system.rcout_dflaps_speed.ToString());
                if (config.system.rcout_dflaps_mode == 2)
                    tbl.add(dict["MODELSETUP_DFLAPS_OFFSET"] as string, (config.system.rcout_dflaps / 2).ToString());
                tbl.add(dict["MODELSETUP_AILERON_ON_DFLAPS"] as string, config.system.rcout_dedicatedflaps_aileronmix.ToString());
                tbl.add(dict["MODELSETUP_DFLAPS_ELEVATORMIX"] as string, config.system.rcout_mix_dflaps_on_elevator.ToString());
            }
            tbl.add();
            // The mixer rows depend on the wing type. Delta wings show the aileron mix, a V-tail
            // shows the elevator and rudder mixes, and both the V-tail and the four-aileron type
            // show the elevator-to-aileron mix.
            if (config.system.wingtype == (int)IxridorDevice.WingType.wtExtendedDeltaWing || config.system.wingtype == (int)IxridorDevice.WingType.wtDeltaWing)
                tbl.add(dict["MODELSETUP_MIX_AILERON"] as string, config.system.rcout_mix_aileron.ToString());
            if (config.system.wingtype == (int)IxridorDevice.WingType.wtVTail)
            {
                tbl.add(dict["MODELSETUP_MIX_ELEVATOR"] as string, config.system.rcout_mix_elevator.ToString());
                tbl.add(dict["MODELSETUP_MIX_RUDDER"] as string, config.system.rcout_mix_rudder.ToString());
            }
            if (config.system.wingtype == (int)IxridorDevice.WingType.wtVTail || config.system.wingtype == (int)IxridorDevice.WingType.wtFourAileron)
                tbl.add(dict["MODELSETUP_MIX_ELEVATOR_TO_AILERON"] as string, config.system.rcout_mix_elevator_on_aileron.ToString());
            // The table starts at y 330, below the heading and the picture.
            printTable(tbl, gfx, 100, y + 100 + 130);


            // The pages are appended in the same order their footers are drawn, so pageCount
            // matches each page's position: receiver 2, servo 3, then the optional second servo
            // page, then sensor and the three flight mode pages.
            PdfPage page1 = document.AddPage();
            page1.Size = PdfSharp.PageSize.A4;
            printReceiver(XGraphics.FromPdfPage(page1));

            PdfPage page2 = document.AddPage();
            page2.Size = PdfSharp.PageSize.A4;
            printServo(XGraphics.FromPdfPage(page2), 0);

            // Uses the same condition that raised pageCountAll above, so the stated total and the
            // real page count agree. Passing 1 makes printServo list servos from index 8 on.
            if (VersionHelper.getDeviceServoCount(info) > 8)
            {
                PdfPage page22 = document.AddPage();
                page22.Size = PdfSharp.PageSize.A4;
                printServo(XGraphics.FromPdfPage(page22), 1);
            }

            PdfPage page3 = document.AddPage();
            page3.Size = PdfSharp.PageSize.A4;
            printSensor(XGraphics.FromPdfPage(page3));


            PdfPage page4 = document.AddPage();
            page4.Size = PdfSharp.PageSize.A4;
            printFlightmodeAileron(XGraphics.FromPdfPage(page4));

            PdfPage page5 = document.AddPage();
            page5.Size = PdfSharp.PageSize.A4;
            printFlightmodeElevator(XGraphics.FromPdfPage(page5));

            PdfPage page6 = document.AddPage();
            page6.Size = PdfSharp.PageSize.A4;
            printFlightmodeRudder(XGraphics.FromPdfPage(page6));

            // Save the document...
            document.Info.Creator = "Skyward Launcher";
            // The file is complete once Save returns, before any viewer is started.
            document.Save(filename);
            // ...and start a viewer.
            try
            {
                // Opens the saved file with the program the shell has associated with it. Any
                // exception, for example when no viewer is registered, is swallowed, so the report
                // still counts as written.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filename) { UseShellExecute = true });
            }
            catch
            {

            }
        }



        /// <summary>
        /// Draws the receiver page: a heading with an icon, then one long table of the input
        /// channel mapping, optional telemetry settings, and receiver timing and error handling.
        /// </summary>
        private void printReceiver(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int y = 100;

            var font = new XFont("Verdana", 13, XFontStyleEx.Bold);

            gfx.DrawString(dict["RECEIVER_LABEL"] as string, font, XBrushes.Black,
               new XRect(90, y, 500, 30),
               XStringFormats.TopLeft);

            XImage image = loadImage("/res/menu_receiver.png");
            // The icon is scaled to 1/2.5 of its pixel size and placed at x 70, just left of the
            // heading text at x 90.
            gfx.DrawImage(image, 70, y - 1, image.PixelWidth / 2.5, image.PixelHeight / 2.5);



            Table tbl = new Table();
            // Most values are shown as text looked up by a key built from a prefix and the raw
            // number. For example, a throttle mapping of 3 reads the string stored under
            // system.rcin_channelmapping_3.
            tbl.add(dict["RECEIVER_TYPE"] as string, StringResource.getString("system.rcin_receivertype_" + config.system.rcin_receivertype));
            tbl.add("", "");
            tbl.add(dict["RECEIVER_THROTTLE"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.throttle));
            tbl.add(dict["RECEIVER_AILERON"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.aileron));
            tbl.add(dict["RECEIVER_ELEVATOR"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.elevator));
            tbl.add(dict["RECEIVER_RUDDER"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.rudder));
            tbl.add(dict["RECEIVER_FLIGHTMODE_234"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.mode_234));
            tbl.add(dict["RECEIVER_FLIGHTMODE_1_234"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.mode_1_234));
            tbl.add(dict["RECEIVER_GAIN_AIL"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.gain_aileron));
            tbl.add(dict["RECEIVER_GAIN_ELE"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.gain_elevator));
            tbl.add(dict["RECEIVER_GAIN_RUD"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.gain_rudder));
            tbl.add(dict["RECEIVER_FLAPS"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.flaps));
            tbl.add(dict["RECEIVER_DFLAPS"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.dflaps));
            tbl.add(dict["RECEIVER_TRIM"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.trimflight));
            tbl.add(dict["RECEIVER_TRIM_AILERON"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.trim_aileron));
            tbl.add(dict["RECEIVER_TRIM_ELEVATOR"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.trim_elevator));
            tbl.add(dict["RECEIVER_TRIM_RUDDER"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.trim_rudder));

            // The telemetry block appears only when a telemetry type is set. The address rows then
            // depend on the type: the flight mode address is listed only for the Spotmodule type,
            // and the state address only for the Frsky type.
            if (config.system.telemetry_type != (int)IxridorDevice.TelemetryTypeSetting.ttNone)
            {
                tbl.add("", "");
                tbl.add(dict["TELEMETRY_LABEL"] as string, "");
                tbl.add("", "");
                tbl.add(dict["TELEMETRY_PROTOCOL"] as string, StringResource.getString("system.telemetry_type_" + config.system.telemetry_type));
            }
            if (config.system.telemetry_type == (int)IxridorDevice.TelemetryTypeSetting.ttSpotmodule)
                tbl.add(dict["TELEMETRY_SENSOR_ADRESS_FLIGHTMODE"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_mode));
            if (config.system.telemetry_type == (int)IxridorDevice.TelemetryTypeSetting.ttFrsky)
                tbl.add(dict["TELEMETRY_SENSOR_ADRESS_STATE"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_state));
            if (config.system.telemetry_type != (int)IxridorDevice.TelemetryTypeSetting.ttNone)
            {
                tbl.add(dict["TELEMETRY_SENSOR_ADRESS_GAIN_AILERON"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_gain_aileron));
                tbl.add(dict["TELEMETRY_SENSOR_ADRESS_GAIN_ELEVATOR"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_gain_elevator));
                tbl.add(dict["TELEMETRY_SENSOR_ADRESS_GAIN_RUDDER"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_gain_rudder));
                tbl.add(dict["TELEMETRY_SENSOR_ADRESS_VOLTAGE1"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_voltage1));
                // The second voltage address is listed only on devices with 12 or more servo
                // outputs.
                if (VersionHelper.getDeviceServoCount(info) >= 12)
                    tbl.add(dict["TELEMETRY_SENSOR_ADRESS_VOLTAGE2"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_voltage2));
            }
            tbl.add("", "");
            tbl.add("", "");

            tbl.add(dict["RECEIVER_DEADBAND"] as string, config.system.rcin_deadband.ToString());
            tbl.add(dict["RECEIVER_STARTUP_DELAY"] as string, config.system.rcin_startup_delay.ToString());
            tbl.add(dict["RECEIVER_FLIGHTNMODE_SWITCHDELAY"] as string, config.system.rcin_modeswitch_delay_untilnewswitch.ToString());
            // Flags print as X when the stored value is 1 and as O for any other value.
            tbl.add(dict["PDF_RECEIVER_ALLOW_TRIM_WITH_MODESWITCH"] as string, config.system.rcin_allow_trim_with_modeswitch == 1 ? "X" : "O");
            tbl.add(dict["RECEIVER_ERRORHANDLING_BROWNOUT"] as string, StringResource.getString("system.modeselect_on_error_" + config.system.modeselect_on_error));
            tbl.add(dict["RECEIVER_ERRORHANDLING_I2C"] as string, StringResource.getString("system.modeselect_on_i2c_error_" + config.system.modeselect_on_i2c_error));
            // The table starts at y 150.
            printTable(tbl, gfx, 100, y + 50);
        }

        /// <summary>
        /// Draws the aileron control settings as a Table4 with one column per flight mode, mode1 to
        /// mode4, under a header row of phase names.
        /// </summary>
        private void printFlightmodeAileron(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int y = 100;

            var font = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString(dict["PDF_MODESETUP"] as string + " - " + dict["MODE_AILERON"], font, XBrushes.Black,
               new XRect(70, y, 500, 30),
               XStringFormats.TopLeft);


            Table4 tbl = new Table4();
            // The first row has an empty label and the four phase names, so it acts as the column
            // heading.
            tbl.add("", dict["PDF_PHASE1"] as string, dict["PDF_PHASE2"] as string, dict["PDF_PHASE3"] as string, dict["PDF_PHASE4"] as string);
            tbl.add();
            tbl.add(dict["MODE_GAIN"] as string, config.mode1.aileron.gain.ToString(), config.mode2.aileron.gain.ToString(), config.mode3.aileron.gain.ToString(), config.mode4.aileron.gain.ToString());
            tbl.add(dict["MODE_GAIN_CHANNEL"] as string, StringResource.getString("mode.gain_channel_" + config.mode1.aileron.gain_channel),
                        StringResource.getString("mode.gain_channel_" + config.mode2.aileron.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode3.aileron.gain_channel),
                        StringResource.getString("mode.gain_channel_" + config.mode4.aileron.gain_channel));
            tbl.add(dict["MODE_DUALRATE"] as string, config.mode1.aileron.rc_dual_rate.ToString(), config.mode2.aileron.rc_dual_rate.ToString(), config.mode3.aileron.rc_dual_rate.ToString(), config.mode4.aileron.rc_dual_rate.ToString());
            tbl.add();
            tbl.add(dict["MODE_DIRECT"] as string, config.mode1.aileron.gain_direct.ToString(), config.mode2.aileron.gain_direct.ToString(), config.mode3.aileron.gain_direct.ToString(), config.mode4.aileron.gain_direct.ToString());
            tbl.add();
            tbl.add(dict["MODE_PROPORTIONAL"] as string, config.mode1.aileron.gain_p.ToString(), config.mode2.aileron.gain_p.ToString(), config.mode3.aileron.gain_p.ToString(), config.mode4.aileron.gain_p.ToString());
            tbl.add();
            tbl.add(dict["MODE_INTEGRAL"] as string, config.mode1.aileron.gain_i.ToString(), config.mode2.aileron.gain_i.ToString(), config.mode3.aileron.gain_i.ToString(), config.mode4.aileron.gain_i.ToString());
            tbl.add(dict["MODE_INTEGRATOR"] as string, config.mode1.aileron.max_i.ToString(), config.mode2.aileron.max_i.ToString(), config.mode3.aileron.max_i.ToString(), config.mode4.aileron.max_i.ToString());
            tbl.add(dict["MODE_DECAY"] as string, config.mode1.aileron.decay.ToString(), config.mode2.aileron.decay.ToString(), config.mode3.aileron.decay.ToString(), config.mode4.aileron.decay.ToString());
            tbl.add();
            tbl.add(dict["MODE_DERIVATIVE"] as string, config.mode1.aileron.gain_d.ToString(), config.mode2.aileron.gain_d.ToString(), config.mode3.aileron.gain_d.ToString(), config.mode4.aileron.gain_d.ToString());
            tbl.add();
            tbl.add();
            tbl.add(dict["MODE_AILERON_TO_RUDDER_MIXER"] as string, config.mode1.aileron_to_rudder_mix.ToString(), config.mode2.aileron_to_rudder_mix.ToString(), config.mode3.aileron_to_rudder_mix.ToString(), config.mode4.aileron_to_rudder_mix.ToString());
            tbl.add();
            // The flap rows follow the system flap modes. Mode 1 shows each mode's offset halved,
            // so a stored 20 prints as 10. Mode 2 shows X or O for a per-mode value of 1. Any
            // other mode adds no row.
            if (config.system.rcout_aileron_flaps_mode == 1)
                tbl.add(dict["MODE_FLAPS_OFFSET"] as string, (config.mode1.aileron_flaps / 2).ToString(), (config.mode2.aileron_flaps / 2).ToString(), (config.mode3.aileron_flaps / 2).ToString(), (config.mode4.aileron_flaps / 2).ToString());
            if (config.system.rcout_aileron_flaps_mode == 2)
                tbl.add(dict["MODE_FLAPS_DISABLE"] as string, config.mode1.aileron_flaps == 1 ? "X" : "O", config.mode2.aileron_flaps == 1 ? "X" : "O", config.mode3.aileron_flaps == 1 ? "X" : "O", config.mode4.aileron_flaps == 1 ? "X" : "O");
            if (config.system.rcout_dflaps_mode == 1)
                tbl.add(dict["MODE_DFLAPS_OFFSET"] as string, (config.mode1.dflaps / 2).ToString(), (config.mode2.dflaps / 2).ToString(), (config.mode3.dflaps / 2).ToString(), (config.mode4.dflaps / 2).ToString());
            if (config.system.rcout_dflaps_mode == 2)
                tbl.add(dict["MODE_DFLAPS_DISABLE"] as string, config.mode1.dflaps == 1 ? "X" : "O", config.mode2.dflaps == 1 ? "X" : "O", config.mode3.dflaps == 1 ? "X" : "O", config.mode4.dflaps == 1 ? "X" : "O");
            // The table starts at y 160, below the page heading.
            printTable(tbl, gfx, 100, y + 60);
        }
        /// <summary>
        /// Draws the elevator settings for the four flight modes. The rows match the aileron page,
        /// but the mixer and flap rows are replaced by the static elevator offset.
        /// </summary>
        private void printFlightmodeElevator(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int y = 100;

            var font = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString(dict["PDF_MODESETUP"] as string + " - " + dict["MODE_ELEVATOR"] as string, font, XBrushes.Black,
               new XRect(70, y, 500, 30),
               XStringFormats.TopLeft);


            Table4 tbl = new Table4();
            tbl.add("", dict["PDF_PHASE1"] as string, dict["PDF_PHASE2"] as string, dict["PDF_PHASE3"] as string, dict["PDF_PHASE4"] as string);
            tbl.add();
            tbl.add(dict["MODE_GAIN"] as string, config.mode1.elevator.gain.ToString(), config.mode2.elevator.gain.ToString(), config.mode3.elevator.gain.ToString(), config.mode4.elevator.gain.ToString());
            tbl.add(dict["MODE_GAIN_CHANNEL"] as string, StringResource.getString("mode.gain_channel_" + config.mode1.elevator.gain_channel),
                        StringResource.getString("mode.gain_channel_" + config.mode2.elevator.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode3.elevator.gain_channel),
                        StringResource.getString("mode.gain_channel_" + config.mode4.elevator.gain_channel));
            tbl.add(dict["MODE_DUALRATE"] as string, config.mode1.elevator.rc_dual_rate.ToString(), config.mode2.elevator.rc_dual_rate.ToString(), config.mode3.elevator.rc_dual_rate.ToString(), config.mode4.elevator.rc_dual_rate.ToString());
            tbl.add();
            tbl.add(dict["MODE_DIRECT"] as string, config.mode1.elevator.gain_direct.ToString(), config.mode2.elevator.gain_direct.ToString(), config.mode3.elevator.gain_direct.ToString(), config.mode4.elevator.gain_direct.ToString());
            tbl.add();
            tbl.add(dict["MODE_PROPORTIONAL"] as string, config.mode1.elevator.gain_p.ToString(), config.mode2.elevator.gain_p.ToString(), config.mode3.elevator.gain_p.ToString(), config.mode4.elevator.gain_p.ToString());
            tbl.add();
            tbl.add(dict["MODE_INTEGRAL"] as string, config.mode1.elevator.gain_i.ToString(), config.mode2.elevator.gain_i.ToString(), config.mode3.elevator.gain_i.ToString(), config.mode4.elevator.gain_i.ToString());
            tbl.add(dict["MODE_INTEGRATOR"] as string, config.mode1.elevator.max_i.ToString(), config.mode2.elevator.max_i.ToString(), config.mode3.elevator.max_i.ToString(), config.mode4.elevator.max_i.ToString());
            tbl.add(dict["MODE_DECAY"] as string, config.mode1.elevator.decay.ToString(), config.mode2.elevator.decay.ToString(), config.mode3.elevator.decay.ToString(), config.mode4.elevator.decay.ToString());
            tbl.add();
            tbl.add(dict["MODE_DERIVATIVE"] as string, config.mode1.elevator.gain_d.ToString(), config.mode2.elevator.gain_d.ToString(), config.mode3.elevator.gain_d.ToString(), config.mode4.elevator.gain_d.ToString());
            tbl.add();
            tbl.add();
            // Each mode's static elevator offset is shown as the stored value divided by 2.
            tbl.add(dict["MODE_STATIC_ELEVATOR_OFFSET"] as string, (config.mode1.static_elevator_offset / 2).ToString(), (config.mode2.static_elevator_offset / 2).ToString(), (config.mode3.static_elevator_offset / 2).ToString(), (config.mode4.static_elevator_offset / 2).ToString());
            printTable(tbl, gfx, 100, y + 60);
        }
        /// <summary>
        /// Draws the rudder settings for the four flight modes. The rows match the elevator page up
        /// to the derivative row, and no offset or mixer rows follow.
        /// </summary>
        private void printFlightmodeRudder(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int y = 100;

            var font = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString(dict["PDF_MODESETUP"] as string + " - " + dict["MODE_RUDDER"], font, XBrushes.Black,
               new XRect(70, y, 500, 30),
               XStringFormats.TopLeft);


            Table4 tbl = new Table4();
            tbl.add("", dict["PDF_PHASE1"] as string, dict["PDF_PHASE2"] as string, dict["PDF_PHASE3"] as string, dict["PDF_PHASE4"] as string);
            tbl.add();
            tbl.add(dict["MODE_GAIN"] as string, config.mode1.rudder.gain.ToString(), config.mode2.rudder.gain.ToString(), config.mode3.rudder.gain.ToString(), config.mode4.rudder.gain.ToString());
            tbl.add(dict["MODE_GAIN_CHANNEL"] as string, StringResource.getString("mode.gain_channel_" + config.mode1.rudder.gain_channel),
                        StringResource.getString("mode.gain_channel_" + config.mode2.rudder.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode3.rudder.gain_channel),
                        StringResource.getString("mode.gain_channel_" + config.mode4.rudder.gain_channel));

            tbl.add(dict["MODE_DUALRATE"] as string, config.mode1.rudder.rc_dual_rate.ToString(), config.mode2.rudder.rc_dual_rate.ToString(), config.mode3.rudder.rc_dual_rate.ToString(), config.mode4.rudder.rc_dual_rate.ToString());
            tbl.add();
            tbl.add(dict["MODE_DIRECT"] as string, config.mode1.rudder.gain_direct.ToString(), config.mode2.rudder.gain_direct.ToString(), config.mode3.rudder.gain_direct.ToString(), config.mode4.rudder.gain_direct.ToString());
            tbl.add();
            tbl.add(dict["MODE_PROPORTIONAL"] as string, config.mode1.rudder.gain_p.ToString(), config.mode2.rudder.gain_p.ToString(), config.mode3.rudder.gain_p.ToString(), config.mode4.rudder.gain_p.ToString());
            tbl.add();
            tbl.add(dict["MODE_INTEGRAL"] as string, config.mode1.rudder.gain_i.ToString(), config.mode2.rudder.gain_i.ToString(), config.mode3.rudder.gain_i.ToString(), config.mode4.rudder.gain_i.ToString());
            tbl.add(dict["MODE_INTEGRATOR"] as string, config.mode1.rudder.max_i.ToString(), config.mode2.rudder.max_i.ToString(), config.mode3.rudder.max_i.ToString(), config.mode4.rudder.max_i.ToString());
            tbl.add(dict["MODE_DECAY"] as string, config.mode1.rudder.decay.ToString(), config.mode2.rudder.decay.ToString(), config.mode3.rudder.decay.ToString(), config.mode4.rudder.decay.ToString());
            tbl.add();
            tbl.add(dict["MODE_DERIVATIVE"] as string, config.mode1.rudder.gain_d.ToString(), config.mode2.rudder.gain_d.ToString(), config.mode3.rudder.gain_d.ToString(), config.mode4.rudder.gain_d.ToString());
            printTable(tbl, gfx, 100, y + 60);
        }

        /// <summary>
        /// Draws the sensor page: orientation, per-axis inversion flags printed as X when 1 and O
        /// otherwise, low-pass setting and deadband, in one two-column table.
        /// </summary>
        private void printSensor(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int y = 100;


            var font = new XFont("Verdana", 13, XFontStyleEx.Bold);

            gfx.DrawString(dict["SENSOR_LABEL"] as string, font, XBrushes.Black,
               new XRect(90, y, 500, 30),
               XStringFormats.TopLeft);

            XImage image = loadImage("/res/menu_sensor.png");
            gfx.DrawImage(image, 70, y - 1, image.PixelWidth / 2.5, image.PixelHeight / 2.5);


            Table tbl = new Table();
            tbl.add(dict["SENSOR_ORIENTATION"] as string, StringResource.getString("system.sensor_orientation_" + config.system.sensor_orientation));
            tbl.add();
            // This row has a label and no value, so it works as a subheading over the three
            // direction rows below it.
            tbl.add(dict["SENSOR_EFFECTIVE_DIRECTION"] as string, "");
            tbl.add();
            tbl.add(dict["SENSOR_EFFECTIVE_DIRECTION_AILERON"] as string, config.system.sensor_aileron_invert == 1 ? "X" : "O");
            tbl.add(dict["SENSOR_EFFECTIVE_DIRECTION_ELEVATOR"] as string, config.system.sensor_elevator_invert == 1 ? "X" : "O");
            tbl.add(dict["SENSOR_EFFECTIVE_DIRECTION_RUDDER"] as string, config.system.sensor_rudder_invert == 1 ? "X" : "O");
            tbl.add();
            tbl.add();
            tbl.add(dict["SENSOR_LOWPASS"] as string, StringResource.getString("system.sensor_lowpass_" + config.system.sensor_lowpass));
            tbl.add(dict["SENSOR_DEADBAND"] as string, config.system.sensor_deadband.ToString());
            printTable(tbl, gfx, 100, y + 50);
        }

        /// <summary>
        /// Draws one servo page. A page value of 0 lists servo outputs from index 0, and a value of
        /// 1 lists them from index 8. At most 8 outputs are listed, spread over two side-by-side
        /// tables.
        /// </summary>
        private void printServo(XGraphics gfx, int page)
        {
            printHeader(gfx);
            printFooter(gfx);
            // This page starts at y 90 rather than 100, which gives the servo tables more height.
            int y = 90;


            var font = new XFont("Verdana", 13, XFontStyleEx.Bold);

            gfx.DrawString(dict["PDF_SERVO"] as string, font, XBrushes.Black,
               new XRect(90, y, 500, 30),
               XStringFormats.TopLeft);

            XImage image = loadImage("/res/menu_servo.png");
            gfx.DrawImage(image, 70, y - 1, image.PixelWidth / 2.5, image.PixelHeight / 2.5);

            Table tbl = new Table();
            Table tbl2 = new Table();

            // Works out how many outputs this page lists. With a servo count of 12, page 0 gets c
            // = 12, capped to 8, giving indices 0 to 7. Page 1 gets c = 12 - 8 = 4, giving indices
            // 8 to 11.
            int c = VersionHelper.getDeviceServoCount(info);
            int offset = page * 8;
            c -= offset;
            if (c - offset > 8)
                c = 8;

            for (int i = 0; i < c; i++)
            {
                int e = offset + i;
                // Even indices go into the left table and odd ones into the right. Index 0,
                // labelled "1", lands on the left, and index 1, labelled "2", on the right.
                Table tbl3 = (e & 0x01) == 1 ? tbl2 : tbl;
                tbl3.add(dict["PDF_SERVO_NR"] as string + " " + (e + 1), "");
                tbl3.add(dict["SERVO_FUNCTION"] as string, StringResource.getString("system.rcout.function_" + config.system.rcout[e].function));

                // Every servo block adds the same number of rows, 11 in all, so blocks in the left
                // and right tables stay level. A used output has its label, function, frequency,
                // four end-point rows or four blanks, the failsafe function, and the failsafe
                // position or a blank, plus 2 trailing blanks. An unused output has its label and
                // function, 7 blanks, and the same 2 trailing blanks.
                if (config.system.rcout[e].function != (int)IxridorDevice.RCOutFunction.roNotUsed)
                {
                    tbl3.add(dict["PDF_SERVO_FREQUENCY"] as string, StringResource.getString("system.rcout.frequency_" + config.system.rcout[e].frequency));
                    // End points, centre and reverse are shown only for function numbers above
                    // 100, other than the gain channel function. The positions are the stored
                    // values divided by 2.
                    if (config.system.rcout[e].function > 100 && config.system.rcout[e].function != (int)IxridorDevice.RCOutFunction.roGainChannel)
                    {
                        tbl3.add(dict["SERVO_ENDPOS_MAX"] as string, (config.system.rcout[e].endpos_a / 2).ToString());
                        tbl3.add(dict["SERVO_ENDPOS_MID"] as string, (config.system.rcout[e].middlepos / 2).ToString());
                        tbl3.add(dict["SERVO_ENDPOS_MIN"] as string, (config.system.rcout[e].endpos_b / 2).ToString());
                        tbl3.add(dict["SERVO_REVERSE"] as string, config.system.rcout[e].reverse == 1 ? "X" : "O");
                    }
                    tbl3.add(dict["SERVO_FAILSAFE_FUNCTION"] as string, StringResource.getString("system.rcout.failsafe_type_" + config.system.rcout[e].failsafe_type));
                    // The failsafe position row is shown only for failsafe type 3. Otherwise a
                    // blank row keeps this block the same height as the others.
                    if (config.system.rcout[e].failsafe_type == 3)
                        tbl3.add(dict["SERVO_FAILSAFE_POSITION"] as string, (config.system.rcout[e].failsafe_position / 2).ToString());
                    else tbl3.add();
                    // These four blanks stand in for the four end-point rows that were skipped
                    // above, for the same functions.
                    if (config.system.rcout[e].function <= 100 || config.system.rcout[e].function == (int)IxridorDevice.RCOutFunction.roGainChannel)
                    {
                        tbl3.add();
                        tbl3.add();
                        tbl3.add();
                        tbl3.add();
                    }

                }
                else
                {
                    tbl3.add();
                    tbl3.add();
                    tbl3.add();
                    tbl3.add();
                    tbl3.add();
                    tbl3.add();
                    tbl3.add();
                }
                tbl3.add();
                tbl3.add();
            }

            // The left column starts at x 100 and the right column at x 340, both at y 120.
            printTable(tbl, gfx, 100, y + 30);
            printTable(tbl2, gfx, 340, y + 30);
        }

        /// <summary>
        /// Draws the running header at the top of each page: a rule from x 70 to 550 at y 60, the
        /// report title at the left, the file name centred, and today's date at the right.
        /// </summary>
        private void printHeader(XGraphics gfx)
        {
            int y = 60;
            XPen pen = new XPen(XColor.FromArgb(0, 0, 0));
            gfx.DrawLine(pen, 70, y, 550, y);

            var font = new XFont("Verdana", 7, XFontStyleEx.Bold);

            gfx.DrawString(dict["PDF_HEADER"] as string, font, XBrushes.Black,
                new XRect(70, y - 10, 200, 30),
                XStringFormats.TopLeft);

            string fn = System.IO.Path.GetFileName(filename);
            // Drops the last four characters, the extension with its dot, so "setup.pdf" prints as
            // "setup".
            fn = fn.Substring(0, fn.Length - 4);
            gfx.DrawString(fn, font, XBrushes.Black,
                new XRect(70, y - 10, 480, 30),
                XStringFormats.TopCenter);

            gfx.DrawString(DateTime.Now.ToString("dd.MM.yyyy"), font, XBrushes.Black,
                new XRect(505, y - 10, 200, 30),
                XStringFormats.TopLeft);
        }
        /// <summary>
        /// Draws the page rule and the "page n/total" text near the bottom of the A4 page, which is
        /// 842 points tall. Each call raises pageCount, so it must be called exactly once per page,
        /// in page order.
        /// </summary>
        private void printFooter(XGraphics gfx)
        {
            int y = 780;
            pageCount++;

            XPen pen = new XPen(XColor.FromArgb(0, 0, 0));
            gfx.DrawLine(pen, 70, y, 550, y);

            var font = new XFont("Verdana", 7, XFontStyleEx.Bold);

            // The text is built from the dictionary's page word plus the counters. On the third
            // page of a 7-page report, for example, it reads "<word> 3/7".
            string text = dict["PDF_PAGE"] as string + " " + pageCount + "/" + pageCountAll;

            gfx.DrawString(text, font, XBrushes.Black,
                new XRect(510, y + 3, 200, 30),
                XStringFormats.TopLeft);
        }

        /// <summary>
        /// Lays out a two-column table from (posx, posy) downward. The label column is as wide as
        /// the widest label in bold, and the values start 20 points to the right of it. For
        /// example, with posx 100 and a widest label of 120, the values start at x 240.
        /// </summary>
        private void printTable(Table tbl, XGraphics gfx, int posx, int posy)
        {
            int size1 = 20, spc = 5;
            XFont font = new XFont("Verdana", 9, XFontStyleEx.Bold), font2 = new XFont("Verdana", 9, XFontStyleEx.Regular);
            int w = 0, line_hgt;

            // The row height comes from measuring "AJYy", a sample with tall and low-reaching
            // letters, plus 5 points of spacing. Every row uses this height, whether or not its
            // strings are empty.
            line_hgt = (int)gfx.MeasureString("AJYy", font).Height + spc;

            foreach (string t in tbl.names)
            {
                int w2 = (int)gfx.MeasureString(t, font).Width;
                if (w2 > w) w = w2;
            }

            for (int i = 0; i < tbl.names.Count; i++)
            {
                gfx.DrawString(tbl.names[i], font, XBrushes.Black,
                    new XRect(posx, posy, 500, line_hgt),
                    XStringFormats.TopLeft);
                gfx.DrawString(tbl.values[i], font2, XBrushes.Black,
                    new XRect(posx + w + size1, posy, 500, line_hgt),
                    XStringFormats.TopLeft);
                posy += line_hgt;
            }
        }
        /// <summary>
        /// Lays out a label column and four value columns. Each column is sized to its widest
        /// entry, measured in the bold font, and columns are 20 points apart. Column k starts at
        /// posx + w + the widths of the earlier value columns + k × 20. For example, with w = 100
        /// and w1 = 30, column 2 starts at posx + 170.
        /// </summary>
        private void printTable(Table4 tbl, XGraphics gfx, int posx, int posy)
        {
            int size1 = 20, spc = 5;
            XFont font = new XFont("Verdana", 9, XFontStyleEx.Bold), font2 = new XFont("Verdana", 9, XFontStyleEx.Regular);
            int w = 0, line_hgt;

            XSize sxt = gfx.MeasureString("AJYy", font);
            line_hgt = (int)sxt.Height + spc;
            foreach (string t in tbl.names)
            {
                sxt = gfx.MeasureString(t, font);
                int w2 = (int)sxt.Width;
                if (w2 > w) w = w2;
            }
            // w1, w12 and w13 set where the next columns start. w14 is measured in the same way,
            // but no position uses it, because nothing is drawn to the right of the fourth column.
            int w1 = 0, w12 = 0, w13 = 0, w14 = 0;
            foreach (string t in tbl.values1)
            {
                sxt = gfx.MeasureString(t, font);
                int w2 = (int)sxt.Width;
                if (w2 > w1) w1 = w2;
            }
            foreach (string t in tbl.values2)
            {
                sxt = gfx.MeasureString(t, font);
                int w2 = (int)sxt.Width;
                if (w2 > w12) w12 = w2;
            }
            foreach (string t in tbl.values3)
            {
                sxt = gfx.MeasureString(t, font);
                int w2 = (int)sxt.Width;
                if (w2 > w13) w13 = w2;
            }
            foreach (string t in tbl.values4)
            {
                sxt = gfx.MeasureString(t, font);
                int w2 = (int)sxt.Width;
                if (w2 > w14) w14 = w2;
            }

            for (int i = 0; i < tbl.names.Count; i++)
            {
                gfx.DrawString(tbl.names[i], font, XBrushes.Black,
                    new XRect(posx, posy, 500, line_hgt),
                    XStringFormats.TopLeft);
                gfx.DrawString(tbl.values1[i], font2, XBrushes.Black,
                    new XRect(posx + w + size1, posy, 500, line_hgt),
                    XStringFormats.TopLeft);
                gfx.DrawString(tbl.values2[i], font2, XBrushes.Black,
                    new XRect(posx + w + w1 + 2 * size1, posy, 500, line_hgt),
                    XStringFormats.TopLeft);
                gfx.DrawString(tbl.values3[i], font2, XBrushes.Black,
                    new XRect(posx + w + w1 + w12 + 3 * size1, posy, 500, line_hgt),
                    XStringFormats.TopLeft);
                gfx.DrawString(tbl.values4[i], font2, XBrushes.Black,
                    new XRect(posx + w + w1 + w12 + w13 + 4 * size1, posy, 500, line_hgt),
                    XStringFormats.TopLeft);
                posy += line_hgt;
            }
        }
    
        /// <summary>
        /// Reads a PNG that the assembly holds as a WPF resource ("/res/menu_servo.png").
        /// </summary>
        private static XImage loadImage(string name)
        {
            // WPF stores a project's resources in a resource set named after the assembly with
            // ".g" appended, under keys that are lowercase relative paths. The name is therefore
            // stripped of its leading slash and lowercased before the lookup.
            System.Reflection.Assembly assembly = typeof(PDFWriter).Assembly;
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(assembly.GetName().Name + ".g", assembly);
            return XImage.FromStream(resources.GetStream(name.TrimStart('/').ToLowerInvariant()));
        }

        /// <summary>
        /// Serves the report's font, Verdana, from the Windows fonts folder; where Windows has none
        /// (the tests on Linux), a DejaVu Sans file of the system stands in. Bold faces come from
        /// the bold file.
        /// </summary>
        private class FileFontResolver : IFontResolver
        {
            /// <summary>
            /// Every family name maps to just two faces, chosen by boldness alone. The italic flag
            /// is ignored, so the bold italic title font gets the plain bold face. The face names
            /// returned here are the keys GetFont receives.
            /// </summary>
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "Bold" : "Regular");
            }

            /// <summary>
            /// Tries the candidate files in order and returns the bytes of the first one that
            /// exists. If neither exists, it returns null.
            /// </summary>
            public byte[] GetFont(string faceName)
            {
                bool bold = faceName == "Bold";
                string[] files = {
                    System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), bold ? "verdanab.ttf" : "verdana.ttf"),
                    "/usr/share/fonts/truetype/dejavu/" + (bold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf") };
                foreach (string file in files)
                {
                    if (System.IO.File.Exists(file))
                        return System.IO.File.ReadAllBytes(file);
                }
                return null;
            }
        }
    }
}
