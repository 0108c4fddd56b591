/*
 * Copies a device's data tree at rootDrive into a zip file at backupFileName and writes it back.
 * start archives the MODELDATA model files, the AUDIO language folders chosen by the CopyAudio
 * flags, and DEVICE.INI. scan reads an archive to list its models and count its audio files per
 * language. restore deletes and rewrites the model files and then each chosen language folder; it
 * should follow scan, since its audio progress divides by the counts scan fills. Progress, the
 * current action code and file counters are kept in properties and announced through the three
 * events, raised synchronously on the thread doing the work.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CockpitSX.util
{
    class CockpitSXBackup
    {
        private event EventHandler ActionChangedEvent;
        /// <summary>
        /// Custom accessors subscribe without a lock: they read the current delegate list, build
        /// the combined one, and store it only if no other thread changed the field meanwhile,
        /// otherwise they retry. ProgressChanged and FileCountChanged use the same pattern.
        /// </summary>
        public event EventHandler ActionChanged
        {
            add
            {
                EventHandler eventHandler = this.ActionChangedEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                    // CompareExchange returns the value it found; if that differs from the list
                    // the new value was built from, another subscription raced in and the loop
                    // repeats with the fresh value.
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ActionChangedEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this.ActionChangedEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ActionChangedEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }


        private event EventHandler ProgressChangedEvent;
        public event EventHandler ProgressChanged
        {
            add
            {
                EventHandler eventHandler = this.ProgressChangedEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ProgressChangedEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this.ProgressChangedEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ProgressChangedEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        private event EventHandler FileCountChangedEvent;

        public event EventHandler FileCountChanged
        {
            add
            {
                EventHandler eventHandler = this.FileCountChangedEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.FileCountChangedEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this.FileCountChangedEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.FileCountChangedEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Both paths default to empty; Directory.Exists of an empty string is false, so start and
        /// restore then stop at the drive check.
        /// </summary>
        public CockpitSXBackup(string backupFileName = "", string rootDrive = "")
        {
            this.backupFileName = backupFileName;
            this.rootDrive = rootDrive;
            CopyAudioGerman = false;
            CopyAudioEnglish = false;
            CopyAudioFrench = false;
        }

        /// <summary>
        /// Each check is true only if the language folder AUDIO\&lt;code&gt; exists under
        /// rootDrive; the other two differ only in the code.
        /// </summary>
        public bool isAudioAvailableDE()
        {
            return Directory.Exists(Path.Combine(rootDrive, "AUDIO", "DE"));
        }

        public bool isAudioAvailableEN()
        {
            return Directory.Exists(Path.Combine(rootDrive, "AUDIO", "EN"));
        }

        public bool isAudioAvailableFR()
        {
            return Directory.Exists(Path.Combine(rootDrive, "AUDIO", "FR"));
        }

        /// <summary>
        /// Counts model files under MODELDATA using the same name rule as the backup. Returns 0 when the
        /// folder is missing or any IO error occurs, as exceptions are swallowed.
        /// </summary>
        public int getModelCount()
        {
            int result = 0;

            try
            {
                string dataPath = Path.Combine(rootDrive, "MODELDATA");
                if (Directory.Exists(dataPath))
                {

                    string[] files = Directory.GetFiles(dataPath);
                    Array.Sort(files);

                    foreach (string f in files)
                    {
                        // Upper-casing makes the rule case-insensitive: "12_Glider.xml" counts,
                        // while "readme.xml" does not.
                        string fileName = Path.GetFileName(f).ToUpper();

                        if (fileName.Contains("_") && fileName.EndsWith(".XML"))
                        {
                            result++;
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Writes the archive and returns true only if it was completed. A missing root returns
        /// false with EXPORT_ERROR_DRIVE_NOT_FOUND, and any exception returns false with
        /// EXPORT_FAILED. Progress is 25 before the models and 50 after them, then rises by one
        /// share per chosen language, and ends at 100.
        /// </summary>
        public bool start()
        {
            bool result = false;

            ErrorLogger.writeInfo("COCKPIT SX backup started");

            // Check if path is available
            if (!Directory.Exists(rootDrive))
            {
                // Could not find COCKPIT SX root drive
                setAction("EXPORT_ERROR_DRIVE_NOT_FOUND");
                ErrorLogger.writeInfo("COCKPIT SX drive not found!");
                return false;
            }

            try
            {
                setAction("EXPORT_ACTION_COPY_MODELDATA");
                setProgress(25);

                // Create zip archive
                ErrorLogger.writeInfo("Creating zip archive: " + backupFileName);
                // File.Create replaces any existing file of that name.
                var backupFile = File.Create(backupFileName);
                ZipOutputStream stream = new ZipOutputStream(backupFile);
                // Zip64 extensions are off, so the archive uses the classic format with its 32-bit
                // size limits.
                stream.UseZip64 = UseZip64.Off;

                // Write all model files
                ErrorLogger.writeInfo("Backing up model data: " + Path.Combine(rootDrive, "MODELDATA"));
                string dataPath = Path.Combine(rootDrive, "MODELDATA");
                if (Directory.Exists(dataPath))
                {

                    string[] files = Directory.GetFiles(dataPath);
                    Array.Sort(files);

                    foreach (string f in files)
                    {
                        string fileName = Path.GetFileName(f).ToUpper();

                        // Only files whose upper-cased name is NUMBER_NAME.XML count as model
                        // files, as the model list shows them; the same rule as in getModelCount, so the count
                        // shown beforehand matches what is archived.
                        if (fileName.Contains("_") && fileName.EndsWith(".XML"))
                        {
                            // Entries are named with a backslash and the upper-cased file name;
                            // restore changes only the extension back to lower case, so
                            // "12_Glider.xml" returns as "12_GLIDER.xml".
                            var entry = new ZipEntry("MODELDATA\\" + fileName);
                            // The entry time is the moment of the backup, not the file's own
                            // modification time.
                            entry.DateTime = DateTime.Now;
                            stream.PutNextEntry(entry);

                            // Each model file is read whole into memory and written as one entry.
                            byte[] bytes = File.ReadAllBytes(f);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }

                setProgress(50);

                int filesToCopy = (CopyAudioGerman ? 1 : 0) + (CopyAudioEnglish ? 1 : 0) + (CopyAudioFrench ? 1 : 0);
                int progressAll = 50;
                if (filesToCopy > 0) {
                    // Integer division: three languages get 16 points each, so the blocks end at
                    // 98 and the final step jumps to 100; two languages get 25 each, and one gets
                    // 50.
                    progressAll = 50 / filesToCopy;
                }

                if (CopyAudioGerman)
                {
                    ErrorLogger.writeInfo("Backing up german audio files: " + Path.Combine(rootDrive, "AUDIO", "DE"));
                    // Each language block starts where the previous one ended; with three
                    // languages, DE runs 50-66, EN 66-82 and FR 82-98.
                    int startProgress = Progress;
                    setAction("EXPORT_ACTION_COPY_GERMAN");

                    var germanDirectoryCopy = new DirectoryZIPCopy(Path.Combine(rootDrive, "AUDIO", "DE"), "AUDIO\\DE", stream, true);
                    // The total is taken before copying so the handler can compute each file's
                    // share.
                    int fileCountAll = germanDirectoryCopy.getFileCount();
                    int fileCount = 0;
                    germanDirectoryCopy.FileCopied += (object sender, EventArgs args) =>
                    {
                        fileCount++;
                        // Dividing as a double keeps partial progress; with 200 files, 16 points
                        // and a start of 50, the 50th file gives 50 + (int)(0.25 * 16) = 54.
                        setProgress(startProgress + (int)((fileCount / (double)fileCountAll) * (progressAll)));
                        setFileCountProgress(fileCount, fileCountAll);
                    };

                    germanDirectoryCopy.copy();

                    setProgress(startProgress + progressAll);
                }

                // The English and French blocks repeat the German steps with their own folder,
                // entry prefix and action code.
                if (CopyAudioEnglish)
                {
                    ErrorLogger.writeInfo("Backing up english audio files: " + Path.Combine(rootDrive, "AUDIO", "EN"));
                    int startProgress = Progress;
                    setAction("EXPORT_ACTION_COPY_ENGLISH");

                    var englishDirectoryCopy = new DirectoryZIPCopy(Path.Combine(rootDrive, "AUDIO", "EN"), "AUDIO\\EN", stream, true);
                    int fileCountAll = englishDirectoryCopy.getFileCount();
                    int fileCount = 0;
                    englishDirectoryCopy.FileCopied += (object sender, EventArgs args) =>
                    {
                        fileCount++;
                        setProgress(startProgress + (int)((fileCount / (double)fileCountAll) * (progressAll)));
                        setFileCountProgress(fileCount, fileCountAll);
                    };

                    englishDirectoryCopy.copy();

                    setProgress(startProgress + progressAll);
                }

                if (CopyAudioFrench)
                {
                    ErrorLogger.writeInfo("Backing up french audio files: " + Path.Combine(rootDrive, "AUDIO", "FR"));
                    int startProgress = Progress;
                    setAction("EXPORT_ACTION_COPY_FRENCH");

                    var frenchDirectoryCopy = new DirectoryZIPCopy(Path.Combine(rootDrive, "AUDIO", "FR"), "AUDIO\\FR", stream, true);
                    int fileCountAll = frenchDirectoryCopy.getFileCount();
                    int fileCount = 0;
                    frenchDirectoryCopy.FileCopied += (object sender, EventArgs args) =>
                    {
                        fileCount++;
                        setProgress(startProgress + (int)((fileCount / (double)fileCountAll) * (progressAll)));
                        setFileCountProgress(fileCount, fileCountAll);
                    };

                    frenchDirectoryCopy.copy();

                    setProgress(startProgress + progressAll);
                }

                // DEVICE.INI is stored at the archive root when present; restore's filters select
                // only model and audio entries, so it is not written back.
                if (File.Exists(Path.Combine(rootDrive, "DEVICE.INI")))
                {
                    var entry = new ZipEntry("DEVICE.INI");
                    entry.DateTime = DateTime.Now;
                    stream.PutNextEntry(entry);

                    byte[] bytes = File.ReadAllBytes(Path.Combine(rootDrive, "DEVICE.INI"));
                    stream.Write(bytes, 0, bytes.Length);
                }

                stream.Flush();
                // Close finishes the archive, writing its central directory, and also closes the
                // file stream; without it the zip is not readable.
                stream.Close();

                setProgress(100);
                setAction("EXPORT_SUCCESS");

                result = true;

            }
            catch (System.Exception e)
            {
                setAction("EXPORT_FAILED");
                ErrorLogger.write(e, "Error while COCKPIT SX backup");
            }

            return result;
        }


        /// <summary>
        /// Reads the archive backupFileName once to list its models (MODELDATA*.XML) and count its
        /// audio files per language, so the user can pick what to restore before anything on the
        /// device is touched. The counts are the denominators of restore's per-file progress.
        /// Entry names may use either separator.
        /// </summary>
        public List<ModelFile> scan()
        {
            List<ModelFile> models = new List<ModelFile>();
            AudioCountDE = 0;
            AudioCountEN = 0;
            AudioCountFR = 0;

            // A missing or unreadable archive throws to the caller, since nothing here catches.
            ZipInputStream s = new ZipInputStream(File.OpenRead(backupFileName));

            ZipEntry entry;
            while ((entry = s.GetNextEntry()) != null)
            {
                if (entry.IsFile)
                {
                    // Normalised for matching: "modeldata\12_glider.xml" becomes
                    // "MODELDATA/12_GLIDER.XML".
                    string fn = entry.Name.ToUpper().Replace('\\', '/');
                    if (fn.StartsWith("MODELDATA") && fn.EndsWith(".XML"))
                    {
                        // s.Length is the current entry's uncompressed size. GetBuffer returns the
                        // whole backing array, which may be longer than the data, so it is cut to
                        // that size; for example, a 3000-byte entry in a 4096-byte buffer keeps
                        // 3000 bytes.
                        int size = (int)s.Length;
                        MemoryStream ms = new MemoryStream();
                        s.CopyTo(ms);
                        ms.Flush();
                        byte[] ms_data = ms.GetBuffer();
                        if (ms_data.Length > size)
                        {
                            ms_data = ms_data.Take(size).ToArray();
                        }

                        // The name is expected as "NUMBER_NAME.XML"; with no underscore,
                        // Substring throws and the caller drops the whole listing.
                        fn = System.IO.Path.GetFileName(fn);
                        ModelFile model = ModelFile.fromName(fn);
                        // Decoded with Encoding.Default, the system's default code page.
                        model.read(System.Text.Encoding.Default.GetString(ms_data));
                        // Filename keeps the upper-cased name, for example "12_GLIDER.XML".
                        model.Filename = fn;
                        models.Add(model);
                    }
                    // Counted by path prefix only; for example, "AUDIO/DE/0001.WAV" adds one to
                    // AudioCountDE.
                    if (fn.StartsWith("AUDIO/DE"))
                    {
                        AudioCountDE++;
                    }
                    if (fn.StartsWith("AUDIO/EN"))
                    {
                        AudioCountEN++;
                    }
                    if (fn.StartsWith("AUDIO/FR"))
                    {
                        AudioCountFR++;
                    }
                }
            }
            s.Close();
            return models;
        }

        /// <summary>
        /// Restores the archive backupFileName to rootDrive: the device's model files are replaced
        /// by the archive's, then each chosen language folder by its audio files. Progress is 25
        /// after the delete, 50 after the models, then audio shares, and 100 on success. Returns
        /// true only when everything was written.
        /// </summary>
        public bool restore()
        {
            if (!Directory.Exists(rootDrive))
            {
                setAction("EXPORT_ERROR_DRIVE_NOT_FOUND");
                return false;
            }

            try
            {
                try
                {
                    // Any failure of the unlock is ignored and the restore goes on.
                    DeviceUnlock.unlockDir(System.IO.Path.Combine(rootDrive, "MODELDATA"));
                }
                catch { }

                setAction("IMPORT_ACTION_DELETE_MODELDATA");

                string path = Path.Combine(rootDrive, "MODELDATA");
                try
                {
                    // Every file in MODELDATA is deleted, not only those matching the model name
                    // rule. A file that cannot be deleted, or a missing folder, is skipped
                    // silently.
                    String[] files = Directory.GetFiles(path);
                    foreach (string file in files)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch { }
                    }
                }
                catch { }

                setProgress(25);

                setAction("IMPORT_ACTION_COPY_MODELDATA");

                // take sees the normalised name and rename sees the raw one, so
                // "MODELDATA\12_GLIDER.XML" is written as "MODELDATA\12_GLIDER.xml". No per-file
                // callback is passed.
                unzip(filename => filename.Contains("_") && filename.EndsWith(".XML"),
                    filename => filename.Substring(0, filename.Length - 4) + ".xml", null);

                setProgress(50);

                int parts = (CopyAudioGerman ? 1 : 0) + (CopyAudioEnglish ? 1 : 0) + (CopyAudioFrench ? 1 : 0);
                int oneStep = 50;
                if (parts > 0)
                {
                    // Same split as in start; for example, two languages get 25 each.
                    oneStep = 50 / parts;
                }

                // Counts come from the last scan of this archive.
                if (CopyAudioGerman)
                    restoreAudio("DE", "GERMAN", AudioCountDE, oneStep);
                if (CopyAudioEnglish)
                    restoreAudio("EN", "ENGLISH", AudioCountEN, oneStep);
                if (CopyAudioFrench)
                    restoreAudio("FR", "FRENCH", AudioCountFR, oneStep);

                setProgress(100);
                setAction("IMPORT_SUCCESS");
                return true;
            }
            catch (Exception e)
            {
                // Whatever was deleted or written before the exception stays as it is.
                setAction("IMPORT_FAILED");
                ErrorLogger.write(e, "Error while COCKPIT SX restore");
                return false;
            }
        }

        /// <summary>
        /// Replaces AUDIO\&lt;language&gt; by the archive's entries for it. Each language's progress
        /// starts from the value reached so far, so the blocks stack regardless of which are
        /// selected.
        /// </summary>
        private void restoreAudio(string language, string name, int count, int oneStep)
        {
            int current = Progress;

            setAction("IMPORT_ACTION_DELETE_" + name);
            string path = Path.Combine(rootDrive, "AUDIO", language);
            // The language folder is removed with all its contents and recreated empty, so only
            // the archive's files remain; an exception here propagates to restore.
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);

            setAction("IMPORT_ACTION_COPY_" + name);

            int part = 0;
            // Matches the normalised prefix and keeps the raw entry name, so "AUDIO\DE\0001.WAV"
            // is written to rootDrive\AUDIO\DE\0001.WAV.
            unzip(filename => filename.StartsWith("AUDIO/" + language), null, () =>
            {
                part++;
                // Example: with current 50, count 200 and oneStep 25, file 100 gives 50 +
                // (int)(0.5 * 25) = 62.
                setProgress(current + (int)((double)part / (double)count * oneStep));
                setFileCountProgress(part, count);
            });

            // Ends the block at exactly its share, whatever the per-file steps reached.
            setProgress(current + oneStep);
        }

        /// <summary>
        /// Writes each file entry whose upper-cased name (with '/' separators) take accepts to
        /// rootDrive, under the name rename gives, if any. Entries whose path resolves outside the
        /// device root are skipped and never written.
        /// </summary>
        private void unzip(Func<string, bool> take, Func<string, string> rename, Action written)
        {
            ZipInputStream s = new ZipInputStream(File.OpenRead(backupFileName));

            ZipEntry entry;
            while ((entry = s.GetNextEntry()) != null)
            {
                // take gets the upper-cased name with '/' separators, while rename and the output
                // path use the raw entry name.
                if (entry.IsFile && take(entry.Name.ToUpper().Replace('\\', '/')))
                {
                    string filename = rename != null ? rename(entry.Name) : entry.Name;
                    int size = (int)s.Length;

                    // Path.Combine returns the entry name alone when it is rooted, and GetFullPath
                    // in isInsideRoot resolves '..' segments, so both kinds of name fail the
                    // check.
                    string localfilename = System.IO.Path.Combine(rootDrive, filename);
                    if (!isInsideRoot(rootDrive, localfilename))
                    {
                        // The skipped entry's data is left unread; GetNextEntry moves past it.
                        continue;
                    }
                    MemoryStream ms = new MemoryStream();
                    s.CopyTo(ms);
                    ms.Flush();
                    // Creates missing parent folders, for example MODELDATA on a device that has
                    // none.
                    Directory.CreateDirectory(Path.GetDirectoryName(localfilename));
                    byte[] ms_data = ms.GetBuffer();
                    // Same trim to the entry size as in scan.
                    if (ms_data.Length > size)
                    {
                        ms_data = ms_data.Take(size).ToArray();
                    }
                    File.WriteAllBytes(localfilename, ms_data);
                    ms.Close();

                    // Called once per written file and never for skipped entries, so
                    // restoreAudio's file count can stay below its total.
                    if (written != null)
                        written();
                }
            }

            s.Close();
        }

        /// <summary>
        /// Compares full paths by an ordinal, case-insensitive prefix; the separator appended to
        /// the root keeps a sibling from matching. For example, root "E:\DEV" accepts
        /// "E:\DEV\A.XML" but not "E:\DEVICE\A.XML".
        /// </summary>
        private static bool isInsideRoot(string root, string localfilename)
        {
            string basePath = Path.GetFullPath(root);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(localfilename);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Audio files per language in the archive, counted by scan.
        /// </summary>
        public int AudioCountDE { get; set; }
        public int AudioCountEN { get; set; }
        public int AudioCountFR { get; set; }

        /// <summary>
        /// Percentage from 0 to 100, changed only through setProgress.
        /// </summary>
        public int Progress { get; set; }
        /// <summary>
        /// Holds the action code last passed to setAction, such as "EXPORT_SUCCESS".
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// Total files and the 1-based index of the current one within the running audio block.
        /// </summary>
        public int FileCount { get; set; }
        public int FileIndex { get; set; }

        /// <summary>
        /// Language choices for start and restore; all are false after construction.
        /// </summary>
        public bool CopyAudioGerman { get; set; }
        public bool CopyAudioEnglish { get; set; }
        public bool CopyAudioFrench { get; set; }

        public string backupFileName { get; set; }
        public string rootDrive { get; set; }

        /// <summary>
        /// The property is set before the event fires so handlers read the new value; setProgress
        /// and setFileCountProgress follow the same order.
        /// </summary>
        void setAction(string text)
        {
            Action = text;

            if (ActionChangedEvent != null)
                ActionChangedEvent(this, EventArgs.Empty);
        }

        void setProgress(int progress)
        {
            Progress = progress;

            if (ProgressChangedEvent != null)
                ProgressChangedEvent(this, EventArgs.Empty);
        }

        void setFileCountProgress(int fileIndex, int fileCount)
        {
            FileCount = fileCount;
            FileIndex = fileIndex;

            if (FileCountChangedEvent != null)
                FileCountChangedEvent(this, EventArgs.Empty);
        }
    }
}
