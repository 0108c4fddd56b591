/*
 * Checks the setup page's bindings against the shipped resources. It gathers the components in the
 * setup XAML that carry a CommunicationName and loads the message layout into the MessageFactory
 * singleton. It then loads the three locale string tables and requires, for each bound name, a
 * factory default inside the field's range and non-empty texts in all three tables.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CurrentSensor.communication;
using Tests.Common;
using Xunit;

namespace Tests.CurrentSensor
{
    /// <summary>The setup view's bindings against the shipped message layout, defaults and string tables.</summary>
    [Collection("CurrentSensor")]
    public class ResourceTests
    {
        private static readonly string Folder = Path.Combine(StandIn.RepoRoot, "003_CurrentSensor");

        [Fact]
        public void EveryBoundSetupFieldHasRangeDefaultAndTexts()
        {
            XNamespace component = "clr-namespace:CurrentSensor.component";
            var bound = XDocument.Load(Path.Combine(Folder, "src", "pages", "setup", "SetupMSBEasy.xaml"))
                .Descendants().Where(e => e.Name.Namespace == component && e.Attribute("CommunicationName") != null)
                .Select(e => (kind: e.Name.LocalName, name: (string)e.Attribute("CommunicationName"))).ToList();
            // Pins the count, so a field added to or dropped from the page fails here instead of
            // silently going unchecked.
            Assert.Equal(12, bound.Count);

            MessageFactory.dispose();
            MessageFactory.getInstance().load(File.ReadAllText(Path.Combine(Folder, "res", "messages.xml")));
            MessageFactory.Message setup = MessageFactory.getInstance().getMessage("SetupMessage");
            // The layout's field sizes must add up to SetupMessage's fixed size, so the XML layout
            // and the class agree on the message length.
            Assert.Equal(SetupMessage.getSize(), setup.fields.Sum(f => f.getSize()));

            var tables = new[] { "deutsch", "english", "french" }.Select(locale => XDocument
                .Load(Path.Combine(Folder, "res", "lang", locale + ".xml")).Descendants("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value)).ToList();

            // ID_StromExtern is checked although the page does not bind it; as a selection it
            // needs texts but no range.
            foreach (var (kind, name) in bound.Append(("InputSelectionComponent", "ID_StromExtern")))
            {
                // Number boxes take their range from the layout, and the factory setting lies in it.
                if (kind != "InputSelectionComponent")
                {
                    MessageFactory.Field field = setup.getField(name);
                    Assert.InRange(ConfigurationDefaultValues.getDefaults()[name], field.getMinValue(), field.getMaxValue());
                }
                foreach (var table in tables)
                {
                    // The dictionary indexer throws for a key a locale lacks, so a missing entry
                    // fails as well as an empty one.
                    Assert.NotEqual("", table[name]);
                    Assert.NotEqual("", table[name + ".info"]);
                }
            }
        }
    }
}
