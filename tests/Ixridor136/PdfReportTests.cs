using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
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
        /// <summary>The text of all content streams of a PDF, inflated where compressed.</summary>
        private static string ContentText(byte[] pdf)
        {
            string raw = Encoding.Latin1.GetString(pdf);
            var text = new StringBuilder();
            foreach (Match m in Regex.Matches(raw, @"stream\r?\n(.*?)endstream", RegexOptions.Singleline))
            {
                byte[] data = Encoding.Latin1.GetBytes(m.Groups[1].Value);
                try
                {
                    using var inflate = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress);
                    using var output = new MemoryStream();
                    inflate.CopyTo(output);
                    text.Append(Encoding.Latin1.GetString(output.ToArray()));
                }
                catch (InvalidDataException)
                {
                    text.Append(m.Groups[1].Value);
                }
            }
            return text.ToString();
        }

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
                device.setConfigValue("system.throttle_elevatormix", -37);
                device.sendConfiguration();
                device.readConfiguration();
                StringResource.clear();
                StringResource.loadFromString(PackResource.Text("res/lang/english.xml"));

                new PDFWriter().write(file, PackResource.Dictionary("english"));

                string text = ContentText(File.ReadAllBytes(file));
                Assert.Contains("(-37)", text);
                Assert.Contains("(Elevator compensation)", text);
                Assert.Contains("(" + VersionHelper.getDeviceSerialString(device.versionInfo) + ")", text);
            }
            finally
            {
                IxridorDevice.dispose();
                File.Delete(file);
            }
        }
    }
}
