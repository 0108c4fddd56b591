/*
 * Writes a zip backup of a device drive. It stores the PTX*.MDL model files from DATA, the DE, EN
 * and FR audio folders for each language the caller selects, and DEVICE.INI from the root. The
 * caller sets rootDrive, backupFileName and the audio flags and subscribes to the three events,
 * then calls start. start runs synchronously on the calling thread and reports through Action,
 * Progress and FileIndex/FileCount, raising the matching event right after each update. Progress
 * goes to 25, then 50 after the model data, then spreads the rest over the selected languages, and
 * ends at 100.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;

namespace ProfiTX.util
{
    /// <summary>
    /// Holds the paths and options for one backup run, plus the progress state that the events
    /// announce.
    /// </summary>
    class ProfiTXBackup
    {
        /// <summary>
        /// Backing delegate for ActionChanged; only setAction invokes it.
        /// </summary>
        private event EventHandler ActionChangedEvent;
        public event EventHandler ActionChanged
        {
            // Lock-free subscribe: combines the handler with the delegate last read and stores the
            // result only if the field still holds that delegate. Otherwise it retries with the
            // newer value, so two threads subscribing at once cannot drop each other's handler.
            add
            {
                EventHandler eventHandler = this.ActionChangedEvent;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ActionChangedEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            // Same compare-exchange retry loop using Delegate.Remove; removing a handler that was
            // never added leaves the list as it was.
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


        /// <summary>
        /// Backing delegate for ProgressChanged; only setProgress invokes it.
        /// </summary>
        private event EventHandler ProgressChangedEvent;
        public event EventHandler ProgressChanged
        {
            // Same lock-free combine loop as ActionChanged.add.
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
            // Same lock-free remove loop as ActionChanged.remove.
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

        /// <summary>
        /// Backing delegate for FileCountChanged, raised per audio file through
        /// setFileCountProgress.
        /// </summary>
        private event EventHandler FileCountChangedEvent;

        public event EventHandler FileCountChanged
        {
            // Same lock-free combine loop as ActionChanged.add.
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
            // Same lock-free remove loop as ActionChanged.remove.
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
        /// All audio flags start off, so start backs up only model data and DEVICE.INI unless the
        /// caller enables languages.
        /// </summary>
        public ProfiTXBackup(string backupFileName = "", string rootDrive = "")
        {
            this.backupFileName = backupFileName;
            this.rootDrive = rootDrive;
            CopyAudioGerman = false;
            CopyAudioEnglish = false;
            CopyAudioFrench = false;
        }

        /// <summary>
        /// start does not consult these checks; enabling a language flag is entirely up to the
        /// caller.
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
        /// Uses the same case-insensitive PTX prefix and .MDL suffix filter as start, so the count
        /// matches the model entries start writes; for example "ptx01.mdl" counts. Any exception is
        /// swallowed and the count reached so far is returned.
        /// </summary>
        public int getModelCount()
        {
            int result = 0;

            try
            {
                string dataPath = Path.Combine(rootDrive, "DATA");
                if (Directory.Exists(dataPath))
                {

                    string[] files = Directory.GetFiles(dataPath);
                    Array.Sort(files);

                    foreach (string f in files)
                    {
                        string fileName = Path.GetFileName(f).ToUpper();

                        if (fileName.StartsWith("PTX") && fileName.EndsWith(".MDL"))
                        {
                            result++;
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        public bool start()
        {
            bool result = false;

            ErrorLogger.writeInfo("Profi TX backup started");

            // Check if path is available
            if (!Directory.Exists(rootDrive))
            {
                // Could not find Profi TX root drive
                setAction("EXPORT_ERROR_DRIVE_NOT_FOUND");
                ErrorLogger.writeInfo("Profi TX drive not found!");
                return false;
            }

            try
            {
                setAction("EXPORT_ACTION_COPY_MODELDATA");
                setProgress(25);

                // Create zip archive
                ErrorLogger.writeInfo("Creating zip archive: " + backupFileName);
                // File.Create truncates any existing file of that name.
                var backupFile = File.Create(backupFileName);
                ZipOutputStream stream = new ZipOutputStream(backupFile);
                // With Zip64 off, the archive stays within the classic zip format limits.
                stream.UseZip64 = UseZip64.Off;

                // Write all model files
                ErrorLogger.writeInfo("Backing up model data: " + Path.Combine(rootDrive, "DATA"));
                string dataPath = Path.Combine(rootDrive, "DATA");
                if (Directory.Exists(dataPath))
                {

                    string[] files = Directory.GetFiles(dataPath);
                    // Sorting makes the model entries appear in name order inside the archive.
                    Array.Sort(files);

                    foreach (string f in files)
                    {
                        string fileName = Path.GetFileName(f).ToUpper();

                        if (fileName.StartsWith("PTX") && fileName.EndsWith(".MDL"))
                        {
                            // The stored name is upper-cased under a DATA folder; for example
                            // "ptx01.mdl" becomes "DATA\PTX01.MDL".
                            var entry = new ZipEntry("DATA\\" + fileName);
                            // Entries are stamped with the backup time, not the source file's
                            // modification time.
                            entry.DateTime = DateTime.Now;
                            stream.PutNextEntry(entry);

                            // Each model file is read fully into memory before it is written to
                            // the entry.
                            byte[] bytes = File.ReadAllBytes(f);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }

                setProgress(50);

                // The 50 points left are split evenly by integer division. With two languages,
                // progressAll is 25, so German runs 50 to 75 and English 75 to 100. With three it
                // is 16, reaching 98 before the final setProgress(100).
                int filesToCopy = (CopyAudioGerman ? 1 : 0) + (CopyAudioEnglish ? 1 : 0) + (CopyAudioFrench ? 1 : 0);
                int progressAll = 50;
                if (filesToCopy > 0) {
                    progressAll = 50 / filesToCopy;
                }

                if (CopyAudioGerman)
                {
                    ErrorLogger.writeInfo("Backing up german audio files: " + Path.Combine(rootDrive, "AUDIO", "DE"));
                    // Taking the start from Progress makes each language's window begin where the
                    // previous one ended.
                    int startProgress = Progress;
                    setAction("EXPORT_ACTION_COPY_GERMAN");

                    var germanDirectoryCopy = new DirectoryZIPCopy(Path.Combine(rootDrive, "AUDIO", "DE"), "AUDIO\\DE", stream, true);
                    int fileCountAll = germanDirectoryCopy.getFileCount();
                    int fileCount = 0;
                    // Fires once per copied file. For example, with 40 files and progressAll 25,
                    // after 10 files Progress is 50 + (int)(0.25 * 25) = 56. The double cast keeps
                    // the fraction from truncating to zero.
                    germanDirectoryCopy.FileCopied += (object sender, EventArgs args) =>
                    {
                        fileCount++;
                        setProgress(startProgress + (int)((fileCount / (double)fileCountAll) * (progressAll)));
                        setFileCountProgress(fileCount, fileCountAll);
                    };

                    germanDirectoryCopy.copy();

                    // Pins the window's end explicitly, so progress is exact even when no file
                    // events fire.
                    setProgress(startProgress + progressAll);
                }

                if (CopyAudioEnglish)
                {
                    ErrorLogger.writeInfo("Backing up english audio files: " + Path.Combine(rootDrive, "AUDIO", "EN"));
                    // Same windowed progress scheme as the German block.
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
                    // Same windowed progress scheme as the German block.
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

                // DEVICE.INI is optional and goes last, at the archive root, with no folder
                // prefix.
                if (File.Exists(Path.Combine(rootDrive, "DEVICE.INI")))
                {
                    var entry = new ZipEntry("DEVICE.INI");
                    entry.DateTime = DateTime.Now;
                    stream.PutNextEntry(entry);

                    byte[] bytes = File.ReadAllBytes(Path.Combine(rootDrive, "DEVICE.INI"));
                    stream.Write(bytes, 0, bytes.Length);
                }

                stream.Flush();
                // Close writes the zip central directory and closes the underlying file stream;
                // without it the archive cannot be read.
                stream.Close();

                setProgress(100);
                setAction("EXPORT_SUCCESS");

                result = true;

            }
            catch (System.Exception e)
            {
                setAction("EXPORT_FAILED");
                // Any exception in the copy path lands here, so result stays false and Action
                // reports the failure.
                ErrorLogger.write(e, "Error while PROFI TX backup");
            }

            return result;
        }


        /// <summary>
        /// Percentage from 0 to 100, set only through setProgress.
        /// </summary>
        public int Progress { get; set; }
        public string Action { get; set; }
        /// <summary>
        /// Total number of files counted in the language folder currently being copied.
        /// </summary>
        public int FileCount { get; set; }
        /// <summary>
        /// Number of files copied so far in the current language; it resets per language.
        /// </summary>
        public int FileIndex { get; set; }

        /// <summary>
        /// Read only by start; each enabled flag gets an equal share of the last half of progress.
        /// </summary>
        public bool CopyAudioGerman { get; set; }
        public bool CopyAudioEnglish { get; set; }
        public bool CopyAudioFrench { get; set; }

        public string backupFileName { get; set; }
        public string rootDrive { get; set; }

        /// <summary>
        /// The property is updated before the event fires, so handlers reading Action see the new
        /// value.
        /// </summary>
        void setAction(string text)
        {
            Action = text;

            if (ActionChangedEvent != null)
                ActionChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers run synchronously, so a slow subscriber delays the backup itself.
        /// </summary>
        void setProgress(int progress)
        {
            Progress = progress;

            if (ProgressChangedEvent != null)
                ProgressChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Argument order is index then total; both properties are set before FileCountChanged
        /// fires.
        /// </summary>
        void setFileCountProgress(int fileIndex, int fileCount)
        {
            FileCount = fileCount;
            FileIndex = fileIndex;

            if (FileCountChangedEvent != null)
                FileCountChangedEvent(this, EventArgs.Empty);
        }
    }
}
