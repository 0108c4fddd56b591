/*
 * Builds a multi-page A4 PDF report of the device configuration with PDFsharp, saves it to the
 * given path and then tries to open it with the shell. write reads the configuration, the version
 * info and a text dictionary into fields, works out the total page count, and then adds the pages
 * in a fixed order. Each page method draws a header and a footer, then fills a Table or Table4 of
 * label/value rows that printTable lays out in columns. Labels come from the dictionary, and
 * enumerated settings come from StringResource keys made of a prefix plus the raw number. Each
 * footer advances a shared page counter, so pages must be drawn in order and only after the total
 * is fixed.
 */
using System;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using System.Collections.Generic;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Windows;
using System.IO;
using System.Diagnostics;

namespace Ixridor_1_3_6.util
{
    /// <summary>
    /// Keeps the state of one report in fields. write sets them before any print method reads them,
    /// and every print method is private and called only from write.
    /// </summary>
    public class PDFWriter
    {
        /// <summary>
        /// Device configuration taken from IxridorDevice when write starts. Every page reads its
        /// settings from here, except printFlapsPhase, which reads the snapflap function through
        /// IxridorDevice.
        /// </summary>
        private Configuration config;
        /// <summary>
        /// Version data read from the device. VersionHelper derives the device name, serial number,
        /// hardware and software strings from it, plus the servo count that decides whether a
        /// second servo page is added.
        /// </summary>
        private VersionMessage info;
        /// <summary>
        /// Label texts looked up by key. Each lookup goes through an as string cast, so a value
        /// that is not a string gives null.
        /// </summary>
        private System.Collections.IDictionary dict;
        /// <summary>
        /// Running page number. printFooter raises it by one per page, so starting at 0 makes the
        /// first footer read 1.
        /// </summary>
        private int pageCount = 0;
        /// <summary>
        /// Total shown after the slash in every footer. The base of 7 counts the pages write always
        /// adds: the first page, receiver, one servo page, sensor and three flight mode pages.
        /// write adds 1 for a second servo page and 3 for the flaps pages, so the total is at most
        /// 11.
        /// </summary>
        private int pageCountAll = 7;
        /// <summary>
        /// Output path, kept so printHeader can show the file name on every page.
        /// </summary>
        private string filename;

        public PDFWriter()
        {
        }

        /// <summary>
        /// Convenience overload that reports with the text dictionary held in IxridorInterface.dict
        /// and otherwise behaves like the two-argument write.
        /// </summary>
        public void write(string filename)
        {
            write(filename, IxridorInterface.dict);
        }

        /// <summary>
        /// The report with the texts of the given dictionary (the plug-in's ResourceDictionary).
        /// </summary>
        public void write(string filename, System.Collections.IDictionary dict)
        {
            //init vars            
            this.filename = filename;
            // Configuration and version info are captured once here, so every page shows the
            // device state of this moment. The print methods below depend on these fields and on
            // dict being set first.
            this.config = IxridorDevice.getInstance().systemConfig;
            this.info = IxridorDevice.getInstance().versionInfo;
            this.dict = dict;
            // Runs before any XFont in this method or in the print methods is created.
            PDFFontResolver.register();

            //get the size of pages
            if (VersionHelper.getDeviceServoCount(info) > 8)
            {
                // More than 8 servos means a second servo page. For example, a 12-servo device
                // without flaps pages gets 8 pages in total.
                pageCountAll++;
            }
            if (config.system.flaps_phase_switch != 0)
            {
                // Any nonzero flaps_phase_switch adds the three flaps pages printed further down,
                // and this test matches the one that guards them. For example, 12 servos with a
                // phase switch give 7 + 1 + 3 = 11 pages.
                pageCountAll += 3;
            }

            //begin page generation
            PdfDocument document = new PdfDocument();
            document.Info.Title = dict["PDF_HEADER"] as string;

            //first page
            PdfPage page = document.AddPage();
            page.Size = PageSize.A4;

            // Each page gets its own XGraphics. Header and footer are drawn first, so this page is
            // numbered 1 before any other page takes a number.
            XGraphics gfx = XGraphics.FromPdfPage(page);
            printHeader(gfx);
            printFooter(gfx);
            // Vertical anchor in points, PDFsharp's default unit, where A4 is about 595 by 842.
            // The blocks on this page sit at fixed offsets from it: title at 100, gray box at 160,
            // info tables at 200, model setup header at 280 and its table at 330.
            int startField = 100;

            //titleheader
            XFont titleHeaderFont = new XFont("Verdana", 20, XFontStyleEx.BoldItalic);
            // The title is centered across the full page width inside a box 30 points high.
            gfx.DrawString(dict["PDF_HEADER"] as string, titleHeaderFont, XBrushes.Black, new XRect(0, startField, page.Width, 30), XStringFormats.Center);

            //deviceinfo background
            XSolidBrush gray = new XSolidBrush(XColor.FromArgb(240, 240, 240));
            // Light gray box 480 wide and 80 high at x 70. It is drawn before the device info
            // header and tables so that it sits behind them.
            gfx.DrawRectangle(gray, 70, startField + 60, 480, 80);

            //deviceinfo header
            XFont infoFont = new XFont("Verdana", 11, XFontStyleEx.Bold);
            gfx.DrawString(dict["INFOEASY_DEVICE_INFO"] as string, infoFont, XBrushes.Black, new XRect(80, startField + 70, page.Width, 30), XStringFormats.TopLeft);

            // Device info is split into two tables of two rows each, at x 100 and x 300, so both
            // pairs fit side by side inside the gray box.
            Table table = new Table();
            table.add(dict["INFOEASY_DEVICE_TYPE"] as string, VersionHelper.getDeviceNameString(info));
            table.add(dict["INFOEASY_DEVICE_HARDWARE"] as string, VersionHelper.getHardwareVersionString(info));
            printTable(table, gfx, 100, startField+100);

            table = new Table();
            table.add(dict["INFOEASY_DEVICE_SERIAL"] as string, VersionHelper.getDeviceSerialString(info));
            // Software version and software date are joined with a comma into one cell.
            table.add(dict["INFOEASY_DEVICE_SOFTWARE"] as string, VersionHelper.getSoftwareVersionString(info) + ", " + VersionHelper.getSoftwareDateString(info));
            printTable(table, gfx, 300, startField + 100);

            //modelsetup header
            gfx.DrawString(dict["MODELSETUP_LABEL"] as string, infoFont, XBrushes.Black, new XRect(80, startField + 180, page.Width, 30), XStringFormats.TopLeft);

            //image
            string modeltype = "/res/modeltype/classic.png";
            // The image is picked by wingtype: 1 or 2 give the delta image, 4 the vtail image, and
            // any other value keeps the classic image. The same codes choose the mixer rows
            // further down.
            if (config.system.wingtype == 1 || config.system.wingtype == 2)
            {
                modeltype = "/res/modeltype/delta.png";
            }
            if (config.system.wingtype == 4)
            {
                modeltype = "/res/modeltype/vtail.png";
            }
            // Loaded from the assembly resources through image(), then drawn at a quarter of its
            // pixel size. For example, a 400 by 200 pixel image covers 100 by 50 points, placed to
            // the right of the model setup header.
            XImage img = image(modeltype);
            gfx.DrawImage(img, 170, startField + 165, img.PixelWidth / 4, img.PixelHeight / 4);

            // The model setup table uses blank rows as spacers. add() with no arguments adds a row
            // with an empty label and an empty value.
            table = new Table();
            table.add(dict["MODELSETUP_DIFFERENTATION"] as string, config.system.rcout_differentiation.ToString());
            table.add();
            // Enumerated settings are printed through StringResource with a key built from a
            // prefix and the raw number. For example, a flaps_phase_switch of 2 looks up
            // system.flaps_phase_switch_2.
            table.add(dict["PDF_FLAPS_MODE_SWITCH"] as string, StringResource.getString("system.flaps_phase_switch_" + config.system.flaps_phase_switch));
            table.add();
            table.add();
            // Wingtype 1 or 2 lists the aileron and elevator mix, wingtype 4 lists the rudder and
            // elevator mix, and every other wingtype adds neither row.
            if (config.system.wingtype == 1 || config.system.wingtype == 2)
            {
                table.add(dict["MODELSETUP_MIX_AILERON"] as string, config.system.rcout_mix_aileron.ToString());
                table.add(dict["MODELSETUP_MIX_ELEVATOR"] as string, config.system.rcout_mix_elevator.ToString());
            }
            if (config.system.wingtype == 4)
            {
                table.add(dict["MODELSETUP_MIX_RUDDER"] as string, config.system.rcout_mix_rudder.ToString());
                table.add(dict["MODELSETUP_MIX_ELEVATOR"] as string, config.system.rcout_mix_elevator.ToString());
            }
            // Label row with an empty value, which introduces the throttle settings below it.
            table.add(dict["MODELSETUP_THROTTLE_ELEVATORMIX"] as string, "");
            // The stored throttle limits are halved for display. For example, a stored 200 prints
            // as 100.
            table.add(dict["MODELSETUP_MINIMUM_THROTTLE"] as string, (config.system.throttle_minimum/2).ToString());
            table.add(dict["MODELSETUP_MAXIMUM_THROTTLE"] as string, (config.system.throttle_maximum/2).ToString());
            table.add(dict["MODELSETUP_THROTTLE_ELEVATORKOMPENSATION"] as string, config.system.throttle_elevatormix.ToString());

            //snapflap config
            if (config.system.wingtype == 3 || config.system.wingtype == 4)
            {
                table.add();
                table.add(dict["MODELSETUP_SNAPFLAP"] as string, "");
                table.add(dict["MODELSETUP_SNAPFLAP_FUNCTION"] as string, StringResource.getString("system.rcout_snapflap_function_" + config.system.rcout_snapflap_function));
                if (config.system.rcout_snapflap_function != 0)
                {
                    table.add(dict["PDF_SNAPFLAP_AILERON_DOWN"] as string, config.system.rcout_snapflap_aileron_down.ToString());
                    table.add(dict["PDF_SNAPFLAP_AILERON_UP"] as string, config.system.rcout_snapflap_aileron_up.ToString());
                }
            }

            // The table starts 330 points down, below the model setup header and the image.
            printTable(table, gfx, 100, startField + 230);

            //flaps page(s)
            if (config.system.flaps_phase_switch != 0)
            {
                page = document.AddPage();
                page.Size = PageSize.A4;
                gfx = XGraphics.FromPdfPage(page);
                printFlaps(gfx);

                page = document.AddPage();
                page.Size = PageSize.A4;
                gfx = XGraphics.FromPdfPage(page);
                printFlapsExtended(gfx);

                page = document.AddPage();
                page.Size = PageSize.A4;
                gfx = XGraphics.FromPdfPage(page);
                printFlapsPhase(gfx);
            }
            
            //receiver page
            page = document.AddPage();
            page.Size = PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            printReceiver(gfx);

            //servo pages
            page = document.AddPage();
            page.Size = PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            // The second argument picks the block of eight servos the page lists: 0 starts at
            // servo 1, 1 starts at servo 9.
            printServo(gfx, 0);

            //2nd servo page if needed
            if (VersionHelper.getDeviceServoCount(info) > 8)
            {
                page = document.AddPage();
                page.Size = PageSize.A4;
                gfx = XGraphics.FromPdfPage(page);
                printServo(gfx, 1);
            }

            //sensor page
            page = document.AddPage();
            page.Size = PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            printSensor(gfx);
            
            //modeeditor pages
            page = document.AddPage();
            page.Size = PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            printFlightmodeAileron(gfx);

            page = document.AddPage();
            page.Size = PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            printFlightmodeElevator(gfx);

            page = document.AddPage();
            page.Size = PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            printFlightmodeRudder(gfx);
            
            // Sets document metadata and viewer preferences: the window is centered and fitted,
            // the document title is shown instead of the file name, and pages are laid out in one
            // column.
            document.Info.Creator = "Northwind Launcher";
            document.Info.Title = dict["PDF_HEADER"] as string;
            document.ViewerPreferences.CenterWindow = true;
            document.ViewerPreferences.FitWindow = true;
            document.ViewerPreferences.HideToolbar = false;
            document.ViewerPreferences.DisplayDocTitle = true;
            document.PageLayout = PdfPageLayout.OneColumn;

            //save and show
            document.Save(filename);
            try
            {
                // UseShellExecute opens the PDF with whatever program the shell associates with
                // the file type. Any failure to launch is swallowed, so the saved report stays on
                // disk and write returns normally.
                Process.Start(new ProcessStartInfo(filename) { UseShellExecute = true });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Receiver page: receiver type, the channel mapping of each input function, optional
        /// telemetry addresses, and receiver timing and error handling, all in one two-column table
        /// starting at y 150.
        /// </summary>
        private void printReceiver(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int startField = 100;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            // The page title starts at x 90, leaving room for the icon drawn at x 70 one point
            // higher.
            gfx.DrawString(dict["RECEIVER_LABEL"] as string, modeHeaderFont, XBrushes.Black, new XRect(90, startField, 500, 30), XStringFormats.TopLeft);

            //image
            XImage img = image("/res/menu_receiver.png");

            // The icon is drawn at 1/2.5 of its pixel size, so a 50 pixel wide image becomes 20
            // points wide.
            gfx.DrawImage(img, 70, startField-1, img.PixelWidth / 2.5, img.PixelHeight / 2.5);

            Table table = new Table();
            // Each mapping is printed through its StringResource key. For example, a throttle
            // mapping of 0 looks up system.rcin_channelmapping_0. The blank row after the receiver
            // type sets it apart from the mapping list.
            table.add(dict["RECEIVER_TYPE"] as string, StringResource.getString("system.rcin_receivertype_" + config.system.rcin_receivertype));
            table.add("", "");
            table.add(dict["RECEIVER_THROTTLE"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.throttle));
            table.add(dict["RECEIVER_AILERON"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.aileron));
            table.add(dict["RECEIVER_ELEVATOR"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.elevator));
            table.add(dict["RECEIVER_RUDDER"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.rudder));
            table.add(dict["RECEIVER_FLIGHTMODE_234"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.mode_234));
            table.add(dict["RECEIVER_FLIGHTMODE_1_234"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.mode_1_234));
            table.add(dict["RECEIVER_GAIN_AIL"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.gain_aileron));
            table.add(dict["RECEIVER_GAIN_ELE"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.gain_elevator));
            table.add(dict["RECEIVER_GAIN_RUD"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.gain_rudder));
            table.add(dict["RECEIVER_FLAPS_PHASESWICH"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.flapsphase_switch));
            table.add(dict["RECEIVER_FLAPS_PHASESWICH_1_234"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.flapsphase_switch1234));
            table.add(dict["RECEIVER_FLAPS"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.flaps_proportional_flaps));
            table.add(dict["RECEIVER_SPOILER"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.flaps_proportional_spoiler));
            table.add(dict["RECEIVER_AIRBRAKE"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.airbrake));
            table.add(dict["RECEIVER_SNAPFLAP"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.snapflap));
            table.add(dict["RECEIVER_TRIM"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.trimflight));
            table.add(dict["RECEIVER_TRIM_AILERON"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.trim_aileron));
            table.add(dict["RECEIVER_TRIM_ELEVATOR"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.trim_elevator));
            table.add(dict["RECEIVER_TRIM_RUDDER"] as string, StringResource.getString("system.rcin_channelmapping_" + config.system.rcin_channelmapping.trim_rudder));

            //telemetry
            if (config.system.telemetry_type != 0)
            {
                table.add("", "");
                table.add(dict["TELEMETRY_LABEL"] as string, "");
                table.add("", "");
                table.add(dict["TELEMETRY_PROTOCOL"] as string, StringResource.getString("system.telemetry_type_" + config.system.telemetry_type));
            }
            if (config.system.telemetry_type == 1)
            {
                table.add(dict["TELEMETRY_SENSOR_ADRESS_FLIGHTMODE"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_mode));
            }
            if (config.system.telemetry_type == 2)
            {
                table.add(dict["TELEMETRY_SENSOR_ADRESS_STATE"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_state));
            }
            if (config.system.telemetry_type != 0)
            {
                table.add(dict["TELEMETRY_SENSOR_ADRESS_GAIN_AILERON"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_gain_aileron));
                table.add(dict["TELEMETRY_SENSOR_ADRESS_GAIN_ELEVATOR"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_gain_elevator));
                table.add(dict["TELEMETRY_SENSOR_ADRESS_GAIN_RUDDER"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_gain_rudder));
                table.add(dict["TELEMETRY_SENSOR_ADRESS_VOLTAGE1"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_voltage1));
                // A second voltage address is listed only for devices that report 12 or more
                // servos.
                if (VersionHelper.getDeviceServoCount(info) >= 12)
                {
                    table.add(dict["TELEMETRY_SENSOR_ADRESS_VOLTAGE2"] as string, StringResource.getString("system.telemetry_addr_" + config.system.telemetry_addr_voltage2));
                }
            }

            //receiver
            table.add("", "");
            table.add("", "");
            table.add(dict["RECEIVER_DEADBAND"] as string, config.system.rcin_deadband.ToString());
            table.add(dict["RECEIVER_STARTUP_DELAY"] as string, config.system.rcin_startup_delay.ToString());
            table.add(dict["RECEIVER_FLIGHTNMODE_SWITCHDELAY"] as string, config.system.rcin_modeswitch_delay_untilnewswitch.ToString());
            // Flag fields print X when the value is 1 and O for any other value, so 0 and 2 both
            // print O.
            table.add(dict["PDF_RECEIVER_ALLOW_TRIM_WITH_MODESWITCH"] as string, (config.system.rcin_allow_trim_with_modeswitch == 1 ? "X" : "O"));
            table.add(dict["RECEIVER_ERRORHANDLING_BROWNOUT"] as string, StringResource.getString("system.modeselect_on_error_" + config.system.modeselect_on_error));
            table.add(dict["RECEIVER_ERRORHANDLING_I2C"] as string, StringResource.getString("system.modeselect_on_i2c_error_" + config.system.modeselect_on_i2c_error));

            printTable(table, gfx, 100, startField+50);
        }

        /// <summary>
        /// Flaps page: speed and elevator mix for flaps and spoiler, airbrake settings when mapped,
        /// then proportional, offset and aileron mix values per flap segment. The outer segment is
        /// always listed; the middle and inner segments are listed only when mapped.
        /// </summary>
        private void printFlaps(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int startField = 100;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString(dict["PDF_FLAPS_LABEL"] as string, modeHeaderFont, XBrushes.Black, new XRect(90, startField, 500, 30), XStringFormats.TopLeft);

            //image
            XImage img = image("/res/menu_flaps.png");

            gfx.DrawImage(img, 70, startField - 1, img.PixelWidth / 2.5, img.PixelHeight / 2.5);

            Table table = new Table();
            //flaps
                table.add(dict["FLAPS_LABEL"] as string, "");
                table.add("","");
                table.add(dict["FLAPS_SPEED"] as string, config.system.flaps_speed.ToString());
                table.add(dict["PDF_FLAPS_ELEVATORMIX_FLAPS_DOWN"] as string, config.system.flaps_elevatormix_down.ToString());
                table.add(dict["PDF_FLAPS_ELEVATORMIX_FLAPS_UP"] as string, config.system.flaps_elevatormix_up.ToString());
                table.add("","");
            //spoiler
                table.add(dict["SPOILER_LABEL"] as string, "");
                table.add("","");
                table.add(dict["SPOILER_SPEED"] as string, config.system.spoiler_speed.ToString());
                table.add(dict["PDF_SPOILER_ELEVATORMIX_FLAPS_HALF"] as string, config.system.spoiler_elevatormix_half.ToString());
                table.add(dict["PDF_SPOILER_ELEVATORMIX_FLAPS_FULL"] as string, config.system.spoiler_elevatormix.ToString());
                table.add("","");
            //airbrake
            if( IxridorDevice.getInstance().isServoFunctionMapped(112, 254, 254))
            {
                table.add(dict["AIRBRAKE_LABEL"] as string, "");
                table.add("","");
                table.add(dict["AIRBRAKE_SPEED"] as string, config.system.airbrake_speed.ToString());
                table.add(dict["FLAPS_ELEVATORMIX_AIRBRAKE"] as string, config.system.airbrake_elevatormix.ToString());
                table.add("","");
            }
            //outer
                table.add(dict["FLAPS_OUTER"] as string, "");
                table.add("", "");
                table.add(dict["PDF_FLAPS_PROPORTIONAL_FLAPS_DOWN"] as string, config.system.flaps_proportional_outer_down.ToString());
                table.add(dict["PDF_FLAPS_PROPORTIONAL_FLAPS_UP"] as string, config.system.flaps_proportional_outer_up.ToString());
                table.add(dict["FLAPS_PROPORTIONAL_SPOILER_OUTER"] as string, config.system.spoiler_proportional_outer.ToString());
                table.add(dict["FLAPS_OFFSET_OUTER"] as string, config.system.flaps_offset_outer.ToString());
                table.add("","");
            //middle
            if (IxridorDevice.getInstance().isServoFunctionMapped(110, 111, 254))
            {
                table.add(dict["FLAPS_MIDDLE"] as string, "");
                table.add("","");
                table.add(dict["PDF_FLAPS_PROPORTIONAL_FLAPS_DOWN"] as string, config.system.flaps_proportional_middle_down.ToString());
                table.add(dict["PDF_FLAPS_PROPORTIONAL_FLAPS_UP"] as string, config.system.flaps_proportional_middle_up.ToString());
                table.add(dict["FLAPS_PROPORTIONAL_SPOILER_MIDDLE"] as string, config.system.spoiler_proportional_middle.ToString());
                table.add(dict["FLAPS_OFFSET_MIDDLE"] as string, config.system.flaps_offset_middle.ToString());
                table.add(dict["FLAPS_MIXAILERON_MIDDLE"] as string, config.system.flaps_aileronmix_middle.ToString());
                table.add("","");
            }
            //inner
            if (IxridorDevice.getInstance().isServoFunctionMapped(107, 108, 254))
            {
                table.add(dict["FLAPS_INNER"] as string, "");
                table.add("","");
                table.add(dict["PDF_FLAPS_PROPORTIONAL_FLAPS_DOWN"] as string, config.system.flaps_proportional_inner_down.ToString());
                table.add(dict["PDF_FLAPS_PROPORTIONAL_FLAPS_UP"] as string, config.system.flaps_proportional_inner_up.ToString());
                table.add(dict["FLAPS_PROPORTIONAL_SPOILER_INNER"] as string, config.system.spoiler_proportional_inner.ToString());
                table.add(dict["FLAPS_OFFSET_INNER"] as string, config.system.flaps_offset_inner.ToString());
                table.add(dict["FLAPS_MIXAILERON_INNER"] as string, config.system.flaps_aileronmix_inner.ToString());
                table.add("","");
            }

            printTable(table, gfx, 100, startField + 50);
        }

        /// <summary>
        /// Extended flaps page: per-segment differentiation, its spoiler suppression, and snapflap
        /// down and up values. The outer segment is always listed; middle and inner use the same
        /// mapping checks as printFlaps.
        /// </summary>
        private void printFlapsExtended(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int startField = 100;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString(dict["PDF_FLAPS_EXTENDED_LABEL"] as string, modeHeaderFont, XBrushes.Black, new XRect(90, startField, 500, 30), XStringFormats.TopLeft);

            //image
            XImage img = image("/res/menu_flaps.png");

            gfx.DrawImage(img, 70, startField - 1, img.PixelWidth / 2.5, img.PixelHeight / 2.5);

            Table table = new Table();
            //outer config
            table.add(dict["FLAPS_OUTER"] as string, "");
            table.add("", "");
            // The outer values come from rcout_differentiation and rcout_snapflap_aileron_down/up,
            // the same fields the first page prints for the model setup.
            table.add(dict["MODELSETUP_DIFFERENTATION"] as string, config.system.rcout_differentiation.ToString());
            table.add(dict["MODELSETUP_DIFFERENTATION_SPOILER_SUPPRESSION"] as string, config.system.rcout_differentiation_spoiler_suppression.ToString());
            table.add(dict["PDF_FLAPS_SNAPFLAP_DOWN"] as string, config.system.rcout_snapflap_aileron_down.ToString());
            table.add(dict["PDF_FLAPS_SNAPFLAP_UP"] as string, config.system.rcout_snapflap_aileron_up.ToString());
            table.add("","");
            //middle
            if (IxridorDevice.getInstance().isServoFunctionMapped(110, 111, 254))
            {
                table.add(dict["FLAPS_MIDDLE"] as string, "");
                table.add("", "");
                table.add(dict["FLAPS_DIFFERENTATION_MIDDLE"] as string, config.system.flaps_differentiation_middle.ToString());
                table.add(dict["MODELSETUP_DIFFERENTATION_SPOILER_SUPPRESSION"] as string, config.system.flaps_differentiation_spoiler_suppression_middle.ToString());
                table.add(dict["PDF_FLAPS_SNAPFLAP_DOWN"] as string, config.system.flaps_snapflap_middle_down.ToString());
                table.add(dict["PDF_FLAPS_SNAPFLAP_UP"] as string, config.system.flaps_snapflap_middle_up.ToString());
                table.add("","");
            }
            //inner
            if (IxridorDevice.getInstance().isServoFunctionMapped(107, 108, 254))
            {
                table.add(dict["FLAPS_INNER"] as string, "");
                table.add("", "");
                table.add(dict["FLAPS_DIFFERENTATION_INNER"] as string, config.system.flaps_differentiation_inner.ToString());
                table.add(dict["MODELSETUP_DIFFERENTATION_SPOILER_SUPPRESSION"] as string, config.system.flaps_differentiation_spoiler_suppression_inner.ToString());
                table.add(dict["PDF_FLAPS_SNAPFLAP_DOWN"] as string, config.system.flaps_snapflap_inner_down.ToString());
                table.add(dict["PDF_FLAPS_SNAPFLAP_UP"] as string, config.system.flaps_snapflap_inner_up.ToString());
                table.add("","");
            }
            printTable(table, gfx, 100, startField + 50);
        }

        /// <summary>
        /// Phase page with one column for each of flaps_phase entries 0 to 3, so that array needs
        /// at least four entries. It uses Table4, whose two-argument add copies one value into all
        /// four columns.
        /// </summary>
        private void printFlapsPhase(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int startField = 100;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString(dict["PDF_FLAPS_PHASE_LABEL"] as string, modeHeaderFont, XBrushes.Black, new XRect(90, startField, 500, 30), XStringFormats.TopLeft);

            XImage img = image("/res/menu_flaps.png");

            gfx.DrawImage(img, 70, startField - 1, img.PixelWidth / 2.5, img.PixelHeight / 2.5);

            Table4 table = new Table4();
                // Header row. The Phase 1 to Phase 4 titles are literal strings here, while the
                // flight mode pages take theirs from dict. A blank row follows.
                table.add(dict["PDF_FLAPS_PHASE_NR"] as string, "Phase 1", "Phase 2", "Phase 3", "Phase 4");
                table.add();

            // The enable-snapflap row appears only when rcout_snapflap_function equals 3.
            if (IxridorDevice.getInstance().systemConfig.system.rcout_snapflap_function == 3)
            {
                table.add(dict["FLAPS_ENABLE_SNAPFLAP"] as string, 
                    (config.system.flaps_phase[0].enable_snapflap == 1 ? "X" : "O"), 
                    (config.system.flaps_phase[1].enable_snapflap == 1 ? "X" : "O"),
                    (config.system.flaps_phase[2].enable_snapflap == 1 ? "X" : "O"),
                    (config.system.flaps_phase[3].enable_snapflap == 1 ? "X" : "O"));
            }
            // The aileron mix enable rows for the middle and inner segments follow the same
            // mapping checks as the middle and inner blocks of the other flaps pages.
            if (IxridorDevice.getInstance().isServoFunctionMapped(110, 111, 254))
            {
                table.add(dict["PDF_FLAPS_ENABLE_AILERONMIX_MIDDLE"] as string, 
                    config.system.flaps_phase[0].enable_aileronmix_middle == 1 ? "X" : "O", 
                    config.system.flaps_phase[1].enable_aileronmix_middle == 1 ? "X" : "O", 
                    config.system.flaps_phase[2].enable_aileronmix_middle == 1 ? "X" : "O", 
                    config.system.flaps_phase[3].enable_aileronmix_middle == 1 ? "X" : "O");
            }
            if (IxridorDevice.getInstance().isServoFunctionMapped(107, 108, 254))
            {
                table.add(dict["PDF_FLAPS_ENABLE_AILERONMIX_INNER"] as string, 
                    config.system.flaps_phase[0].enable_aileronmix_inner == 1 ? "X" : "O", 
                    config.system.flaps_phase[1].enable_aileronmix_inner == 1 ? "X" : "O",
                    config.system.flaps_phase[2].enable_aileronmix_inner == 1 ? "X" : "O",
                    config.system.flaps_phase[3].enable_aileronmix_inner == 1 ? "X" : "O");
            }
            table.add();
            //flaps
            table.add(dict["FLAPS_LABEL"] as string, "");
            table.add(dict["FLAPS_STATICVALUE_FLAPS"] as string, config.system.flaps_phase[0].static_flaps.ToString(), 
                                                                config.system.flaps_phase[1].static_flaps.ToString(), 
                                                                config.system.flaps_phase[2].static_flaps.ToString(), 
                                                                config.system.flaps_phase[3].static_flaps.ToString());
            table.add(dict["FLAPS_ALLOW_FLAPS"] as string, config.system.flaps_phase[0].allow_proportional_flaps == 1 ? "X" : "O", 
                                                        config.system.flaps_phase[1].allow_proportional_flaps == 1 ? "X" : "O", 
                                                        config.system.flaps_phase[2].allow_proportional_flaps == 1 ? "X" : "O", 
                                                        config.system.flaps_phase[3].allow_proportional_flaps == 1 ? "X" : "O");
            // On Table4 this two-argument call adds a fully blank row, the same as add().
            table.add("", "");
            //spoiler
            table.add(dict["SPOILER_LABEL"] as string, "");
            table.add(dict["FLAPS_STATICVALUE_SPOILER"] as string, config.system.flaps_phase[0].static_spoiler.ToString(), 
                                                                    config.system.flaps_phase[1].static_spoiler.ToString(), 
                                                                    config.system.flaps_phase[2].static_spoiler.ToString(), 
                                                                    config.system.flaps_phase[3].static_spoiler.ToString());
            table.add(dict["FLAPS_ALLOW_SPOILER"] as string, config.system.flaps_phase[0].allow_proportional_spoiler == 1 ? "X" : "O", 
                                                                config.system.flaps_phase[1].allow_proportional_spoiler == 1 ? "X" : "O", 
                                                                config.system.flaps_phase[2].allow_proportional_spoiler == 1 ? "X" : "O", 
                                                                config.system.flaps_phase[3].allow_proportional_spoiler == 1 ? "X" : "O");
            table.add("", "");
            //airbrake
            if (IxridorDevice.getInstance().isServoFunctionMapped(112, 254, 254))
            {
                table.add(dict["AIRBRAKE_LABEL"] as string, "");
                table.add(dict["FLAPS_STATICVALUE_AIRBRAKE"] as string, 
                    config.system.flaps_phase[0].static_airbrake.ToString(),
                    config.system.flaps_phase[1].static_airbrake.ToString(),
                    config.system.flaps_phase[2].static_airbrake.ToString(),
                    config.system.flaps_phase[3].static_airbrake.ToString());
                table.add(dict["PDF_FLAPS_ALLOW_AIRBRAKE"] as string, config.system.flaps_phase[0].allow_proportional_airbrake == 1 ? "X" : "O", 
                                                                        config.system.flaps_phase[1].allow_proportional_airbrake == 1 ? "X" : "O", 
                                                                        config.system.flaps_phase[2].allow_proportional_airbrake == 1 ? "X" : "O", 
                                                                        config.system.flaps_phase[3].allow_proportional_airbrake == 1 ? "X" : "O");
            }
            printTable(table, gfx, 100, startField + 50);
        }
        
        /// <summary>
        /// Aileron page: each row is one field of the per-mode aileron block, taken from mode1 to
        /// mode4 in four columns. The page ends with each mode's aileron-to-rudder mix.
        /// </summary>
        private void printFlightmodeAileron(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);

            int startField = 100;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            // The title joins PDF_MODESETUP with MODE_AILERON. The second value is concatenated as
            // an object, so it prints through its ToString.
            gfx.DrawString((dict["PDF_MODESETUP"] as string)+" - "+dict["MODE_AILERON"], modeHeaderFont, XBrushes.Black, new XRect(70, startField, 500, 30), XStringFormats.TopLeft);

            Table4 table = new Table4();
            // Header row with an empty label cell and the four phase titles from dict, followed by
            // a blank spacer row.
            table.add("", dict["PDF_PHASE1"] as string, dict["PDF_PHASE2"] as string, dict["PDF_PHASE3"] as string, dict["PDF_PHASE4"] as string);
            table.add();

            table.add(dict["MODE_GAIN"] as string, config.mode1.aileron.gain.ToString(), config.mode2.aileron.gain.ToString(), config.mode3.aileron.gain.ToString(), config.mode4.aileron.gain.ToString());
            // Gain channels are printed through mode.gain_channel_ keys. For example, a
            // gain_channel of 3 looks up mode.gain_channel_3.
            table.add(dict["MODE_GAIN_CHANNEL"] as string, StringResource.getString("mode.gain_channel_" + config.mode1.aileron.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode2.aileron.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode3.aileron.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode4.aileron.gain_channel));
            table.add(dict["MODE_DUALRATE"] as string, config.mode1.aileron.rc_dual_rate.ToString(), config.mode2.aileron.rc_dual_rate.ToString(), config.mode3.aileron.rc_dual_rate.ToString(), config.mode4.aileron.rc_dual_rate.ToString());
            table.add();

            table.add(dict["MODE_DIRECT"] as string, config.mode1.aileron.gain_direct.ToString(), config.mode2.aileron.gain_direct.ToString(), config.mode3.aileron.gain_direct.ToString(), config.mode4.aileron.gain_direct.ToString());
            table.add();

            table.add(dict["MODE_PROPORTIONAL"] as string, config.mode1.aileron.gain_p.ToString(), config.mode2.aileron.gain_p.ToString(), config.mode3.aileron.gain_p.ToString(), config.mode4.aileron.gain_p.ToString());
            table.add();
            table.add(dict["MODE_INTEGRAL"] as string, config.mode1.aileron.gain_i.ToString(), config.mode2.aileron.gain_i.ToString(), config.mode3.aileron.gain_i.ToString(), config.mode4.aileron.gain_i.ToString());
            table.add(dict["MODE_INTEGRATOR"] as string, config.mode1.aileron.max_i.ToString(), config.mode2.aileron.max_i.ToString(), config.mode3.aileron.max_i.ToString(), config.mode4.aileron.max_i.ToString());
            table.add(dict["MODE_DECAY"] as string, config.mode1.aileron.decay.ToString(), config.mode2.aileron.decay.ToString(), config.mode3.aileron.decay.ToString(), config.mode4.aileron.decay.ToString());
            table.add(dict["MODE_DECAY_INC"] as string, config.mode1.aileron.decay_increment.ToString(), config.mode2.aileron.decay_increment.ToString(), config.mode3.aileron.decay_increment.ToString(), config.mode4.aileron.decay_increment.ToString());
            table.add(dict["MODE_DECAY_DELAY"] as string, config.mode1.aileron.decay_increment_delay.ToString(), config.mode2.aileron.decay_increment_delay.ToString(), config.mode3.aileron.decay_increment_delay.ToString(), config.mode4.aileron.decay_increment_delay.ToString());
            table.add();
            table.add(dict["MODE_DERIVATIVE"] as string, config.mode1.aileron.gain_d.ToString(), config.mode2.aileron.gain_d.ToString(), config.mode3.aileron.gain_d.ToString(), config.mode4.aileron.gain_d.ToString());
            table.add();

            table.add();
            table.add(dict["MODE_AILERON_TO_RUDDER_MIXER"] as string, config.mode1.aileron_to_rudder_mix.ToString(), config.mode2.aileron_to_rudder_mix.ToString(), config.mode3.aileron_to_rudder_mix.ToString(), config.mode4.aileron_to_rudder_mix.ToString());
            table.add();
            
            // The table starts at y 160, x 100. Mode pages have no icon, so their title starts at
            // x 70 instead of 90.
            printTable(table, gfx, 100, startField + 60);
        }

        /// <summary>
        /// Same layout as the aileron page, but for the elevator block. It ends with each mode's
        /// static elevator offset instead of a mixer row.
        /// </summary>
        private void printFlightmodeElevator(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);

            int startField = 100;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString((dict["PDF_MODESETUP"] as string) + " - " + dict["MODE_ELEVATOR"], modeHeaderFont, XBrushes.Black, new XRect(70, startField, 500, 30), XStringFormats.TopLeft);

            Table4 table = new Table4();
            table.add("", dict["PDF_PHASE1"] as string, dict["PDF_PHASE2"] as string, dict["PDF_PHASE3"] as string, dict["PDF_PHASE4"] as string);
            table.add();

            table.add(dict["MODE_GAIN"] as string, config.mode1.elevator.gain.ToString(), config.mode2.elevator.gain.ToString(), config.mode3.elevator.gain.ToString(), config.mode4.elevator.gain.ToString());
            table.add(dict["MODE_GAIN_CHANNEL"] as string, StringResource.getString("mode.gain_channel_" + config.mode1.elevator.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode2.elevator.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode3.elevator.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode4.elevator.gain_channel));
            table.add(dict["MODE_DUALRATE"] as string, config.mode1.elevator.rc_dual_rate.ToString(), config.mode2.elevator.rc_dual_rate.ToString(), config.mode3.elevator.rc_dual_rate.ToString(), config.mode4.elevator.rc_dual_rate.ToString());
            table.add();

            table.add(dict["MODE_DIRECT"] as string, config.mode1.elevator.gain_direct.ToString(), config.mode2.elevator.gain_direct.ToString(), config.mode3.elevator.gain_direct.ToString(), config.mode4.elevator.gain_direct.ToString());
            table.add();

            table.add(dict["MODE_PROPORTIONAL"] as string, config.mode1.elevator.gain_p.ToString(), config.mode2.elevator.gain_p.ToString(), config.mode3.elevator.gain_p.ToString(), config.mode4.elevator.gain_p.ToString());
            table.add();
            table.add(dict["MODE_INTEGRAL"] as string, config.mode1.elevator.gain_i.ToString(), config.mode2.elevator.gain_i.ToString(), config.mode3.elevator.gain_i.ToString(), config.mode4.elevator.gain_i.ToString());
            table.add(dict["MODE_INTEGRATOR"] as string, config.mode1.elevator.max_i.ToString(), config.mode2.elevator.max_i.ToString(), config.mode3.elevator.max_i.ToString(), config.mode4.elevator.max_i.ToString());
            table.add(dict["MODE_DECAY"] as string, config.mode1.elevator.decay.ToString(), config.mode2.elevator.decay.ToString(), config.mode3.elevator.decay.ToString(), config.mode4.elevator.decay.ToString());
            table.add(dict["MODE_DECAY_INC"] as string, config.mode1.elevator.decay_increment.ToString(), config.mode2.elevator.decay_increment.ToString(), config.mode3.elevator.decay_increment.ToString(), config.mode4.elevator.decay_increment.ToString());
            table.add(dict["MODE_DECAY_DELAY"] as string, config.mode1.elevator.decay_increment_delay.ToString(), config.mode2.elevator.decay_increment_delay.ToString(), config.mode3.elevator.decay_increment_delay.ToString(), config.mode4.elevator.decay_increment_delay.ToString());
            table.add();
            table.add(dict["MODE_DERIVATIVE"] as string, config.mode1.elevator.gain_d.ToString(), config.mode2.elevator.gain_d.ToString(), config.mode3.elevator.gain_d.ToString(), config.mode4.elevator.gain_d.ToString());

            table.add();
            table.add();
            // The static elevator offset is halved for display. For example, a stored 40 prints as
            // 20.
            table.add(dict["MODE_STATIC_ELEVATOR_OFFSET"] as string, (config.mode1.static_elevator_offset/2).ToString(), (config.mode2.static_elevator_offset/2).ToString(), (config.mode3.static_elevator_offset/2).ToString(), (config.mode4.static_elevator_offset/2).ToString());

            printTable(table, gfx, 100, startField + 60);
        }

        /// <summary>
        /// Same layout as the aileron page, but for the rudder block, with no mixer or offset row
        /// at the end.
        /// </summary>
        private void printFlightmodeRudder(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);

            int startField = 100;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString((dict["PDF_MODESETUP"] as string) + " - " + dict["MODE_RUDDER"], modeHeaderFont, XBrushes.Black, new XRect(70, startField, 500, 30), XStringFormats.TopLeft);

            Table4 table = new Table4();
            table.add("", dict["PDF_PHASE1"] as string, dict["PDF_PHASE2"] as string, dict["PDF_PHASE3"] as string, dict["PDF_PHASE4"] as string);
            table.add();

            table.add(dict["MODE_GAIN"] as string, config.mode1.rudder.gain.ToString(), config.mode2.rudder.gain.ToString(), config.mode3.rudder.gain.ToString(), config.mode4.rudder.gain.ToString());
            table.add(dict["MODE_GAIN_CHANNEL"] as string, StringResource.getString("mode.gain_channel_" + config.mode1.rudder.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode2.rudder.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode3.rudder.gain_channel), StringResource.getString("mode.gain_channel_" + config.mode4.rudder.gain_channel));
            table.add(dict["MODE_DUALRATE"] as string, config.mode1.rudder.rc_dual_rate.ToString(), config.mode2.rudder.rc_dual_rate.ToString(), config.mode3.rudder.rc_dual_rate.ToString(), config.mode4.rudder.rc_dual_rate.ToString());
            table.add();

            table.add(dict["MODE_DIRECT"] as string, config.mode1.rudder.gain_direct.ToString(), config.mode2.rudder.gain_direct.ToString(), config.mode3.rudder.gain_direct.ToString(), config.mode4.rudder.gain_direct.ToString());
            table.add();

            table.add(dict["MODE_PROPORTIONAL"] as string, config.mode1.rudder.gain_p.ToString(), config.mode2.rudder.gain_p.ToString(), config.mode3.rudder.gain_p.ToString(), config.mode4.rudder.gain_p.ToString());
            table.add();
            table.add(dict["MODE_INTEGRAL"] as string, config.mode1.rudder.gain_i.ToString(), config.mode2.rudder.gain_i.ToString(), config.mode3.rudder.gain_i.ToString(), config.mode4.rudder.gain_i.ToString());
            table.add(dict["MODE_INTEGRATOR"] as string, config.mode1.rudder.max_i.ToString(), config.mode2.rudder.max_i.ToString(), config.mode3.rudder.max_i.ToString(), config.mode4.rudder.max_i.ToString());
            table.add(dict["MODE_DECAY"] as string, config.mode1.rudder.decay.ToString(), config.mode2.rudder.decay.ToString(), config.mode3.rudder.decay.ToString(), config.mode4.rudder.decay.ToString());
            table.add(dict["MODE_DECAY_INC"] as string, config.mode1.rudder.decay_increment.ToString(), config.mode2.rudder.decay_increment.ToString(), config.mode3.rudder.decay_increment.ToString(), config.mode4.rudder.decay_increment.ToString());
            table.add(dict["MODE_DECAY_DELAY"] as string, config.mode1.rudder.decay_increment_delay.ToString(), config.mode2.rudder.decay_increment_delay.ToString(), config.mode3.rudder.decay_increment_delay.ToString(), config.mode4.rudder.decay_increment_delay.ToString());
            table.add();
            table.add(dict["MODE_DERIVATIVE"] as string, config.mode1.rudder.gain_d.ToString(), config.mode2.rudder.gain_d.ToString(), config.mode3.rudder.gain_d.ToString(), config.mode4.rudder.gain_d.ToString());

            printTable(table, gfx, 100, startField + 60);
        }
        
        /// <summary>
        /// Sensor page: mounting orientation, the invert flags for each axis, the low-pass setting
        /// and the deadband, in one two-column table.
        /// </summary>
        private void printSensor(XGraphics gfx)
        {
            printHeader(gfx);
            printFooter(gfx);
            int startField = 100;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString(dict["SENSOR_LABEL"] as string, modeHeaderFont, XBrushes.Black, new XRect(90, startField, 500, 30), XStringFormats.TopLeft);

            XImage img = image("/res/menu_sensor.png");

            gfx.DrawImage(img, 70, startField - 1, img.PixelWidth / 2.5, img.PixelHeight / 2.5);
            
            Table table = new Table();
            table.add(dict["SENSOR_ORIENTATION"] as string, StringResource.getString("system.sensor_orientation_"+config.system.sensor_orientation));
            table.add();
                        table.add(dict["SENSOR_EFFECTIVE_DIRECTION"] as string, "");
            table.add();
                // Invert flags print X for 1 and O for any other value.
                table.add(dict["SENSOR_EFFECTIVE_DIRECTION_AILERON"] as string, (config.system.sensor_aileron_invert == 1 ? "X" : "O"));
                table.add(dict["SENSOR_EFFECTIVE_DIRECTION_ELEVATOR"] as string, (config.system.sensor_elevator_invert == 1 ? "X" : "O"));
                table.add(dict["SENSOR_EFFECTIVE_DIRECTION_RUDDER"] as string, (config.system.sensor_rudder_invert == 1 ? "X" : "O"));
            table.add();
            table.add();
                 // Low-pass is an enumerated setting, looked up as system.sensor_lowpass_ plus the
                 // raw number. The deadband is printed as its plain number.
                 table.add(dict["SENSOR_LOWPASS"] as string, StringResource.getString("system.sensor_lowpass_" + config.system.sensor_lowpass));
                 table.add(dict["SENSOR_DEADBAND"] as string, config.system.sensor_deadband.ToString());

            printTable(table, gfx, 100, startField + 50);
        }

        /// <summary>
        /// Lists up to eight servos for the given page in two columns. Even zero-based servo
        /// numbers go to the left table at x 100 and odd ones to the right table at x 340. Page 0
        /// starts at servo index 0 and page 1 at index 8.
        /// </summary>
        private void printServo(XGraphics gfx, int page)
        {
            printHeader(gfx);
            printFooter(gfx);
            // Starts at 90, 10 points higher than the other pages, because four servo blocks of 11
            // rows each stack in every column.
            int startField = 90;

            XFont modeHeaderFont = new XFont("Verdana", 13, XFontStyleEx.Bold);
            gfx.DrawString(dict["PDF_SERVO"] as string, modeHeaderFont, XBrushes.Black, new XRect(90, startField, 500, 30), XStringFormats.TopLeft);

            XImage img = image("/res/menu_servo.png");

            gfx.DrawImage(img, 70, startField-1, img.PixelWidth / 2.5, img.PixelHeight / 2.5);

            Table tableLeft = new Table();
            Table tableRight = new Table();

            // Servos left for this page. With 12 servos, page 0 gives 12 - 0 = 12, which is
            // clamped to 8, so servos 1 to 8 are listed. Page 1 gives 12 - 8 = 4, and 4 - 8 is not
            // above 8, so servos 9 to 12 follow. With 16 servos, page 1 gives 8.
            int servo = VersionHelper.getDeviceServoCount(info);
            int start = page * 8;
            servo -= start; //anzahl übriger servos

            if (servo - start > 8)
            {
                servo = 8;
            }

            for (int i = 0; i < servo; i++)
            {
                int servoNr = start + i; //effektive servonr

                // Choosing by parity fills the left and right columns in turn. For example, on
                // page 0 zero-based servos 0, 2, 4 and 6 (printed as 1, 3, 5, 7) go on the left.
                Table table = (servoNr % 2 == 1) ? tableRight : tableLeft;

                // Servo numbers are printed one-based.
                table.add(dict["PDF_SERVO_NR"] as string+" "+(servoNr+1), "");
                table.add(dict["SERVO_FUNCTION"] as string, StringResource.getString("system.rcout.function_" + config.system.rcout[servoNr].function));
                // Function 255 gets only its number row and its function row. The seven blank rows
                // in the else branch give it the same block height as a configured servo.
                if (config.system.rcout[servoNr].function != 255)
                {
                    table.add(dict["PDF_SERVO_FREQUENCY"] as string, StringResource.getString("system.rcout.frequency_" + config.system.rcout[servoNr].frequency));
                    // End positions, middle position and reverse are shown for functions above 100
                    // except 105. The positions are halved for display, so a stored 300 prints as
                    // 150.
                    if (config.system.rcout[servoNr].function > 100
                        && config.system.rcout[servoNr].function != 105)
                    {
                        table.add(dict["SERVO_ENDPOS_MAX"] as string, (config.system.rcout[servoNr].endpos_a / 2).ToString());
                        table.add(dict["SERVO_ENDPOS_MID"] as string, (config.system.rcout[servoNr].middlepos / 2).ToString());
                        table.add(dict["SERVO_ENDPOS_MIN"] as string, (config.system.rcout[servoNr].endpos_b / 2).ToString());
                        table.add(dict["SERVO_REVERSE"] as string, config.system.rcout[servoNr].reverse == 1 ? "X" : "O");
                    }
                    table.add(dict["SERVO_FAILSAFE_FUNCTION"] as string, StringResource.getString("system.rcout.failsafe_type_" + config.system.rcout[servoNr].failsafe_type));
                    // A failsafe position is listed only for failsafe_type 3. For any other type,
                    // a blank row keeps the block height the same.
                    if (config.system.rcout[servoNr].failsafe_type == 3)
                    {
                        table.add(dict["SERVO_FAILSAFE_POSITION"] as string, (config.system.rcout[servoNr].failsafe_position / 2).ToString());
                    }
                    else
                    {
                        table.add();
                    }
                    // Functions up to 100, and function 105, skipped the four end-position rows
                    // above, so four blank rows take their place here.
                    if (config.system.rcout[servoNr].function <= 100
                        || config.system.rcout[servoNr].function == 105)
                    {
                        table.add();
                        table.add();
                        table.add();
                        table.add();
                    }
                }
                else
                {
                    table.add();
                    table.add();
                    table.add();
                    table.add();
                    table.add();
                    table.add();
                    table.add();
                }

                // Every block ends with two blank rows. Each branch gives 11 rows per servo; for
                // function 255 that is number, function, seven blanks and two blanks. Blocks in
                // the left and right tables therefore line up row for row.
                table.add();
                table.add();
            }

            // Both tables start at y 120, below the page title and icon.
            printTable(tableLeft, gfx, 100, startField + 30);
            printTable(tableRight, gfx, 340, startField + 30);
        }
        
        /// <summary>
        /// PDFsharp reads images from streams: this one is the image's pack resource in this
        /// assembly, under the path ResourceManager.getBitmapResource takes.
        /// </summary>
        private static XImage image(string path)
        {
            System.Reflection.Assembly assembly = typeof(PDFWriter).Assembly;
            // WPF compiles resources into a resource set named after the assembly plus .g, keyed
            // by lowercase relative paths. The leading slash is therefore trimmed and the path
            // lowercased, so /res/menu_servo.png becomes res/menu_servo.png.
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(assembly.GetName().Name + ".g", assembly);
            return XImage.FromStream(resources.GetStream(path.TrimStart('/').ToLowerInvariant()));
        }

        /// <summary>
        /// Draws the running header over a rule at y 60 that runs from x 70 to 550: report title on
        /// the left, file name centered over the rule, and the date at x 505.
        /// </summary>
        private void printHeader(XGraphics gfx)
        {
            int startField = 60;
            XPen slate = new XPen(XColor.FromArgb(0, 0, 0));
            gfx.DrawLine(slate, 70, startField, 550, startField);

            XFont modeHeaderFont = new XFont("Verdana", 7, XFontStyleEx.Bold);
            gfx.DrawString(dict["PDF_HEADER"] as string, modeHeaderFont, XBrushes.Black, new XRect(70, startField - 10, 200, 30), XStringFormats.TopLeft);

            string filenameonly = Path.GetFileName(filename);
            // Drops the last four characters, which assumes a four-character extension such as
            // .pdf. For example, report.pdf prints as report.
            filenameonly = filenameonly.Substring(0, filenameonly.Length - 4);
            gfx.DrawString(filenameonly, modeHeaderFont, XBrushes.Black, new XRect(70, startField - 10, 480, 30), XStringFormats.TopCenter);

            // Date in day.month.year order, read from the clock each time a page is drawn.
            gfx.DrawString(DateTime.Now.ToString("dd.MM.yyyy"), modeHeaderFont, XBrushes.Black, new XRect(505, startField - 10, 200, 30), XStringFormats.TopLeft);
        }

        /// <summary>
        /// Draws the rule at y 780 and the page text at x 510. It also raises pageCount, so it must
        /// run exactly once per page and in page order, or the numbers shift.
        /// </summary>
        private void printFooter(XGraphics gfx)
        {
            int startField = 780;
            pageCount++;

            XPen slate = new XPen(XColor.FromArgb(0, 0, 0));
            gfx.DrawLine(slate, 70, startField, 550, startField);

            XFont modeHeaderFont = new XFont("Verdana", 7, XFontStyleEx.Bold);
            // For example, on the third page of an 11-page report this shows the PDF_PAGE text
            // followed by 3/11.
            string text = dict["PDF_PAGE"] as string + " " + pageCount + "/" + pageCountAll;
            gfx.DrawString(text, modeHeaderFont, XBrushes.Black, new XRect(510, startField+3, 200, 30), XStringFormats.TopLeft);
        }

        /// <summary>
        /// Draws label/value rows downward from (posx, posy), with labels in the bold font and
        /// values in the regular font in a second column.
        /// </summary>
        private XPoint printTable(Table tbl, XGraphics gfx, int posx, int posy)
        {
            int distance = 20;
            int yreserve = 5;

            XFont tablenames = new XFont("Verdana", 9, XFontStyleEx.Bold);
            XFont rows = new XFont("Verdana", 9, XFontStyleEx.Regular);

            // The value column starts after the widest label plus 20 points. For example, label
            // widths of 80 and 120 put every value at posx + 140.
            int leftwith = 0;
            // Row height is the bold font height measured on a sample with capitals and
            // descenders, plus 5 points, so all rows are equally tall.
            int singleheight = (int)gfx.MeasureString("AJYy", tablenames).Height + yreserve;

            //calculate with of left row (all left cells have the same width)
            foreach (string name in tbl.names)
            {
                int xtemp = (int)gfx.MeasureString(name, tablenames).Width;
                if (xtemp > leftwith)
                {
                    leftwith = xtemp;
                }
            }

            // names and values are read at the same index. Table.add keeps both lists the same
            // length.
            for (int i = 0; i < tbl.names.Count; i++)
            {
                gfx.DrawString(tbl.names[i], tablenames, XBrushes.Black, new XRect(posx, posy, 500, singleheight), XStringFormats.TopLeft);
                gfx.DrawString(tbl.values[i], rows, XBrushes.Black, new XRect(posx + leftwith + distance, posy, 500, singleheight), XStringFormats.TopLeft);
                posy += singleheight;
            }
            return new XPoint(10, 10);
        }

        /// <summary>
        /// Like the two-column printTable, but with four value columns. Each column is placed after
        /// the widest entry of every column before it, plus 20 points per gap.
        /// </summary>
        private XPoint printTable(Table4 tbl, XGraphics gfx, int posx, int posy)
        {
            int distance = 20;
            int yreserve = 5;

            XFont tablenames = new XFont("Verdana", 9, XFontStyleEx.Bold);
            XFont rows = new XFont("Verdana", 9, XFontStyleEx.Regular);

            int leftwith = 0;
            XSize test = gfx.MeasureString("AJYy", tablenames);
            int singleheight = (int)test.Height + yreserve;

            //calculate with of left row (all left cells have the same width)
            foreach (string name in tbl.names)
            {
                test = gfx.MeasureString(name, tablenames);
                int xtemp = (int)test.Width;
                if (xtemp > leftwith)
                {
                    leftwith = xtemp;
                }
            }

            int column1with = 0;
            foreach (string name in tbl.values1)
            {
                test = gfx.MeasureString(name, tablenames);
                int xtemp = (int)test.Width;
                if (xtemp > column1with)
                {
                    column1with = xtemp;
                }
            }

            int column2with = 0;
            foreach (string name in tbl.values2)
            {
                test = gfx.MeasureString(name, tablenames);
                int xtemp = (int)test.Width;
                if (xtemp > column2with)
                {
                    column2with = xtemp;
                }
            }

            int column3with = 0;
            foreach (string name in tbl.values3)
            {
                test = gfx.MeasureString(name, tablenames);
                int xtemp = (int)test.Width;
                if (xtemp > column3with)
                {
                    column3with = xtemp;
                }
            }

            int column4with = 0;
            foreach (string name in tbl.values4)
            {
                test = gfx.MeasureString(name, tablenames);
                int xtemp = (int)test.Width;
                if (xtemp > column4with)
                {
                    column4with = xtemp;
                }
            }

            // Example: a label width of 100 and column widths of 40, 45 and 50 put the four value
            // columns at posx + 120, posx + 180, posx + 245 and posx + 315.
            for (int i = 0; i < tbl.names.Count; i++)
            {
                gfx.DrawString(tbl.names[i], tablenames, XBrushes.Black, new XRect(posx, posy, 500, singleheight), XStringFormats.TopLeft);
                gfx.DrawString(tbl.values1[i], rows, XBrushes.Black, new XRect(posx + leftwith + distance, posy, 500, singleheight), XStringFormats.TopLeft);
                gfx.DrawString(tbl.values2[i], rows, XBrushes.Black, new XRect(posx + leftwith + column1with + 2*distance, posy, 500, singleheight), XStringFormats.TopLeft);
                gfx.DrawString(tbl.values3[i], rows, XBrushes.Black, new XRect(posx + leftwith + column1with + column2with + 3*distance, posy, 500, singleheight), XStringFormats.TopLeft);
                gfx.DrawString(tbl.values4[i], rows, XBrushes.Black, new XRect(posx + leftwith + column1with + column2with + column3with + 4*distance, posy, 500, singleheight), XStringFormats.TopLeft);
                posy += singleheight;
            }
            return new XPoint(10, 10);
        }

        /// <summary>
        /// Two parallel lists, one of labels and one of values. add appends to both at once so that
        /// printTable can read them by the same index.
        /// </summary>
        public class Table
        {
            public List<String> names = new List<string>();
            public List<String> values = new List<string>();

            public void add(string name, string value)
            {
                names.Add(name);
                values.Add(value);
            }

            /// <summary>
            /// Blank spacer row used to separate sections.
            /// </summary>
            public void add()
            {
                add("", "");
            }
        }

        /// <summary>
        /// A label list and four value lists kept in parallel. Every add overload appends to all
        /// five, so each row index exists in every column.
        /// </summary>
        public class Table4
        {
            public List<String> names = new List<string>();
            public List<String> values1 = new List<string>();
            public List<String> values2 = new List<string>();
            public List<String> values3 = new List<string>();
            public List<String> values4 = new List<string>();

            public void add(string name, string value1, string value2, string value3, string value4)
            {
                names.Add(name);
                values1.Add(value1);
                values2.Add(value2);
                values3.Add(value3);
                values4.Add(value4);
            }

            /// <summary>
            /// Copies the single value into all four columns. This way a section label row or a
            /// blank row fills every column with the same text.
            /// </summary>
            public void add(string name, string value1)
            {
                names.Add(name);
                values1.Add(value1);
                values2.Add(value1);
                values3.Add(value1);
                values4.Add(value1);
            }

            public void add()
            {
                add("", "", "", "", "");
            }
        }
    }
}
