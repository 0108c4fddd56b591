/*
 * Checks the 1.1.1 plug-in's resources. A PDF report written from a configuration read over the
 * device must draw a changed value, and the configuration field table must have an entry for each
 * configuration member. Each locale's string table must load and resolve sample keys. Paths start
 * from the checkout root, and the MessageFactory and StringResource singletons are cleared around
 * their use so later tests see no leftover state.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.util;
using Tests.Common;
using Xunit;

namespace Tests.Ixridor111
{
    /// <summary>005's PDF report and string tables, with the resources its folder ships.</summary>
    [Collection("Ixridor111")]
    public class PdfAndStringTests
    {
        private static string Res(string path) => Path.Combine(StandIn.RepoRoot, "005_Ixridor111", "src", "res", path);

        /// <summary>The dictionary of a locale, as the plug-in loads it from res/lang/&lt;locale&gt;.xaml.</summary>
        private static IDictionary Dictionary(string locale)
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Each child of the root becomes an entry keyed by its x:Key attribute with its text
            // as the value; a duplicate key would make ToDictionary throw.
            return XDocument.Load(Res("lang/" + locale + ".xaml")).Root.Elements()
                .ToDictionary(e => (string)e.Attribute(x + "Key"), e => e.Value);
        }

        [Fact]
        public void TheReportShowsAValueReadFromTheDevice()
        {
            using var standIn = new StandIn("ixridor.py", "1.1.1");
            IxridorDevice.dispose();
            IxridorDevice device = IxridorDevice.getInstance();
            device.open(standIn.PortName);
            device.readVersion();
            device.readConfiguration();
            device.setConfigValue("mode2.elevator.gain", 77);
            // The device is disposed before writing; the report uses the systemConfig and
            // versionInfo objects the test still holds.
            IxridorDevice.dispose();

            string file = Path.Combine(Path.GetTempPath(), "ixridor111-" + System.Guid.NewGuid() + ".pdf");
            try
            {
                new PDFWriter().write(file, device.systemConfig, device.versionInfo, Dictionary("english"));
                string text = PdfText.Read(file);
                // Tj is the PDF show-text operator, so these strings show that the report runs to
                // seven pages and that the gain set to 77 is drawn.
                Assert.Contains("(Page 7/7) Tj", text);
                Assert.Contains("(77) Tj", text);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheFieldTableGivesARangeForEveryConfigurationValue()
        {
            MessageFactory.dispose();
            MessageFactory.getInstance().load(File.ReadAllText(Res("ixridormessages.xml")));
            MessageFactory.Message message = MessageFactory.getInstance().getMessage("Configuration");
            // Every key analyse finds on a new Configuration, apart from version, must name a
            // field in the table.
            foreach (string key in ReflectionHelper.analyse("", new Ixridor_1_1_1.communication.messages.Configuration()).Keys.Where(k => k != "version"))
            {
                // The key is passed as the failure message, so a failing run names the missing
                // field.
                Assert.True(message.getField(key) != null, key);
            }
            Assert.Equal(50000, message.getField("mode3.rudder.max_i").getMaxValue());
            MessageFactory.dispose();
        }

        [Theory]
        [InlineData("english")]
        [InlineData("deutsch")]
        [InlineData("french")]
        public void TheStringTableOfEachLocaleLoads(string locale)
        {
            // Clearing before the load keeps entries of a previously loaded locale from answering
            // for this one.
            StringResource.clear();
            StringResource.loadFromString(File.ReadAllText(Res("lang/" + locale + ".xml")));
            Assert.NotEqual("", StringResource.getString("system.rcout.function_255"));
            Assert.NotEqual("", StringResource.getString("system.rcin_channelmapping_18"));
            Assert.NotEqual("", StringResource.getString("mode.gain_channel_10"));
            // getString returns an empty string for function 254 instead of throwing, while 255,
            // 18 and 10 must have texts.
            Assert.Equal("", StringResource.getString("system.rcout.function_254"));
            StringResource.clear();
        }
    }
}
