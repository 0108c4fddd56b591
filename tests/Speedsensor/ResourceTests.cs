/*
 * Checks that every component the easy setup view binds to a setting has a default and non-empty
 * texts in the German, English and French tables. Every component other than a selector must also
 * have a range in the message layout that holds its default. The view, the layout and the language
 * files are read straight from the 009_Speedsensor source folder.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Speedsensor.communication;
using Tests.Common;
using Xunit;

namespace Tests.Speedsensor
{
    /// <summary>The setup view's bindings against the shipped message layout, defaults and string tables.</summary>
    public class ResourceTests
    {
        private static readonly string Folder = Path.Combine(StandIn.RepoRoot, "009_Speedsensor");

        [Fact]
        public void EveryBoundSetupFieldHasRangeDefaultAndTexts()
        {
            XNamespace ns = "clr-namespace:Speedsensor.component";
            var view = XDocument.Load(Path.Combine(Folder, "src", "pages", "setup", "setupeasy.xaml"));
            var bound = view.Descendants().Where(e => e.Name.Namespace == ns)
                .Select(e => (kind: e.Name.LocalName, name: (string)e.Attribute("CommunicationName"))).ToList();
            Assert.Equal(13, bound.Count);

            // MessageFactory is a shared instance, so it is disposed before the shipped layout is
            // loaded into it.
            MessageFactory.dispose();
            MessageFactory.getInstance().load(File.ReadAllText(Path.Combine(Folder, "res", "messages.xml")));
            MessageFactory.Message setup = MessageFactory.getInstance().getMessage("SetupMessage");
            // The field sizes of the layout must add up to the size SetupMessage reports.
            Assert.Equal(SetupMessage.getSize(), setup.fields.Sum(f => f.getSize()));

            // ToDictionary throws on a repeated name, and a missing name below throws
            // KeyNotFoundException, so either one fails the test.
            var tables = new[] { "deutsch", "english", "french" }.Select(locale => XDocument
                .Load(Path.Combine(Folder, "res", "lang", locale + ".xml")).Descendants("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value)).ToList();

            foreach (var (kind, name) in bound)
            {
                // Selectors and alarm switches fall back to the defaults table; number boxes take their range from the layout.
                long dv = ConfigurationDefaultValues.getDefaults()[name];
                if (kind != "InputSelectionComponent")
                {
                    MessageFactory.Field field = setup.getField(name);
                    Assert.InRange(dv, field.getMinValue(), field.getMaxValue());
                }
                foreach (var table in tables)
                {
                    Assert.NotEqual("", table[name]);
                    Assert.NotEqual("", table[name + ".info"]);
                }
            }
        }
    }
}
