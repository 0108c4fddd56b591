/*
 * Exercises the firmware file readers on one temporary file that each test overwrites and Dispose
 * deletes. It covers Intel HEX joining with its checksum check, key-value info files read by two
 * classes, and the update file round trip with its CRC check. xUnit builds a new instance per
 * test, so each test has its own file.
 */
using System;
using System.IO;
using Ixridor_Dispatcher.util;
using Xunit;

namespace Tests.Dispatcher
{
    public sealed class FirmwareFileTests : IDisposable
    {
        private readonly string file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void IntelHexJoinsRecordsAndRejectsABadChecksum()
        {
            // The second record starts at offset 8, four bytes after the first one ends, so the
            // gap reads as 0xFF in the joined buffer.
            File.WriteAllLines(file, new[] { ":0400000001020304F2", ":02000800AABB91", ":00000001FF" });
            var hex = new IntelHexFile();
            Assert.True(hex.read(file));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFF, 0xFF, 0xFF, 0xAA, 0xBB }, hex.getBuffer());

            // Same first record with one data byte raised from 04 to 05 but the old checksum F2
            // kept, so read must throw.
            File.WriteAllLines(file, new[] { ":0400000001020305F2", ":00000001FF" });
            Assert.Throws<Exception>(() => new IntelHexFile().read(file));
        }

        [Fact]
        public void InfoFileReadsAKeyWithAnEmptyValue()
        {
            File.WriteAllLines(file, new[] { "date:", "english: Firmware 1.3.6" });
            var info = new FirmwareInfoFile(file);
            Assert.Equal("", info.get("date", "none"));
            Assert.Equal("Firmware 1.3.6", info.get("english"));

            var plugin = new Ixridor_1_3_6.util.FirmwareInfoFile(file);
            Assert.Equal("", plugin.get("date", "none"));
            Assert.Equal("Firmware 1.3.6", plugin.get("english"));
        }

        [Fact]
        public void UpdateFileReadsThePayloadAndRejectsABadChecksum()
        {
            byte[] image = { 0x10, 0x20, 0x30, 0x40, 0x50 };
            FirmwareUpdateFile.writeFile(file, image);
            Assert.Equal(image, FirmwareUpdateFile.readFile(file));

            byte[] bytes = File.ReadAllBytes(file);
            // Flips the low bit of the byte at offset 7 of the written file; readFile must reject
            // the file with a message naming the CRC.
            bytes[7] ^= 1;
            File.WriteAllBytes(file, bytes);
            Assert.Contains("CRC", Assert.Throws<Exception>(() => FirmwareUpdateFile.readFile(file)).Message);
        }
    }
}
