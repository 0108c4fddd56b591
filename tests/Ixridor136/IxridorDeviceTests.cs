/*
 * Runs the shared IxridorDevice against a unit started by StandIn with firmware 1.3.6. The
 * constructor takes the process-wide instance, opens it on the StandIn's port, then reads version
 * and configuration in that order. Dispose drops the instance before stopping the StandIn, so the
 * next test gets a new device. The tests change values through setConfigValue and servoNames,
 * write them with sendConfiguration or saveSystemConfigToFile, and read them back through
 * readConfiguration or ConfigHelper.
 */
using System;
using System.IO;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;
using Tests.Common;
using Xunit;

namespace Tests.Ixridor136
{
    /// <summary>IxridorDevice and ConfigHelper against the Ixridor stand-in running firmware 1.3.6.</summary>
    [Collection("Ixridor136")]
    public sealed class IxridorDeviceTests : IDisposable
    {
        private readonly StandIn standIn = new StandIn("ixridor.py", "1.3.6", "WS_12");
        private readonly IxridorDevice device;

        public IxridorDeviceTests()
        {
            device = IxridorDevice.getInstance();
            Assert.True(device.open(standIn.PortName));
            device.readVersion();
            device.readConfiguration();
        }

        public void Dispose()
        {
            // Disposing the shared instance here lets the next test's getInstance start from a new
            // device.
            IxridorDevice.dispose();
            standIn.Dispose();
        }

        [Fact]
        public void SavedValuesAreReadBack()
        {
            Assert.Equal(SystemConfiguration.VERSION, device.systemConfig.system.version);
            // Kept so the test can show that writing the mode3 key leaves the same key of mode2
            // unchanged after the round trip.
            long? mode2GainP = device.getConfigValue("mode2.aileron.gain_p");
            device.setConfigValue("system.wingtype", 4);
            device.setConfigValue("mode3.aileron.gain_p", 42);
            device.setConfigValue("system.rcout.11.middlepos", 3100);
            // Servo names are set on servoNames directly rather than through setConfigValue, and
            // are checked after the read like the other values.
            device.servoNames.servoname2 = "Quer links";
            Assert.True(device.isSystemConfigChanged());

            // The test expects the send to clear the changed flag. The read after it makes the
            // asserts below check what came back from the unit, not the values still held locally.
            device.sendConfiguration();
            Assert.False(device.isSystemConfigChanged());
            device.readConfiguration();

            Assert.Equal(4, device.getConfigValue("system.wingtype"));
            Assert.Equal(42, device.getConfigValue("mode3.aileron.gain_p"));
            Assert.Equal(mode2GainP, device.getConfigValue("mode2.aileron.gain_p"));
            Assert.Equal(3100, device.getConfigValue("system.rcout.11.middlepos"));
            Assert.Equal("Quer links", device.servoNames.servoname2);
        }

        [Fact]
        public void ConfigurationOfAnotherLayoutVersionIsRefused()
        {
            // The unit now holds its configuration in layout 18, which this plug-in does not read.
            var single = new SingleConfigValueMessage();
            // Writes 18 into the first two bytes of config part 0 with a single-value message, so
            // the next full read finds a layout version this code refuses.
            single.configpart = 0;
            single.datasize = 2;
            single.dataoffset = 0;
            single.data[0] = 18;
            device.sendMessageAndReceive(SingleConfigValueMessage.SETSINGLE_CONFIGVALUE, single.getBuffer());
            // Kept to show that the refused read leaves the earlier systemConfig object in place.
            Configuration before = device.systemConfig;

            var e = Assert.Throws<Exception>(() => device.readConfiguration());
            Assert.Equal("Ixridor communication version mismatch", e.Message);
            Assert.Same(before, device.systemConfig);
        }

        [Fact]
        public void ExportedWcfImportsWithServoNames()
        {
            device.setConfigValue("system.flaps_speed", 33);
            device.servoNames.servoname1 = "Höhe rechts";
            device.servoNames.servoname16 = "Klappe ß€";
            // The GUID gives each run its own file, and the finally block deletes it whatever the
            // asserts do.
            string file = Path.Combine(Path.GetTempPath(), "ixridor136-" + Guid.NewGuid() + ".wcf");
            try
            {
                device.saveSystemConfigToFile(file);

                var helper = new ConfigHelper();
                Configuration loaded = helper.loadFromFile(file);

                Assert.Equal(33, loaded.system.flaps_speed);
                // Comparing the raw buffers checks every system field at once, not only
                // flaps_speed.
                Assert.Equal(device.systemConfig.system.getBuffer(), loaded.system.getBuffer());
                Assert.Empty(helper.missingKeys);
                Assert.Equal("Höhe rechts", helper.servoNames.servoname1);
                // The test expects a name that was not set here to come back as an empty string
                // rather than null.
                Assert.Equal("", helper.servoNames.servoname2);
                Assert.Equal("Klappe ß€", helper.servoNames.servoname16);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
