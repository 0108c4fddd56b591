/*
 * Drives the MSBExpert Device singleton against a controller started by StandIn with type 60 and
 * version 2.1A. The constructor disposes any earlier instance, opens an 8N1 port at 115200 and
 * passes it to a new instance. Dispose closes the device, the instance, the port and the StandIn,
 * in that order. The tests read, change and send the settings record, reset it to defaults, export
 * and import .ecf files through ConfigHelper, compare the messages.xml layout with SetupMessage,
 * and check that a silent port closes the connection.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Text;
using MSBExpert.communication;
using MSBExpert.util;
using Tests.Common;
using Xunit;

namespace Tests.MSBExpert
{
    /// <summary>012's Device against the MSB expert stand-in (stubs/devices/msbexpert.py).</summary>
    public sealed class DeviceTests : IDisposable
    {
        private readonly StandIn standIn = new StandIn("msbexpert.py", "60", "2.1A");
        private readonly SerialPort port;

        public DeviceTests()
        {
            // An instance left by another test class is dropped first, so getInstance below builds
            // a new one.
            Device.dispose();
            port = new SerialPort(standIn.PortName, 115200, Parity.None, 8, StopBits.One);
            port.Open();
            Device.getInstance().open(port);
        }

        public void Dispose()
        {
            Device.getInstance().close();
            Device.dispose();
            port.Close();
            standIn.Dispose();
        }

        [Fact]
        public void ReadsChangesSavesAndReadsBack()
        {
            Device device = Device.getInstance();
            // readVersion(true) fills type and version, which must match the arguments given to
            // StandIn.
            device.readVersion(true);
            Assert.Equal("60", device.type);
            Assert.Equal("2.1A", device.version);

            device.readConfiguration();
            Assert.Equal(255, device.getConfigValue("addressVoltage"));
            device.setConfigValue("timing", 15);
            device.setConfigValue("gearRatio", 430);
            Assert.True(device.isSystemConfigChanged());

            Assert.True(device.sendConfiguration());
            Assert.False(device.isSystemConfigChanged());

            // A fresh instance knows only what the controller sends.
            Device.dispose();
            // Only the port is kept across the dispose. The new instance gets its values from this
            // readConfiguration, so a match shows the controller itself stored timing and
            // gearRatio.
            device = Device.getInstance();
            device.open(port);
            device.readConfiguration();
            Assert.True(device.connected());
            Assert.Equal(15, device.getConfigValue("timing"));
            Assert.Equal(430, device.getConfigValue("gearRatio"));
        }

        [Fact]
        public void SaveWithoutConfigurationReportsFailure()
        {
            // Nothing was read in this test, and the test expects the send to report false and the
            // device to report not connected.
            Assert.False(Device.getInstance().sendConfiguration());
            Assert.False(Device.getInstance().connected());
        }

        [Fact]
        public void ResetSendsTheDefaults()
        {
            Device device = Device.getInstance();
            device.readConfiguration();
            device.setConfigValue("addressRPM", 3);
            device.sendConfiguration();

            // The reset is followed by an explicit send and a new read, so the comparison checks
            // what the controller holds, with addressRPM back from 3 to 255.
            device.resetConfiguration(true);
            Assert.True(device.sendConfiguration());
            device.readConfiguration();

            Assert.True(device.systemConfig.Equals(ConfigHelper.getDefaultConfig()));
            Assert.Equal(255, device.getConfigValue("addressRPM"));
        }

        [Fact]
        public void ExportThenImportRestoresTheValues()
        {
            Device device = Device.getInstance();
            device.readConfiguration();
            device.setConfigValue("batteryCapacity", 5000);
            device.setConfigValue("addressCharge", 7);
            string file = Path.Combine(Path.GetTempPath(), "msbexpert-" + Guid.NewGuid() + ".ecf");
            try
            {
                device.saveSystemConfigToFile(file);
                var helper = new ConfigHelper();
                SetupMessage imported = helper.loadFromFile(file);

                // Equals compares the whole record, so every exported value has to survive the
                // round trip, not only the two changed here.
                Assert.True(imported.Equals(device.systemConfig));
                Assert.Empty(helper.missingKeys);
                Assert.Equal(0, helper.errorcount);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ImportFillsMissingKeysFromTheDefaults()
        {
            string file = Path.Combine(Path.GetTempPath(), "msbexpert-" + Guid.NewGuid() + ".ecf");
            try
            {
                // Builds an .ecf by hand: a zip whose Configuration.txt holds only timing and
                // version as key=value lines separated by CRLF.
                using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
                using (var text = zip.CreateEntry("Configuration.txt").Open())
                {
                    byte[] data = Encoding.ASCII.GetBytes("timing=20\r\nversion=3\r\n");
                    text.Write(data, 0, data.Length);
                }
                var helper = new ConfigHelper();
                SetupMessage imported = helper.loadFromFile(file);

                Assert.Equal(20, imported.timing);
                // The test expects the 33 keys absent from the file to be filled from their
                // defaults, without any of them being listed in errorKeysSetMissingDefault.
                Assert.Equal(33, helper.missingKeys.Count);
                Assert.Empty(helper.errorKeysSetMissingDefault);
                // With timing set back to 0 the record must equal the defaults. This holds only if
                // the default timing is 0 and every other value came from the defaults.
                imported.timing = 0;
                Assert.True(imported.Equals(ConfigHelper.getDefaultConfig()));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MessageLayoutMatchesTheSettingsRecord()
        {
            // The inputs take their ranges from res/messages.xml by field name.
            MessageFactory.getInstance().load(File.ReadAllText(Path.Combine(StandIn.RepoRoot, "012_MSBExpert", "res", "messages.xml")));
            MessageFactory.Message message = MessageFactory.getInstance().getMessage("SetupMessage");
            // The factory is disposed right after fetching the message, so this layout does not
            // stay loaded for other tests.
            MessageFactory.dispose();

            // The test takes getFieldOffset(null) as the end of the layout, which must equal
            // SetupMessage's byte size.
            Assert.Equal(SetupMessage.getSize(), message.getFieldOffset(null));
            var defaults = ConfigurationDefaultValues.getDefaults();
            Assert.Equal(defaults.Count, message.fields.Count);
            foreach (MessageFactory.Field field in message.fields)
            {
                var record = new SetupMessage();
                // Writes 0xAB into a new record by field name and checks that this byte sits at
                // the offset the layout gives for that name. A new record for each field keeps
                // earlier writes from producing a false match.
                Assert.True(global::MSBExpert.util.ReflectionHelper.setAttribute(field.name, 0xAB, record));
                Assert.Equal(0xAB, record.getBuffer()[message.getFieldOffset(field.name)]);
                // Each default must also lie within the field's min and max from the layout.
                Assert.InRange(defaults[field.name], field.getMinValue(), field.getMaxValue());
            }
        }

        [Fact]
        public void SilentControllerClosesTheConnection()
        {
            // A port nobody answers on: the controller has gone quiet.
            using (var nothing = new StandIn("nodevice.py"))
            using (var silent = new SerialPort(nothing.PortName))
            {
                silent.Open();
                Device.dispose();
                Device device = Device.getInstance();
                device.open(silent);
                int changes = 0;
                // The handler is added after open, so it counts only the changes made during
                // readVersion.
                device.ConnectionStateChanged += (sender, args) => changes++;

                device.readVersion(true);

                Assert.False(device.connected());
                // Exactly one change is expected: the unanswered readVersion drops the connection
                // once.
                Assert.Equal(1, changes);
            }
        }
    }
}
