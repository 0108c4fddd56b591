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
            MessageFactory.dispose();
            MessageFactory.getInstance().load(PackResource.Text("res/ixridormessages.xml"));
            return MessageFactory.getInstance();
        }

        [Fact]
        public void ConfigurationLimitsCoverEveryKey()
        {
            MessageFactory.Message config = LoadMessages().getMessage("Configuration");

            foreach (string key in ConfigurationDefaultValues.getDefaults().Keys)
                Assert.NotNull(config.getField(key));
            MessageFactory.Field middle = config.getField("system.rcout.3.middlepos");
            Assert.Equal(1600, middle.getMinValue());
            Assert.Equal(4400, middle.getMaxValue());
            Assert.Equal(-100, config.getField("mode2.aileron_to_rudder_mix").getMinValue());
        }

        [Fact]
        public void SpoilerCheckOffsetWritesFlapsOffsetInner()
        {
            // SpoilerCheck writes flaps_offset_inner live at the offset the layout gives.
            int offset = LoadMessages().getMessage("SystemConfiguration").getFieldOffset("flaps_offset_inner");
            using var standIn = new StandIn("ixridor.py", "1.3.6", "WS_16");
            IxridorDevice device = IxridorDevice.getInstance();
            try
            {
                Assert.True(device.open(standIn.PortName));
                device.readConfiguration();
                int mix = device.systemConfig.system.flaps_aileronmix_inner;
                int differentiation = device.systemConfig.system.flaps_differentiation_inner;
                var single = new SingleConfigValueMessage();
                single.configpart = 0;
                single.datasize = 2;
                single.dataoffset = offset;
                single.data[0] = NumberConvert.toBufferInt16(-321)[0];
                single.data[1] = NumberConvert.toBufferInt16(-321)[1];
                device.sendMessageAndReceive(SingleConfigValueMessage.SETSINGLE_CONFIGVALUE, single.getBuffer());
                device.readConfiguration();

                Assert.Equal(-321, device.systemConfig.system.flaps_offset_inner);
                Assert.Equal(mix, device.systemConfig.system.flaps_aileronmix_inner);
                Assert.Equal(differentiation, device.systemConfig.system.flaps_differentiation_inner);
            }
            finally
            {
                IxridorDevice.dispose();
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

            Assert.Equal(wingtype, StringResource.getString("system.wingtype"));
            Assert.NotEqual("", StringResource.getString("system.rcout.11.middlepos"));
            Assert.NotEqual("", StringResource.getString("mode3.rudder.gain_p.info"));
            Assert.NotEqual("", StringResource.getString("system.rcout.function_112"));
        }
    }
}
