/*
 * Checks the message layouts and string tables packed into the plug-in. LoadMessages replaces the
 * process-wide MessageFactory with one built from res/ixridormessages.xml. The test that loads its
 * own XML reloads the shipped layout in finally, so later tests see it again. String tables are
 * cleared before each load for the same reason.
 */
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;
using Tests.Common;
using Xunit;

namespace Tests.Ixridor136
{
    /// <summary>The shipped message layouts and string tables, as the plug-in loads them.</summary>
    [Collection("Ixridor136")]
    public class ResourceTests
    {
        private static MessageFactory LoadMessages()
        {
            // Disposing first makes getInstance return a new factory for this load.
            MessageFactory.dispose();
            MessageFactory.getInstance().load(PackResource.Text("res/ixridormessages.xml"));
            return MessageFactory.getInstance();
        }

        [Fact]
        public void ConfigurationLimitsCoverEveryKey()
        {
            MessageFactory.Message config = LoadMessages().getMessage("Configuration");

            // A default value that has no field in the layout fails here.
            foreach (string key in ConfigurationDefaultValues.getDefaults().Keys)
                Assert.NotNull(config.getField(key));
            MessageFactory.Field middle = config.getField("system.rcout.3.middlepos");
            Assert.Equal(1600, middle.getMinValue());
            Assert.Equal(4400, middle.getMaxValue());
            Assert.Equal(-100, config.getField("mode2.aileron_to_rudder_mix").getMinValue());
        }

        [Fact]
        public void SelfClosingMessageAndUInt32LimitLoad()
        {
            try
            {
                MessageFactory.dispose();
                // A self-closing message must load with no fields. A uint32 max of 4294967295 is
                // above int.MaxValue, which is why the expected value below is the long
                // 4294967295L.
                MessageFactory.getInstance().load("<messages><message name=\"Ping\"/><message name=\"Big\"><variable name=\"v\" type=\"uint32\" min=\"0\" max=\"4294967295\"/></message></messages>");
                Assert.Empty(MessageFactory.getInstance().getMessage("Ping").fields);
                Assert.Equal(4294967295L, MessageFactory.getInstance().getMessage("Big").getField("v").getMaxValue());
            }
            finally
            {
                // Restores the shipped layout so tests that run later do not see the two-message
                // layout loaded above.
                LoadMessages();
            }
        }

        [Theory]
        [InlineData("deutsch", "Modelltyp")]
        [InlineData("english", "Model type")]
        [InlineData("french", "Type de modèle")]
        public void StringTableOfEachLocaleLoads(string locale, string wingtype)
        {
            StringResource.clear();
            StringResource.loadFromString(PackResource.Text("res/lang/" + locale + ".xml"));

            // Only wingtype is checked by its text. The other keys only have to resolve to
            // something non-empty in each locale.
            Assert.Equal(wingtype, StringResource.getString("system.wingtype"));
            Assert.NotEqual("", StringResource.getString("system.rcout.11.middlepos"));
            Assert.NotEqual("", StringResource.getString("mode3.rudder.gain_p.info"));
            Assert.NotEqual("", StringResource.getString("system.rcout.function_112"));
        }
    }
}
