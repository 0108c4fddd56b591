/*
 * Tests the 1.1.1 plug-in's own device class against a process started in 1.1.1 mode. The tests
 * cover configuration round trips, flight-mode copies, a refused save, the error log, CRC
 * rejection, status reads, file export and import, and which device modes the class accepts. The
 * class is a singleton, so each test disposes it before connecting and again at the end.
 * Connecting a second time to the same process reads back what an earlier send stored there.
 */
using System;
using System.IO;
using System.IO.Ports;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Tests.Common;
using WelsaRio;
using Xunit;

namespace Tests.Ixridor111
{
    /// <summary>005's own IxridorDevice against the 1.1.1 mode of the Ixridor stand-in.</summary>
    [Collection("Ixridor111")]
    public class IxridorDeviceTests
    {
        /// <summary>
        /// Disposes the singleton before getInstance and open, so a test can connect to the same
        /// process again, as the read-back checks do.
        /// </summary>
        private static IxridorDevice Connect(StandIn standIn)
        {
            IxridorDevice.dispose();
            Assert.True(IxridorDevice.getInstance().open(standIn.PortName));
            return IxridorDevice.getInstance();
        }

        [Fact]
        public void ConfigurationAndFlightModesAreReadChangedSavedAndReadBack()
        {
            using var standIn = new StandIn("ixridor.py", "1.1.1");
            IxridorDevice device = Connect(standIn);
            device.readConfiguration();
            Assert.Equal(9, device.systemConfig.system.version);
            Assert.Equal(1, device.systemConfig.system.is_default);
            Assert.Equal(101, device.systemConfig.system.rcout[0].function);
            // getConfigValue takes a dotted path through the configuration and returns a long,
            // hence 100L.
            Assert.Equal(100L, device.getConfigValue("mode4.rudder.gain_direct"));

            device.setConfigValue("mode3.aileron.gain", 42);
            // Array elements are addressed by their index in the path: rcout.2 is rcout[2].
            device.setConfigValue("system.rcout.2.endpos_a", 3700);
            Assert.True(device.isSystemConfigChanged());
            device.sendConfiguration();
            Assert.False(device.isSystemConfigChanged());

            // Reconnecting reads the configuration from the process again, so the values below
            // come from what the send stored, not from the cached object.
            device = Connect(standIn);
            device.readConfiguration();
            Assert.Equal(42L, device.getConfigValue("mode3.aileron.gain"));
            // Mode 2 stays 0, so the write to mode 3 touched only that mode.
            Assert.Equal(0L, device.getConfigValue("mode2.aileron.gain"));
            Assert.Equal(3700L, device.getConfigValue("system.rcout.2.endpos_a"));
            IxridorDevice.dispose();
        }

        [Fact]
        public void AFlightModeCopiedOntoAnotherIsAnIndependentCopy()
        {
            using var standIn = new StandIn("ixridor.py", "1.1.1");
            IxridorDevice device = Connect(standIn);
            device.readConfiguration();
            device.setConfigValue("mode2.elevator.gain_p", 33);
            // If the copy shared objects with mode 2, the later write of 44 would also show in
            // mode 4.
            device.copyFlightMode(2, 4);
            device.setConfigValue("mode2.elevator.gain_p", 44);
            Assert.Equal(33L, device.getConfigValue("mode4.elevator.gain_p"));
            Assert.Equal(0L, device.getConfigValue("mode1.elevator.gain_p"));
            IxridorDevice.dispose();
        }

        [Fact]
        public void ASaveTheDeviceRefusesRaisesVersionMismatch()
        {
            using var standIn = new StandIn("ixridor.py", "1.1.1");
            IxridorDevice device = Connect(standIn);
            device.readConfiguration();
            // The configuration was read with version 9; sending 19 instead is refused, and the
            // device raises a plain Exception whose message is the string key.
            device.systemConfig.system.version = 19;
            Exception error = Assert.Throws<Exception>(() => device.sendConfiguration());
            Assert.Equal("DEVICE_VERSION_MISMATCH", error.Message);
            IxridorDevice.dispose();
        }

        [Fact]
        public void TheErrorLogIsReadAndReset()
        {
            using var standIn = new StandIn("ixridor.py", "1.1.1");
            IxridorDevice device = Connect(standIn);
            device.readErrorLog();
            Assert.Equal(1, device.errorLog.errorcount_brownout);
            device.sendMessage(ErrorLog.RESETERRORLOG);
            // Consumes the reply to the reset before the log is read again.
            device.readMessage();
            device.readErrorLog();
            Assert.Equal(0, device.errorLog.errorcount_brownout);
            Assert.True(device.connected());
            IxridorDevice.dispose();
        }

        [Fact]
        public void AFrameWithAWrongCrcIsNotReturned()
        {
            using var standIn = new StandIn("ixridor.py", "1.1.1");
            IxridorDevice.dispose();
            using var port = new SerialPort(standIn.PortName, 115200);
            port.Open();
            IxridorDevice device = IxridorDevice.getInstance();
            Assert.True(device.open(port));
            device.sendMessage(VersionMessage.GETVERSION);
            Assert.Equal(VersionMessage.GETVERSION, device.readMessage().messageID);

            // A status frame with a wrong CRC, as line noise leaves it: the stand-in echoes it
            // back and does not answer it.
            byte[] frame = { Message.HEADERSYNC, StatusMessage.GETSTATUS, 1, 0, 0, 0x55 };
            // Index 4 gets the complement of the CRC computed over the frame, which the test takes
            // as a wrong check value.
            frame[4] = (byte)(IButtonCRC.getCRC(frame) ^ 0xFF);
            port.Write(frame, 0, frame.Length);
            // The frame is dropped and the last request is sent again.
            Assert.Equal(VersionMessage.GETVERSION, device.readMessage().messageID);
            port.Write(frame, 0, frame.Length);
            Assert.Null(device.readMessage(false));
            Assert.False(device.connected());
            IxridorDevice.dispose();
        }

        [Fact]
        public void StatusAndRcInputOfTheOneOneOneLayoutAreAccepted()
        {
            using var standIn = new StandIn("ixridor.py", "1.1.1");
            IxridorDevice device = Connect(standIn);
            device.readStatusData();
            device.readRCInput();
            Assert.True(device.connected());
            Assert.NotNull(device.statusData);
            Assert.NotNull(device.rcInput);
            IxridorDevice.dispose();
        }

        [Fact]
        public void AConfigurationExportedToWcfIsImportedAsNotDefault()
        {
            using var standIn = new StandIn("ixridor.py", "1.1.1");
            IxridorDevice device = Connect(standIn);
            device.readVersion();
            device.readConfiguration();
            device.setConfigValue("system.sensor_orientation", 4);
            // A unique temporary name keeps runs from clashing; finally deletes the file and
            // disposes the device even on failure.
            string file = Path.Combine(Path.GetTempPath(), "ixridor111-" + Guid.NewGuid() + ".wcf");
            try
            {
                device.saveSystemConfigToFile(file);
                // The reset puts sensor_orientation back to 1, so the 4 read after loading can
                // only come from the file.
                device.resetConfiguration(false);
                Assert.Equal(1L, device.getConfigValue("system.sensor_orientation"));
                device.loadSystemConfigFromFile(file);
                Assert.Equal(4L, device.getConfigValue("system.sensor_orientation"));
                // is_default reads 0 after the import, although the saved configuration came from
                // the device.
                Assert.Equal(0L, device.getConfigValue("system.is_default"));
            }
            finally
            {
                File.Delete(file);
                IxridorDevice.dispose();
            }
        }

        /// <summary>
        /// Only 1.1.1 passes accepts; the bootloader mode and the 1.3.6 firmware are turned away,
        /// each case on its own process.
        /// </summary>
        [Theory]
        [InlineData("1.1.1", true)]
        [InlineData("boot", false)]
        [InlineData("1.3.6", false)]
        public void OnlyFirmwareOneOneOneInApplicationModeIsAccepted(string mode, bool accepted)
        {
            using var standIn = new StandIn("ixridor.py", mode);
            IxridorDevice.dispose();
            using var port = new SerialPort(standIn.PortName, 115200);
            port.Open();
            // accepts is given a port that is already open and the name WS_7, wrapped in a
            // DeviceInterfaceImpl.
            Assert.Equal(accepted, IxridorDevice.accepts(new DeviceInterfaceImpl { name = "WS_7", port = port }));
            IxridorDevice.dispose();
        }
    }
}
