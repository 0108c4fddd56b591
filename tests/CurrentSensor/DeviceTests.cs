using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using CurrentSensor.communication;
using Tests.Common;
using Xunit;

namespace Tests.CurrentSensor
{
    /// <summary>The current and cell sensor through 003's Device, against stubs/devices/currentsensor.py.</summary>
    [Collection("CurrentSensor")]
    public class DeviceTests : IDisposable
    {
        private readonly List<StandIn> standIns = new List<StandIn>();
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temp folder,
        /// removed in Dispose.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("currentsensor").FullName;

        /// <summary>Starts a stand-in and connects Device to it as PluginFrame.connect does.</summary>
        private Device connect(string kind, string version)
        {
            StandIn standIn = new StandIn("currentsensor.py", kind, version);
            standIns.Add(standIn);
            return connect(standIn);
        }

        private static Device connect(StandIn standIn)
        {
            SerialPort port = new SerialPort(standIn.PortName, 115200);
            port.Open();
            // The pause lets bytes still in transit arrive before the buffer is discarded.
            Thread.Sleep(50);
            port.DiscardInBuffer();  // the echo of what the last connection sent
            // Disposing first means a reconnect inside a test works on a new Device rather than
            // the one it already holds.
            Device.dispose();
            Device device = Device.getInstance();
            device.open(port);
            device.readVersion();
            return device;
        }

        /// <summary>Writes a firmware file of Intel HEX records whose image holds the given "v" answer.</summary>
        private string firmware(string answer, bool corrupt = false)
        {
            // Two leading bytes, the answer text and a terminating zero: "SNPS AV2.4" gives 2 + 10
            // + 1 = 13 bytes.
            byte[] image = Encoding.ASCII.GetBytes("\x0c\x94" + answer + "\0");
            List<string> lines = new List<string>();
            // Cuts the image into data records of up to 8 bytes. The 13-byte image gives records
            // at addresses 0 and 8, with 8 and 5 bytes.
            for (int address = 0; address < image.Length; address += 8)
            {
                byte[] data = image.Skip(address).Take(8).ToArray();
                lines.Add(record(address, 0x00, data));
            }
            // Overwrites the checksum of the second record with 00, so the answer must be long
            // enough to produce two records.
            if (corrupt)
                lines[1] = lines[1].Substring(0, lines[1].Length - 2) + "00";
            // The closing end-of-file record, type 01, which carries no data.
            lines.Add(record(0, 0x01, new byte[0]));
            // The name is fixed, so each call overwrites the previous file.
            string file = Path.Combine(folder, "currentsensorv9v9.spc");
            File.WriteAllLines(file, lines);
            return file;
        }

        private static string record(int address, int kind, byte[] data)
        {
            // Byte count, address high byte, address low byte and record type. Addresses above 16
            // bits are truncated.
            byte[] head = { (byte)data.Length, (byte)(address >> 8), (byte)address, (byte)kind };
            byte[] all = head.Concat(data).ToArray();
            // The checksum is the low byte of the negated byte sum. For record(0, 1, empty) the
            // sum is 1, the checksum is FF, and the line is ":00000001FF".
            byte sum = (byte)(-all.Sum(b => b));
            return ":" + Convert.ToHexString(all) + sum.ToString("X2");
        }

        /// <summary>The flashing sequence of FirmwareUpdate.firmwareUpdate (a WPF page).</summary>
        private static void flash(Device device, string file)
        {
            device.sendCommandJumpToBootloader();
            Thread.Sleep(300);
            device.updateFirmware(file);
            Thread.Sleep(300);
            device.sendString("x");
        }

        [Theory]
        [InlineData("current", 39)]
        [InlineData("cell", 25)]
        public void SettingsAreReadSavedAndReadBack(string kind, int size)
        {
            Device device = connect(kind, "2.1");
            Assert.Equal(kind, device.type);
            Assert.Equal("2.1", device.version);

            device.readConfiguration();
            // The buffer type depends on the kind: 39 bytes for current and 25 for cell.
            byte[] buffer = kind == "current" ? ((SetupMessage)device.systemConfig).getBuffer() : ((SetupMessageCellOnly)device.systemConfig).getBuffer();
            Assert.Equal(size, buffer.Length);
            Assert.Equal(2, device.getConfigValue("ID_UminZelle"));

            // The change is only marked pending. sendConfiguration clears the mark, and the
            // connection must survive the send.
            device.setConfigValue("threshold_LipoAlarm", 355);
            Assert.True(device.isSystemConfigChanged());
            device.sendConfiguration();
            Assert.True(device.connected());
            Assert.False(device.isSystemConfigChanged());

            device = connect(standIns[0]);
            device.readConfiguration();
            Assert.Equal(355, device.getConfigValue("threshold_LipoAlarm"));
        }

        [Fact]
        public void ClearedByteOrderFlagTurnsThirtyTwoBitValuesAsSixteenBitOnes()
        {
            // The flag is static, so finally restores little-endian for the other tests. Cleared,
            // -2 becomes FF FF FF FE.
            NumberConvert.little_endian = false;
            try
            {
                Assert.Equal(new byte[] { 1, 2 }, NumberConvert.toBufferUInt16(0x0102));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, NumberConvert.toBufferUInt32(0x01020304));
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }, NumberConvert.toBufferInt32(-2));
                Assert.Equal(0x01020304, NumberConvert.getUInt32(new byte[] { 1, 2, 3, 4 }, 0));
                Assert.Equal(-2, NumberConvert.getInt32(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }, 0));
            }
            finally
            {
                NumberConvert.little_endian = true;
            }
        }

        [Theory]
        [InlineData("current")]
        [InlineData("cell")]
        public void ExportThenImportRestoresTheSettings(string kind)
        {
            Device.dispose();
            Device device = Device.getInstance();
            device.type = kind;
            device.resetConfiguration(false);
            device.setConfigValue("ID_UAkku", 7);
            string file = Path.Combine(folder, "settings.ecf");
            device.saveSystemConfigToFile(file);

            device.setConfigValue("ID_UAkku", 9);
            device.loadSystemConfigFromFile(file);

            Assert.Equal(7, device.getConfigValue("ID_UAkku"));
            Assert.Equal(kind == "cell" ? 340 : 330, device.getConfigValue("threshold_LipoAlarm"));
            Assert.Equal(kind == "cell" ? typeof(SetupMessageCellOnly) : typeof(SetupMessage), device.systemConfig.GetType());
        }

        [Theory]
        [InlineData("current", "2.1")]
        [InlineData("cell", "0.0")]
        public void FirmwareUploadEndsWithXAndStartsTheNewImage(string kind, string version)
        {
            Device device = connect(kind, version);
            Assert.Equal(version, device.version);
            string name = kind == "cell" ? "SNCS" : "SNPS";
            List<int> progress = new List<int>();
            // Records the progress at each event. The last value must reach 100.
            device.FirmwareUpdate += (sender, e) => progress.Add(device.firmwareUpdateProgress);

            // The image answers with the kind's name and version 2.4, which the reconnect then
            // reads back.
            flash(device, firmware(name + " AV2.4"));

            Assert.Equal(100, progress.Last());
            device = connect(standIns[0]);
            Assert.Equal("2.4", device.version);
        }

        [Fact]
        public void ALineAnsweredWithNeitherGNorZFailsTheUpdate()
        {
            Device device = connect("current", "2.1");

            Exception error = Assert.ThrowsAny<Exception>(() => flash(device, firmware("SNPS AV2.4", corrupt: true)));

            Assert.Equal("Error while flashing speedsensor, result was: E2", error.Message);
            device = connect(standIns[0]);
            Assert.Equal("0.0", device.version);
        }

        [Fact]
        public void ADeviceThatStopsAnsweringEndsTheConnection()
        {
            Device device = connect("current", "2.1");
            int changes = 0;
            device.ConnectionStateChanged += (sender, e) => changes++;

            standIns[0].Dispose();
            standIns.Clear();
            device.readVersion();

            Assert.False(device.connected());
            // Losing the device must raise the state change exactly once.
            Assert.Equal(1, changes);
        }

        public void Dispose()
        {
            Device.dispose();
            foreach (StandIn standIn in standIns)
                standIn.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
