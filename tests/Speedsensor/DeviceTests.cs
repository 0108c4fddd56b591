using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using Speedsensor.communication;
using Tests.Common;
using Xunit;

namespace Tests.Speedsensor
{
    /// <summary>009's Device against the speed sensor stand-in (stubs/devices/speedsensor.py).</summary>
    public class DeviceTests : IDisposable
    {
        private readonly StandIn sensor = new StandIn("speedsensor.py");

        /// <summary>Opens the port as WelsaRio hands it on and attaches a fresh Device, as the plug-in does.</summary>
        private Device Connect()
        {
            // Device is reached through the static getInstance, so the previous instance is
            // disposed before the new port is attached.
            Device.dispose();
            var port = new SerialPort(sensor.PortName, 115200, Parity.None, 8, StopBits.One);
            port.Open();
            port.DiscardInBuffer(); // a fresh connection: what an earlier one left unread is gone
            Device.getInstance().open(port);
            return Device.getInstance();
        }

        public void Dispose()
        {
            Device.dispose();
            sensor.Dispose();
        }

        [Fact]
        public void SettingsAreReadChangedSavedAndReadBack()
        {
            Device device = Connect();
            device.readConfiguration();
            Assert.Equal(49, device.systemConfig.getBuffer().Length);
            Assert.Equal(5L, device.getConfigValue("ID_Speed"));
            Assert.Equal(2000L, device.getConfigValue("threshold_maxSpeed"));

            device.setConfigValue("threshold_maxSpeed", 770); // 0x0302: both bytes go escaped on the wire
            // -32768 is the smallest signed 16-bit value, which checks that the sign survives the
            // round trip.
            device.setConfigValue("threshold_minHoehe", -32768);
            Assert.True(device.isSystemConfigChanged());
            device.sendConfiguration();
            Assert.True(device.connected());
            Assert.False(device.isSystemConfigChanged());

            device = Connect();
            device.readConfiguration();
            Assert.Equal(770L, device.getConfigValue("threshold_maxSpeed"));
            Assert.Equal(-32768L, device.getConfigValue("threshold_minHoehe"));
            Assert.Equal(49L, device.getConfigValue("size"));
        }

        [Fact]
        public void ResetSavesTheDefaults()
        {
            Device device = Connect();
            device.readConfiguration();
            device.setConfigValue("ID_Vario", 9);
            device.setConfigValue("TekValue", 80);
            device.sendConfiguration();

            device.resetConfiguration(false);
            Assert.True(device.isSystemConfigChanged());
            device.sendConfiguration();

            device = Connect();
            device.readConfiguration();
            foreach (var pair in ConfigurationDefaultValues.getDefaults())
                Assert.Equal(pair.Value, device.getConfigValue(pair.Key));
        }

        [Fact]
        public void StatusGivesTheMeasuredValues()
        {
            Device device = Connect();
            device.readConfiguration();
            device.readStatus();
            Device.StatusData status = device.statusData;
            // Each raw value is the measurement shifted left by one bit above its alarm bit; speed and vario in tenths.
            Assert.Equal(status.data.speed.data >> 1, (int)System.Math.Round(status.speed * 10));
            Assert.Equal(status.data.speed_max.data >> 1, (int)System.Math.Round(status.speed_max * 10));
            Assert.Equal(status.data.hight.data >> 1, (int)status.height);
            Assert.Equal(status.data.vario.data >> 1, (int)System.Math.Round(status.vario * 10));
            Assert.Equal(4, status.data.speed.msb_class & 0xF);
            Assert.Equal(device.systemConfig.ID_Hoehe, status.data.hight.msb_id);
            Assert.Equal(-32768, status.data.ext_opt.data);
        }

        [Fact]
        public void LostStatusAfterAReadClosesTheConnection()
        {
            Device device = Connect();
            device.readStatus();
            int changes = 0;
            // The handler is attached after the first readStatus, so only the drop caused by the
            // second read is counted, and it must happen exactly once.
            device.ConnectionStateChanged += (s, e) => changes++;
            device.sendCommandJumpToBootloader(); // the loader answers no frames
            device.readStatus();
            Assert.False(device.connected());
            Assert.Equal(1, changes);
        }

        [Fact]
        public void FirmwareIsFlashedAndItsVersionReported()
        {
            Device device = Connect();
            Assert.Equal("2.1", device.readVersion());
            var progress = new List<int>();
            device.FirmwareUpdate += (s, e) => progress.Add(device.firmwareUpdateProgress);

            Flash(device, Firmware("2.2", corrupt: false));
            // Progress must end at 100 and never go down; comparing the list with its sorted copy
            // fails on any decrease.
            Assert.Equal(100, progress.Last());
            Assert.Equal(progress.OrderBy(p => p), progress);

            Assert.Equal("2.2", Connect().readVersion());
        }

        [Fact]
        public void BadFirmwareLineFailsAndLeavesTheLoader()
        {
            Device device = Connect();
            // The corrupt image has a wrong checksum on its second record, so updateFirmware
            // throws before progress reaches 100.
            Assert.Throws<Exception>(() => Flash(device, Firmware("2.3", corrupt: true)));
            Assert.True(device.firmwareUpdateProgress < 100);

            // The loader's "0.0" is what makes the plug-in show only the firmware page.
            Assert.Equal("0.0", Connect().readVersion());
        }

        /// <summary>The steps of 009's FirmwareUpdate.firmwareUpdate: jump, flash, leave the loader.</summary>
        private static void Flash(Device device, string file)
        {
            try
            {
                device.sendCommandJumpToBootloader();
                System.Threading.Thread.Sleep(300);
                device.updateFirmware(file);
                System.Threading.Thread.Sleep(300);
            }
            finally
            {
                // Sent in finally, so it goes out even when the jump or the flash throws; after a
                // failed flash the next connection still reports the loader's 0.0.
                device.sendString("x");
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>Writes an image for the stand-in: Intel HEX records holding the version text.</summary>
        private static string Firmware(string version, bool corrupt)
        {
            // The version text follows a two-character prefix and ends with a zero byte, then 40
            // zero bytes follow: for "2.2" that is 13 + 40 = 53 bytes, giving records of 16, 16,
            // 16 and 5 bytes at addresses 0, 16, 32 and 48.
            byte[] image = Encoding.ASCII.GetBytes("\u000c\u0094SNAS AV" + version + "\0").Concat(new byte[40]).ToArray();
            var lines = new List<string>();
            for (int at = 0; at < image.Length; at += 16)
            {
                byte[] data = image.Skip(at).Take(16).ToArray();
                // Record layout: byte count, address high byte, address low byte, record type 0
                // for data, then the data.
                byte[] record = new byte[] { (byte)data.Length, (byte)(at >> 8), (byte)at, 0 }.Concat(data).ToArray();
                // The two's complement of the byte sum, so all bytes of the line including the
                // checksum add up to 0 modulo 256.
                byte sum = (byte)(-record.Sum(b => b));
                // Only the second record, at address 16, is spoiled, by raising its checksum by
                // one.
                if (corrupt && at == 16)
                    sum++;
                lines.Add(":" + Convert.ToHexString(record) + sum.ToString("X2"));
            }
            // End-of-file record: count 0, address 0, type 1, and checksum 0xFF, because the sum 1
            // negated is 0xFF as a byte.
            lines.Add(":00000001FF");
            // A GUID in the name keeps files of repeated runs apart; "2.2" gives for example
            // speedsensor2v2-<guid>.spc.
            string file = Path.Combine(Path.GetTempPath(), "speedsensor" + version.Replace('.', 'v') + "-" + Guid.NewGuid().ToString("N") + ".spc");
            File.WriteAllLines(file, lines);
            return file;
        }
    }
}
