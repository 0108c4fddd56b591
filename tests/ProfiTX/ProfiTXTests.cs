/*
 * Tests the transmitter file tools on TransmitterDrive folders: drive is the source, target the
 * destination, and both are disposed after each test. Model files built by TransmitterDrive.Model
 * are checked by size and trailing CRC. Backups are exported to a zip and restored into target,
 * with entry names checked for both separators and for paths leading out of the drive. Firmware
 * packages are laid out under profi_tx\3.30 by package() and installed into target. The audio
 * index and DirectoryCopy are checked on small hand-written files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using global::ProfiTX.util;
using global::ProfiTX.util.audio;
using Xunit;

namespace Tests.ProfiTX
{
    /// <summary>
    /// xUnit creates a class instance per test, so the field initializers give each test two new
    /// drives.
    /// </summary>
    public sealed class ProfiTXTests : IDisposable
    {
        private readonly TransmitterDrive drive = new TransmitterDrive();
        private readonly TransmitterDrive target = new TransmitterDrive();

        public void Dispose()
        {
            drive.Dispose();
            target.Dispose();
        }

        [Fact]
        public void ChangedModelNameSavesWithValidChecksumAndReadsBack()
        {
            // Add writes the bytes under DATA with the given name and returns the file's path,
            // which ProfiTXModelfile then opens.
            string file = drive.Add(TransmitterDrive.Model("Glider", 3), "DATA", "PTX001.MDL");
            var model = new ProfiTXModelfile(file);
            Assert.True(model.valid);
            Assert.Equal("Glider", model.modelName);
            Assert.Equal(3, model.modelType);

            // An umlaut takes one byte (code page 1252) and stays inside the 18-byte field.
            model.modelName = "Motorsegler Ä";
            // A controller name is changed too, so the save has to keep more than the name field.
            model.controller[0] = "Gas";
            model.save();

            byte[] saved = File.ReadAllBytes(file);
            // A model file is 1536 bytes: 1534 bytes of data, then a two-byte CRC over them stored
            // low byte first. A CRC of 0x1234, for example, ends the file with 0x34, 0x12.
            Assert.Equal(1536, saved.Length);
            ushort crc = TransmitterDrive.Crc(saved, 1534);
            Assert.Equal(new[] { (byte)crc, (byte)(crc >> 8) }, saved.Skip(1534).ToArray());
            // The name field starts at offset 2. Ä is the 13th character, at offset 2 + 12, stored
            // as 0xC4 in code page 1252, and the byte after it is a space, 0x20, padding the
            // field.
            Assert.Equal(0xC4, saved[2 + 12]);
            Assert.Equal(0x20, saved[2 + 13]);
            var reread = new ProfiTXModelfile(file);
            Assert.True(reread.valid);
            Assert.Equal("Motorsegler Ä", reread.modelName);
            Assert.Equal("Gas", reread.controller[0]);
        }

        [Fact]
        public void ModelFileWithWrongChecksumIsInvalidAndNotWritten()
        {
            byte[] data = TransmitterDrive.Model("Glider", 3);
            // Flipping one bit at offset 40 breaks the checksum without changing the size.
            data[40] ^= 0x01;
            string file = drive.Add(data, "DATA", "PTX002.MDL");

            var model = new ProfiTXModelfile(file);
            Assert.False(model.valid);
            // An invalid file yields no model name, and save must leave its bytes as they were.
            Assert.Null(model.modelName);
            model.save();
            Assert.Equal(data, File.ReadAllBytes(file));
            // A 1000-byte buffer, not the 1536-byte size, is invalid as well.
            Assert.False(new ProfiTXModelfile(new byte[1000]).valid);
        }

        [Fact]
        public void BackupExportAndImportIntoAnEmptyDriveRestoreModelsAndChosenAudio()
        {
            // The lowercase ptx001.mdl shows that names come out upper-cased in the backup and on
            // restore. SETUP.DAT is left out of the backup, as the entry list below shows.
            drive.Add(TransmitterDrive.Model("Glider", 3), "DATA", "ptx001.mdl");
            drive.Add(TransmitterDrive.Model("Heli", 5), "DATA", "PTX012.MDL");
            drive.Add(new byte[] { 1, 2, 3 }, "DATA", "SETUP.DAT");
            drive.Add(new byte[] { 10, 11 }, "AUDIO", "DE", "WAVE001.WAV");
            drive.Add(new byte[] { 12 }, "AUDIO", "DE", "INDEX226.NDX");
            drive.Add(new byte[] { 20, 21 }, "AUDIO", "EN", "WAVE001.WAV");
            drive.Add(Encoding.ASCII.GetBytes("PROFI TX 16\r\n3.26\r\n1.05\r\n123456\r\n"), "DEVICE.INI");
            // The backup file is placed next to the drive folder, outside the root being exported.
            string backupFile = Path.Combine(drive.Root, "..", Path.GetFileName(drive.Root) + ".ptxb");

            var backup = new ProfiTXBackup(backupFile, drive.Root) { CopyAudioGerman = true, CopyAudioEnglish = true };
            // Only the two .MDL files count as models.
            Assert.Equal(2, backup.getModelCount());
            Assert.True(backup.isAudioAvailableDE() && backup.isAudioAvailableEN() && !backup.isAudioAvailableFR());
            try
            {
                Assert.True(backup.start());
                Assert.Equal(100, backup.Progress);
                Assert.Equal("EXPORT_SUCCESS", backup.Action);

                // SharpZipLib 1.4.2 stores the names with '/'.
                using (var zip = new ZipFile(backupFile))
                    Assert.Equal(new[] { "AUDIO/DE/INDEX226.NDX", "AUDIO/DE/WAVE001.WAV", "AUDIO/EN/WAVE001.WAV", "DATA/PTX001.MDL", "DATA/PTX012.MDL", "DEVICE.INI" },
                        zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));

                var restore = new ProfiTXRestore(backupFile, target.Root);
                List<KeyValuePair<string, ProfiTXModelfile>> models = restore.scan();
                Assert.Equal(new[] { "PTX001.MDL", "PTX012.MDL" }, models.Select(m => m.Key));
                Assert.Equal(new[] { "Glider", "Heli" }, models.Select(m => m.Value.modelName));
                // The counts are audio files per language in the backup: two German, one English,
                // no French.
                Assert.Equal((2, 1, 0), (restore.containsGerman, restore.containsEnglish, restore.containsFrench));

                var actions = new List<string>();
                // Action and ActionDetail are joined on each change, for example
                // IMPORT_ACTION_COPY_GERMAN with (2/2) for the second of the two German files.
                restore.ActionChanged += (s, a) => actions.Add(restore.Action + restore.ActionDetail);
                // Only German audio is chosen, so the English file in the backup must not reach
                // the target.
                restore.copyAudioGerman = true;
                restore.restore();

                Assert.Equal(100, restore.Progress);
                Assert.Equal("IMPORT_SUCCESS", actions.Last());
                Assert.Contains("IMPORT_ACTION_COPY_GERMAN (2/2)", actions);
                Assert.Equal(File.ReadAllBytes(drive.Path("DATA", "ptx001.mdl")), File.ReadAllBytes(target.Path("DATA", "PTX001.MDL")));
                Assert.True(new ProfiTXModelfile(target.Path("DATA", "PTX012.MDL")).valid);
                Assert.Equal(new byte[] { 10, 11 }, File.ReadAllBytes(target.Path("AUDIO", "DE", "WAVE001.WAV")));
                Assert.True(File.Exists(target.Path("AUDIO", "DE", "INDEX226.NDX")));
                Assert.False(Directory.Exists(target.Path("AUDIO", "EN")));
                // Exactly the two models end up in DATA, since SETUP.DAT was not in the backup.
                Assert.Equal(2, Directory.GetFiles(target.Path("DATA")).Length);
            }
            finally
            {
                File.Delete(backupFile);
            }
        }

        /// <summary>Keeps entry names as given, as older backups were written.</summary>
        private sealed class KeepNames : INameTransform
        {
            /// <summary>
            /// With this transform the backslash separators reach the zip as written, instead of
            /// the '/' that the library stores by default.
            /// </summary>
            public string TransformFile(string name) { return name; }
            public string TransformDirectory(string name) { return name; }
        }

        [Fact]
        public void ImportReadsBackslashNamesAndWritesNothingOutsideTheDrive()
        {
            // The backup is written inside drive's UPDATE folder, apart from target.
            string backupFile = drive.Path("UPDATE", "old.ptxb");
            using (var zip = new ZipOutputStream(File.Create(backupFile)) { NameTransform = new KeepNames() })
            {
                // The last entry climbs three levels up from AUDIO\FR, which leads out of the
                // target root, and README.TXT is not audio. The restore must write neither of
                // them.
                var entries = new Dictionary<string, byte[]>
                {
                    { "DATA\\PTX003.MDL", TransmitterDrive.Model("Trainer", 1) },
                    { "AUDIO\\FR\\WAVE002.WAV", new byte[] { 7 } },
                    { "AUDIO\\FR\\README.TXT", new byte[] { 8 } },
                    { "AUDIO\\FR\\..\\..\\..\\ESCAPED.WAV", new byte[] { 9 } },
                };
                foreach (var entry in entries)
                {
                    zip.PutNextEntry(new ZipEntry(entry.Key));
                    zip.Write(entry.Value, 0, entry.Value.Length);
                }
            }
            // Files already on the target are expected to go: after the restore, DATA and AUDIO\FR
            // hold only what the backup brought.
            target.Add(TransmitterDrive.Model("Old", 1), "DATA", "PTX009.MDL");
            target.Add(new byte[] { 1 }, "AUDIO", "FR", "WAVE099.WAV");

            var restore = new ProfiTXRestore(backupFile, target.Root);
            Assert.Equal("Trainer", restore.scan().Single().Value.modelName);
            // All three entries under AUDIO\FR count as French, including the text file and the
            // one leading out of the root.
            Assert.Equal(3, restore.containsFrench);
            restore.copyAudioFrench = true;
            restore.restore();

            Assert.Equal(new[] { "PTX003.MDL" }, Directory.GetFiles(target.Path("DATA")).Select(Path.GetFileName));
            Assert.Equal(new[] { "WAVE002.WAV" }, Directory.GetFiles(target.Path("AUDIO", "FR")).Select(Path.GetFileName));
            Assert.False(File.Exists(Path.Combine(target.Root, "..", "ESCAPED.WAV")));
        }

        /// <summary>A firmware package as app_dir\profi_tx\3.30 holds it (the maker's can't be had).</summary>
        private string package(string updateIni)
        {
            // Lays out the package: a firmware image, an RF firmware .HEX, German announcements
            // next to a non-audio text file, and the given update.ini.
            drive.Add(new byte[] { 0x33 }, "profi_tx", "3.30", "PTX330DE.BIN");
            drive.Add(new byte[] { 0x44 }, "profi_tx", "3.30", "PTX12RF.HEX");
            drive.Add(new byte[] { 1 }, "profi_tx", "3.30", "DE", "WAVE001.WAV");
            drive.Add(new byte[] { 2 }, "profi_tx", "3.30", "DE", "INDEX226.NDX");
            drive.Add(new byte[] { 3 }, "profi_tx", "3.30", "DE", "LIESMICH.TXT");
            drive.Add(Encoding.ASCII.GetBytes(updateIni), "profi_tx", "3.30", "update.ini");
            return drive.Path("profi_tx", "3.30");
        }

        [Fact]
        public void FirmwareInstallCopiesImageRfFirmwareAndAnnouncements()
        {
            string folder = package("[english]\r\nRestart the transmitter.\r\n");
            // Device.ini and an older WAVE001.WAV on the target show what the install removes and
            // what it overwrites.
            target.Add(new byte[] { 9 }, "Device.ini");
            target.Add(new byte[] { 9 }, "AUDIO", "DE", "WAVE001.WAV");
            var firmware = new ProfiTXFirmware("3.30", folder, target.Root) { firmwareLanguage = "DE", copyHFFirmware = true, copyAudioGerman = true };
            // The .HEX file in the package folder is reported as the RF firmware, which
            // copyHFFirmware then adds to UPDATE next to the image.
            Assert.Equal("PTX12RF.HEX", firmware.searchHFFirmware());

            firmware.install();

            Assert.Equal(100, firmware.Progress);
            Assert.Equal("FIRMWAREUPDATE_SUCCESS", firmware.Action);
            // UPDATE must hold the DE image and the RF file. The old announcement is replaced by
            // the package's one, LIESMICH.TXT is not copied and Device.ini is removed.
            Assert.Equal(new[] { "PTX12RF.HEX", "PTX330DE.BIN" }, Directory.GetFiles(target.Path("UPDATE")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(target.Path("AUDIO", "DE", "WAVE001.WAV")));
            Assert.False(File.Exists(target.Path("AUDIO", "DE", "LIESMICH.TXT")));
            Assert.False(File.Exists(target.Path("Device.ini")));

            // The package has no French image.
            firmware.firmwareLanguage = "FR";
            // A missing image for the chosen language is reported by an exception, not through
            // Action.
            Assert.Throws<FileNotFoundException>(() => firmware.install());
        }

        [Fact]
        public void RfUpdateRuleIsTheFirstMatchingLineOfUpdateIni()
        {
            // Under [HF-UPDATE] each line holds a rule, <v, v1 - v2, >v or *, followed by an
            // action, and the first matching line decides. Traced: 1.0 is below 1.05, so
            // force-install; 1.10 lies in the range 1.05 - 1.10 with both ends included, so
            // select.
            var firmware = new ProfiTXFirmware("3.30", package("[english]\r\nx\r\n[HF-UPDATE]\r\n<1.05 force-install\r\n1.05 - 1.10 select\r\n>1.10 unselect\r\n* select\r\n"), target.Root);

            Assert.Equal("force-install", firmware.hfUpdateAction("1.0"));
            Assert.Equal("select", firmware.hfUpdateAction("1.10"));
            // Versions are decimals whatever the machine's culture: 1.5 is above 1.10.
            Assert.Equal("unselect", firmware.hfUpdateAction("1.5"));
            // A version that is not a number gives an empty action, not even matching the * line.
            Assert.Equal("", firmware.hfUpdateAction("unknown"));
            // A folder without update.ini gives an empty action as well.
            Assert.Equal("", new ProfiTXFirmware("3.30", target.Root, target.Root).hfUpdateAction("1.0"));
        }

        [Fact]
        public void IndexFileListsEveryRecord()
        {
            string folder = drive.Path("AUDIO", "DE");
            // Each record is 16 bytes: 9 + 7 spaces, 8 + 8 NULs, and 9 + 7 spaces, so 48 bytes
            // make three records. The NUL padding of GEAR.WAV has to be cut off just like spaces.
            drive.Add(Encoding.ASCII.GetBytes("START.WAV       " + "GEAR.WAV\0\0\0\0\0\0\0\0" + "FLAPS.WAV       "), "AUDIO", "DE", "Index226.ndx");

            var index = new IndexFile(folder);
            index.load();

            Assert.Equal(3, index.getWaveFileCount());
            Assert.Equal("GEAR.WAV", index.getWaveFilename(1));
            Assert.Equal("FLAPS.WAV", index.getWaveFilename(2));
            // An index past the last record gives an empty name rather than an exception.
            Assert.Equal("", index.getWaveFilename(3));
        }

        [Fact]
        public void DirectoryCopyCopiesAndCountsOnlyTheListedExtensions()
        {
            drive.Add(new byte[] { 1 }, "DE", "A.WAV");
            drive.Add(new byte[] { 2 }, "DE", "Index226.ndx");
            drive.Add(new byte[] { 3 }, "DE", "notes.txt");
            drive.Add(new byte[] { 4 }, "DE", "sub", "b.wav");
            // With true the copy goes into sub as well, as the arrival of b.wav shows.
            var copy = new DirectoryCopy(drive.Path("DE"), target.Path("AUDIO", "DE"), true);
            // Extensions match regardless of case: .wav accepts A.WAV and b.wav.
            copy.fileExtensionOK.Add(".wav");
            copy.fileExtensionOK.Add(".ndx");
            int copied = 0;
            copy.FileCopied += (s, a) => copied++;

            // notes.txt is neither counted nor copied, so three of the four files pass, including
            // the one in sub.
            Assert.Equal(3, copy.getFileCount());
            copy.copy();

            Assert.Equal(3, copied);
            Assert.Equal(new[] { "A.WAV", "Index226.ndx" }, Directory.GetFiles(target.Path("AUDIO", "DE")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(target.Path("AUDIO", "DE", "sub", "b.wav")));
        }
    }
}
