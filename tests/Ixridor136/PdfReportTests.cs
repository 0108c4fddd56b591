/*
 * Reads a configuration from the unit behind StandIn, changes one value, sends it and reads it
 * back. It then renders the PDF report with the English strings and looks in the PDF's text for
 * the value, its label and the device serial.
 */
using System;
using System.IO;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;
using Tests.Common;
using Xunit;

namespace Tests.Ixridor136
{
    /// <summary>The PDF export of a configuration read from the stand-in.</summary>
    [Collection("Ixridor136")]
    public class PdfReportTests
    {
        [Fact]
        public void ReportShowsTheDevicesValues()
        {
            using var standIn = new StandIn("ixridor.py", "1.3.6", "WS_9");
            IxridorDevice device = IxridorDevice.getInstance();
            string file = Path.Combine(Path.GetTempPath(), "ixridor136-" + Guid.NewGuid() + ".pdf");
            try
            {
                Assert.True(device.open(standIn.PortName));
                device.readVersion();
                device.readConfiguration();
                // A negative value makes the report show a sign. The second read makes the report
                // draw on what the unit returned.
                device.setConfigValue("system.throttle_elevatormix", -37);
                device.sendConfiguration();
                device.readConfiguration();
                // The string table is cleared before loading so strings another test loaded for
                // another locale do not end up in the report.
                StringResource.clear();
                StringResource.loadFromString(PackResource.Text("res/lang/english.xml"));

                new PDFWriter().write(file, PackResource.Dictionary("english"));

                string text = PdfText.Read(file);
                // Text in a PDF content stream is written as literal strings in parentheses, so
                // each expected text is wrapped in them.
                Assert.Contains("(-37)", text);
                Assert.Contains("(Elevator compensation)", text);
                Assert.Contains("(" + VersionHelper.getDeviceSerialString(device.versionInfo) + ")", text);
            }
            finally
            {
                // Disposing in finally keeps a failed assert from leaving the shared device open
                // for the next test of the collection.
                IxridorDevice.dispose();
                File.Delete(file);
            }
        }
    }
}
