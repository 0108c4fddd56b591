/*
 * xUnit tests that lay out a transmitter drive under a temporary folder and run the CockpitSX
 * model listing, announcement index, backup export and restore, firmware package extraction and
 * the info.ini and Device.ini readers against it. Every test gets its own work folder from the
 * field initializer, and Dispose deletes that folder recursively afterwards. The helpers create
 * the AUDIO, MODELDATA and UPDATES folders plus any listed files, build minimal model XML with a
 * type and a link ID, and write firmware zips, so each test sets up the exact files its assertions
 * check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CockpitSX.util;
using Tests.Common;
using Xunit;

namespace Tests.CockpitSX
{
    /// <summary>001's drive jobs on a folder laid out as the transmitter's USB drive.</summary>
    public class DriveTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so no two tests share this folder.
        /// </summary>
        private readonly string work = Directory.CreateTempSubdirectory("cockpitsx").FullName;

        public void Dispose() => Directory.Delete(work, true);

        /// <summary>A drive with the transmitter's folders, the given files written under it.</summary>
        private string Drive(string name, params (string path, string text)[] files)
        {
            string root = Path.Combine(work, name);
            foreach (string dir in new[] { "AUDIO", "MODELDATA", "UPDATES" })
                Directory.CreateDirectory(Path.Combine(root, dir));
            foreach (var (path, text) in files)
            {
                // Parent folders are created first so that nested entries such as
                // AUDIO/DE/SUB/W2.WAV can be written.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
                File.WriteAllText(Path.Combine(root, path), text);
            }
            return root;
        }

        private static string Model(string type, string linkID) =>
            "<?xml version=\"1.0\"?><model><modelType>" + type + "</modelType><linkID>" + linkID + "</linkID></model>";

        [Fact]
        public void ModelListReadsNumberNameTypeAndLinkId()
        {
            // The files are given out of order and mixed with names that have no number prefix;
            // the expected list shows the models sorted 3, 5, 7, notes.txt and info.xml dropped,
            // the names upper-cased from the file names, " HELI " trimmed, and the 70000 link ID
            // read back empty.
            string root = Drive("drive", ("MODELDATA/7_Heli.xml", Model(" HELI ", "70000")), ("MODELDATA/3_Glider.xml", Model("GLIDER", "1234")),
                ("MODELDATA/5_Plain.xml", "<model/>"), ("MODELDATA/notes.txt", "x"), ("MODELDATA/info.xml", "x"));

            List<ModelFile> models = ModelFile.list(Path.Combine(root, "MODELDATA"));

            Assert.Equal(new[] { "3 GLIDER GLIDER 1234", "5 PLAIN  ", "7 HELI HELI " },
                models.Select(m => m.Number + " " + m.Name + " " + m.ModelType + " " + m.LinkID));
            // 5_Plain has neither element, so its type is null and its link ID empty, which gives
            // the two trailing spaces above.
            Assert.Null(models[1].ModelType); // no <modelType>: the list shows the unknown type
        }

        [Fact]
        public void AnnouncementIndexListsEveryRecordAfterTheFirst()
        {
            string folder = Path.Combine(Drive("drive"), "AUDIO", "EN");
            Directory.CreateDirectory(folder);
            // Three 16-byte records; the second is padded with NULs and the others with spaces.
            File.WriteAllBytes(Path.Combine(folder, "Index226.ndx"), Encoding.ASCII.GetBytes("INTRO.WAV       W0001.WAV\0\0\0\0\0\0\0W0002.WAV       "));

            var index = new global::CockpitSX.util.audio.IndexFile(folder);
            index.load();

            Assert.Equal(3, index.getWaveFileCount()); // the last record too
            // Index 0 and the index past the last record both return an empty name, indexes 1 and
            // 2 give the later records with their padding removed, and the first record's name is
            // never listed.
            Assert.Equal(new[] { "", "W0001.WAV", "W0002.WAV", "" }, Enumerable.Range(0, 4).Select(index.getWaveFilename));
        }

        [Fact]
        public void BackupExportAndImportIntoAnEmptyFolderRestoreModelsAndChosenAudio()
        {
            string device = Drive("device", ("MODELDATA/3_Glider.xml", Model("GLIDER", "12")), ("MODELDATA/7_Heli.xml", Model("HELI", "0")),
                ("AUDIO/DE/W1.WAV", "de"), ("AUDIO/DE/SUB/W2.WAV", "de2"), ("AUDIO/EN/W1.WAV", "en"), ("AUDIO/FR/W1.WAV", "fr"));
            string file = Path.Combine(work, "backup.csxb");

            // The export takes every language so that the import below can choose among all three.
            var export = new CockpitSXBackup(file, device) { CopyAudioGerman = true, CopyAudioEnglish = true, CopyAudioFrench = true };
            Assert.Equal(2, export.getModelCount());
            Assert.True(export.start());

            string empty = Path.Combine(work, "empty");
            Directory.CreateDirectory(empty);
            var import = new CockpitSXBackup(file, empty);
            // scan reads the model list back out of the backup alone, since the empty target has
            // no models, and returns the names upper-cased.
            Assert.Equal(new[] { "3_GLIDER GLIDER", "7_HELI HELI" }, import.scan().Select(m => m.Number + "_" + m.Name + " " + m.ModelType));
            // German counts two files because the file in the SUB subfolder is included.
            Assert.Equal((2, 1, 1), (import.AudioCountDE, import.AudioCountEN, import.AudioCountFR));

            var progress = new List<int>();
            import.ProgressChanged += (s, e) => progress.Add(import.Progress);
            import.CopyAudioGerman = true;
            import.CopyAudioFrench = true;
            Assert.True(import.restore());

            Assert.Equal("IMPORT_SUCCESS", import.Action);
            Assert.Equal(100, progress.Last());
            Assert.Equal(progress.OrderBy(p => p), progress);
            // Restored model files take the upper-cased names, with their content unchanged.
            Assert.Equal(Model("GLIDER", "12"), File.ReadAllText(Path.Combine(empty, "MODELDATA", "3_GLIDER.xml")));
            Assert.Equal(Model("HELI", "0"), File.ReadAllText(Path.Combine(empty, "MODELDATA", "7_HELI.xml")));
            Assert.Equal("de2", File.ReadAllText(Path.Combine(empty, "AUDIO", "DE", "SUB", "W2.WAV")));
            Assert.Equal("fr", File.ReadAllText(Path.Combine(empty, "AUDIO", "FR", "W1.WAV")));
            // English was not chosen for the restore, so no EN folder is created even though the
            // backup holds it.
            Assert.False(Directory.Exists(Path.Combine(empty, "AUDIO", "EN")));
        }

        [Fact]
        public void RestoreReplacesTheModelsAndOnlyTheChosenLanguages()
        {
            string device = Drive("device", ("MODELDATA/1_New.xml", Model("PLANE", "1")), ("AUDIO/EN/NEW.WAV", "new"), ("AUDIO/DE/NEW.WAV", "neu"));
            string file = Path.Combine(work, "backup.csxb");
            Assert.True(new CockpitSXBackup(file, device) { CopyAudioGerman = true, CopyAudioEnglish = true }.start());

            string target = Drive("target", ("MODELDATA/2_Old.xml", Model("HELI", "5")), ("AUDIO/EN/OLD.WAV", "old"), ("AUDIO/DE/ALT.WAV", "alt"));
            var import = new CockpitSXBackup(file, target) { CopyAudioEnglish = true };
            import.scan();
            Assert.True(import.restore());

            // The restore removes 2_Old, which is not in the backup, and replaces the English
            // audio as a whole.
            Assert.Equal(new[] { "1_NEW.xml" }, Directory.GetFiles(Path.Combine(target, "MODELDATA")).Select(Path.GetFileName));
            Assert.Equal(new[] { "NEW.WAV" }, Directory.GetFiles(Path.Combine(target, "AUDIO", "EN")).Select(Path.GetFileName));
            // German was not chosen, so ALT.WAV is kept and NEW.WAV from the backup is not added.
            Assert.Equal(new[] { "ALT.WAV" }, Directory.GetFiles(Path.Combine(target, "AUDIO", "DE")).Select(Path.GetFileName));
        }

        /// <summary>A firmware package zip as app_dir\cockpit_sx\&lt;version&gt;\C3_*K.zip holds it.</summary>
        private string Package(params (string name, string text)[] entries)
        {
            // The package always has this name in the work folder, so each test builds at most
            // one.
            string zip = Path.Combine(work, "C3_9K.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                foreach (var (name, text) in entries)
                    using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                        writer.Write(text);
            return zip;
        }

        [Fact]
        public void FirmwareInstallExtractsThePackageToTheDriveRoot()
        {
            string root = Drive("drive", ("UPDATES/OLD.BIN", "old"), ("AUDIO/DE/W1.WAV", "alt"));
            string zip = Package(("UPDATES/C3_9K.BIN", "firmware"), ("AUDIO/DE/W1.WAV", "neu"), ("LANGUAGE/DE.LNG", "sprache"));

            var progress = new List<int>();
            FirmwarePackage.extract(zip, root, progress.Add);

            // One report per entry as a whole percentage: three entries give 33, 66 and 100.
            Assert.Equal(new[] { 33, 66, 100 }, progress);
            Assert.Equal("firmware", File.ReadAllText(Path.Combine(root, "UPDATES", "C3_9K.BIN")));
            Assert.Equal("neu", File.ReadAllText(Path.Combine(root, "AUDIO", "DE", "W1.WAV")));
            Assert.Equal("sprache", File.ReadAllText(Path.Combine(root, "LANGUAGE", "DE.LNG")));
            // Extraction overwrites matching files, such as W1.WAV, but deletes nothing that the
            // package lacks.
            Assert.True(File.Exists(Path.Combine(root, "UPDATES", "OLD.BIN")));
            // Deleting succeeds only if extract has closed the archive; on Windows an open handle
            // makes File.Delete throw.
            File.Delete(zip); // the package is released
        }

        [Fact]
        public void FirmwareInstallRefusesAnEntryOutsideTheDrive()
        {
            string root = Drive("drive");
            // The second entry climbs out of the drive root with "..".
            string zip = Package(("UPDATES/C3_9K.BIN", "firmware"), ("../drive2/EVIL.BIN", "evil"));

            Assert.Throws<IOException>(() => FirmwarePackage.extract(zip, root, p => { }));
            // No drive2 folder exists afterwards, so nothing was written outside the root before
            // the exception.
            Assert.False(Directory.Exists(Path.Combine(work, "drive2")));
        }

        [Fact]
        public void FinishedInstallWritesDeviceIniThatTheInformationPageReadsBack()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); // as registerTool does
            string root = Drive("drive");
            string firmware = Path.Combine(work, "2.1");
            Directory.CreateDirectory(firmware);
            // The file is written in code page 1252, which needs the provider registered above;
            // the section names differ in case, and the English section has a blank line inside
            // it.
            File.WriteAllText(Path.Combine(firmware, "info.ini"), "[deutsch]\r\nNeue Ansagen f\u00fcr Ger\u00e4te\r\n[ENGLISH]\r\nNew announcements\r\n\r\nfor radios\r\n[french]\r\nNouveau\r\n", Encoding.GetEncoding(1252));

            Assert.Equal("Neue Ansagen f\u00fcr Ger\u00e4te", FirmwarePackage.readInfo(firmware, "deutsch"));
            // "english" finds the "[ENGLISH]" section; the blank line is dropped and the remaining
            // lines are joined with "\n".
            Assert.Equal("New announcements\nfor radios", FirmwarePackage.readInfo(firmware, "english"));
            // A folder without info.ini gives an empty string and does not throw.
            Assert.Equal("", FirmwarePackage.readInfo(Path.Combine(work, "none"), "english"));

            // The options page writes the radio type text from the dictionary; it preselects the radio by these names.
            foreach (string locale in new[] { "deutsch", "english", "french" })
            {
                XDocument dict = XDocument.Load(Path.Combine(StandIn.RepoRoot, "001_CockpitSX", "res", "lang", locale + ".xaml"));
                // The key is the XAML x:Key attribute, so the radio text comes from the real
                // dictionaries in the repository.
                string radio = dict.Root.Elements().Single(e => (string)e.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")) == "FIRMWAREUPDATE_RADIOTYPE_12").Value;
                FirmwarePackage.writeDeviceIni(root, radio, "2.1");
                // For each locale's radio text, the file reads back as the same type and version
                // pair.
                Assert.Equal(new[] { "COCKPIT SX 12", "2.1" }, FirmwarePackage.readDeviceIni(root));
            }
            File.AppendAllText(Path.Combine(root, "Device.ini"), "\r\nextra");
            // A trailing extra line makes the reader reject the file and return null.
            Assert.Null(FirmwarePackage.readDeviceIni(root));
        }
    }
}
