/*
 * Runs the firmware updater against a bootloader process started in boot mode. Each test gets a
 * fresh process, a 115200 baud port on the pseudo-terminal it prints and a temporary folder, and
 * the constructor opens the device singleton on that port. Images are wrapped by
 * FirmwareUpdateFile.writeFile under one fixed name in that folder. The Progress recorder keeps
 * every action text and the last maximum, so tests can assert on the sequence of a full flash, on
 * the erase bounds and on a missing acknowledgement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using Ixridor_Dispatcher.Communication;
using Ixridor_Dispatcher.Communication.messages;
using Ixridor_Dispatcher.util;
using Tests.Common;
using Xunit;

namespace Tests.Dispatcher
{
    /// <summary>The dispatcher against the Ixridor bootloader stand-in (one device singleton, so one collection).</summary>
    [Collection("Dispatcher")]
    public sealed class FirmwareUpdaterTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the process is already started
        /// and its port name read when the constructor opens the port.
        /// </summary>
        private readonly StandIn standIn = new StandIn("ixridor.py", "boot", "WS_7");
        private readonly SerialPort port;
        private readonly string dir = Directory.CreateTempSubdirectory("dispatcher").FullName;

        public FirmwareUpdaterTests()
        {
            port = new SerialPort(standIn.PortName, 115200);
            port.Open();
            IxridorDevice.getInstance().open(port);
        }

        public void Dispose()
        {
            // The device is released before the process it talks to is killed, and the folder goes
            // last, with its contents.
            IxridorDevice.dispose(true);
            standIn.Dispose();
            Directory.Delete(dir, true);
        }

        private sealed class Progress : FirmwareUpdater.FirmwareUpdateProgress
        {
            public readonly List<string> Actions = new List<string>();
            public int Maximum;

            /// <summary>
            /// Text and replacement are joined by a space, so an action without a replacement ends
            /// in a trailing space, as the assertions on READY expect.
            /// </summary>
            public void setFirmwareUpdateAction(string text, string replacement = "") { Actions.Add(text + " " + replacement); }
            public void setFirmwareUpdateProgress(int progress) { }
            public void setFirmwareUpdateProgressMaximum(int progressMax) { Maximum = progressMax; }
        }

        /// <summary>An image for the stand-in: tag, firmware type, version, then filler (ixridor_boot.py).</summary>
        private string MakeImage(byte type, int major, int minor, int patch, int size)
        {
            byte[] image = new byte[size];
            // Header of 11 bytes: the four-letter tag, the type byte, then major, minor and patch,
            // each followed by a zero byte; the filler therefore starts at index 11.
            new byte[] { (byte)'W', (byte)'S', (byte)'F', (byte)'W', type, (byte)major, 0, (byte)minor, 0, (byte)patch, 0 }.CopyTo(image, 0);
            // Filler is the low byte of the index, e.g. 300 gives 44, so the content is not
            // uniform.
            for (int i = 11; i < size; i++)
                image[i] = (byte)i;
            string file = Path.Combine(dir, "firmware_ws_7.upd");
            FirmwareUpdateFile.writeFile(file, image);
            return file;
        }

        private static Message Exchange(byte id)
        {
            IxridorDevice.getInstance().sendMessage(id);
            return IxridorDevice.getInstance().readMessage();
        }

        [Fact]
        public void FlashesTheImageAndStartsIt()
        {
            var progress = new Progress();
            Assert.True(FirmwareUpdater.updateFromFile(progress, MakeImage(2, 2, 0, 1, 600)));
            // A maximum of 3 matches 600 bytes in 256-byte pages: two full pages and one of 88
            // bytes.
            Assert.Equal(3, progress.Maximum);
            Assert.Equal("FIRMWAREUPDATE_ACTION_READY ", progress.Actions[^1]);

            // The bootloader starts the application only once the image is complete and signed.
            IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_APPLICATION);
            Assert.Equal(1, new BootloaderDeviceModeMessage(Exchange(BootloaderDeviceModeMessage.GETDEVICEMODE).data).mode);

            // Back in the bootloader, the version reply names the flashed image, and the hand-off
            // picks the plug-in of its type (from a .wsinfo file) and version.
            IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_BOOTLOADER);
            var version = new BootloaderVersionMessage(Exchange(BootloaderVersionMessage.GETVERSION).data);
            File.WriteAllLines(Path.Combine(dir, "special.wsinfo"), new[] { "[ENGLISH]", "2;ixridor_special;IXRIDOR special" });
            IxridorFirmwareTypes.load(dir, "english");
            // The expected path is the folder, then the plug-in folder name from the .wsinfo entry
            // for type 2 (the type written into the image), then the reported version, then the
            // DLL; image 2, 0, 1 gives 2.0.1.
            Assert.Equal(Path.Combine(dir, "ixridor_special", "2.0.1", "ixridor_special.dll"), VersionHelper.getAssemblyFile(dir, version, out string versionName));
            Assert.Equal("2.0.1", versionName);
        }

        [Fact]
        public void ErasesFromThePageAfterAnImageOfWholePages()
        {
            var progress = new Progress();
            Assert.True(FirmwareUpdater.updateFromFile(progress, MakeImage(2, 2, 0, 1, 512)));
            // 512 bytes fill exactly two 256-byte pages, so the check action must name page 2, the
            // one after the image, and the one naming 6 must not appear.
            Assert.Contains("FIRMWAREUPDATE_ACTION_CHECK_FIRMWARE 2", progress.Actions);
            Assert.DoesNotContain("FIRMWAREUPDATE_ACTION_CHECK_FIRMWARE 6", progress.Actions);
        }

        [Fact]
        public void FailsCleanlyWhenTheDeviceDoesNotAcknowledge()
        {
            // 1024-byte pages (hardware 2.x) are no page of this hardware 1.0 bootloader: it stays silent.
            FirmwareUpdater.PAGESIZE = 1024;
            // PAGESIZE is static, so finally puts 256 back even when an assertion fails; otherwise
            // the changed size would leak into later tests.
            try
            {
                var progress = new Progress();
                Assert.False(FirmwareUpdater.updateFromFile(progress, MakeImage(0, 1, 3, 6, 600)));
                Assert.Equal("FIRMWAREUPDATE_ACTION_SEND_DATA_ERROR_NO_ACK 1", progress.Actions[^1]);
                Assert.False(IxridorDevice.getInstance().connected());
            }
            finally
            {
                FirmwareUpdater.PAGESIZE = 256;
            }
        }
    }
}
