/*
 * Restores a backup ZIP onto the transmitter drive through repeated passes over the archive. scan
 * reads it once to list the model files and count the audio entries per language. Those counts set
 * the totals for audio progress, so scan runs before restore. restore then empties and refills
 * DATA from the model entries and, for each language the caller selected, empties and refills that
 * folder under AUDIO, reopening the archive for each pass. Every entry is read fully into memory,
 * its path is checked to stay under the drive root, and it is written through a helper that
 * retries once after clearing the file's attributes.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProfiTX.util
{
    /// <summary>
    /// Reads a backup written by ProfiTXBackup and writes it back to the transmitter drive, for
    /// the import page. Entry names are compared with '/', whether the archive stores '/'
    /// (SharpZipLib 1.4.2) or '\' (older backups). Action is a resource key, ActionDetail the
    /// "(n/total)" that follows it.
    /// </summary>
    class ProfiTXRestore
    {
        public event EventHandler ActionChanged;
        public event EventHandler ProgressChanged;

        public ProfiTXRestore(string backupFileName, string rootDrive)
        {
            this.backupFileName = backupFileName;
            this.rootDrive = rootDrive;
        }

        /// <summary>
        /// Lists the model files (file name and content) and counts the audio files per language.
        /// Throws when the archive cannot be read.
        /// </summary>
        public List<KeyValuePair<string, ProfiTXModelfile>> scan()
        {
            List<KeyValuePair<string, ProfiTXModelfile>> models = new List<KeyValuePair<string, ProfiTXModelfile>>();
            // The counters are reset on each scan, so scanning a second backup does not add to the
            // first.
            containsGerman = 0;
            containsEnglish = 0;
            containsFrench = 0;
            ZipInputStream z;
            z = new ZipInputStream(File.OpenRead(backupFileName));
            ZipEntry entry;
            while ((entry = z.GetNextEntry()) != null)
            {
                if (entry.IsFile)
                {
                    // Entry names are upper-cased only for comparison; restore uses the original
                    // case for the file it writes.
                    string filename = entry.Name.Replace('\\', '/').ToUpper();
                    if (filename.StartsWith("DATA") && filename.EndsWith(".MDL"))
                    {
                        // ZipInputStream.Length is the current entry's uncompressed size, read
                        // before the data is copied out.
                        int size = (int)z.Length;
                        MemoryStream dest = new MemoryStream();
                        z.CopyTo(dest);
                        dest.Flush();
                        // GetBuffer returns the whole internal array, which is usually larger than
                        // the bytes written. For example, a 1000-byte entry may sit in a 1024-byte
                        // buffer, and Take keeps the first 1000 bytes.
                        byte[] data = dest.GetBuffer();
                        if (data.Length > size)
                        {
                            data = data.Take(size).ToArray();
                        }
                        ProfiTXModelfile model = new ProfiTXModelfile(data);
                        // The key is the file name alone, so "DATA/SUB/M1.MDL" becomes "M1.MDL".
                        models.Add(new KeyValuePair<string, ProfiTXModelfile>(Path.GetFileName(filename), model));
                    }
                    // Counts every file under the language folder, whatever its extension.
                    // restoreAudio measures its progress against the same set of entries.
                    if (filename.StartsWith("AUDIO/DE"))
                    {
                        containsGerman++;
                    }
                    if (filename.StartsWith("AUDIO/EN"))
                    {
                        containsEnglish++;
                    }
                    if (filename.StartsWith("AUDIO/FR"))
                    {
                        containsFrench++;
                    }
                }
            }
            z.Close();
            return models;
        }

        /// <summary>
        /// Replaces the device contents in this order: model data takes 0–50 %, and the chosen
        /// audio languages share the remaining 50 %. Each target directory is deleted before its
        /// files are copied, so an interruption leaves that directory partly filled. Throws on
        /// failure.
        /// </summary>
        public void restore()
        {
            try
            {
                // A failed unlock is ignored; the deletes and writes that follow report their own
                // errors.
                DeviceUnlock.unlockDir(rootDrive);
            }
            catch
            { }

            // delete all model-files
            setAction("IMPORT_ACTION_DELETE_MODELDATA");
            string destDirectory = Path.Combine(rootDrive, "DATA");
            // The whole DATA folder is deleted, including files that are not model files, before
            // any model is written.
            if (Directory.Exists(destDirectory))
                Directory.Delete(destDirectory, true);
            Directory.CreateDirectory(destDirectory);
            setProgress(25);

            // copy all model-files
            setAction("IMPORT_ACTION_COPY_MODELDATA");
            ZipInputStream z;
            z = new ZipInputStream(File.OpenRead(backupFileName));
            ZipEntry entry;
            while ((entry = z.GetNextEntry()) != null)
            {
                if (entry.IsFile)
                {
                    string filename = entry.Name.Replace('\\', '/').ToUpper();
                    if (filename.StartsWith("DATA") && filename.EndsWith(".MDL"))
                    {
                        int size = (int)z.Length;
                        // The original-case name is resolved. An entry that would land outside the
                        // drive root returns null and is skipped, and GetNextEntry then moves past
                        // its unread data.
                        string destFilename = resolveDestination(rootDrive, entry.Name.Replace('\\', '/'));
                        if (destFilename == null)
                        {
                            continue;
                        }
                        MemoryStream dest = new MemoryStream();
                        z.CopyTo(dest);
                        dest.Flush();
                        // Entries may sit in subfolders of DATA, which are created here because
                        // only DATA itself was recreated.
                        Directory.CreateDirectory(Path.GetDirectoryName(destFilename));
                        byte[] data = dest.GetBuffer();
                        if (data.Length > size)
                        {
                            data = data.Take(size).ToArray();
                        }
                        this.writeModelFile(destFilename, data);
                        dest.Close();
                    }
                }
            }
            z.Close();
            setProgress(50);

            // copy audio-files
            int count = (copyAudioGerman ? 1 : 0) + (copyAudioEnglish ? 1 : 0) + (copyAudioFrench ? 1 : 0);
            int oneStepPercent = 50;
            if (count > 0)
            {
                // One language gets 50, two get 25 each, and three get 16 each; the final
                // setProgress(100) covers the remainder.
                oneStepPercent = 50 / count;
            }
            if (copyAudioGerman)
                restoreAudio("DE", "GERMAN", containsGerman, oneStepPercent);
            if (copyAudioEnglish)
                restoreAudio("EN", "ENGLISH", containsEnglish, oneStepPercent);
            if (copyAudioFrench)
                restoreAudio("FR", "FRENCH", containsFrench, oneStepPercent);

            setProgress(100);
            setAction("IMPORT_SUCCESS");
        }

        /// <summary>
        /// Replaces the language's folder under AUDIO by the archive's entries for it; name is
        /// the language in the action keys, contained its file count from scan.
        /// </summary>
        private void restoreAudio(string language, string name, int contained, int oneStepPercent)
        {
            // The progress at entry is this language's base; each written file adds its part of
            // oneStepPercent on top.
            int oldProgress = getProgress();
            int count = 0;
            setAction("IMPORT_ACTION_DELETE_" + name);
            string destDirectory = Path.Combine(rootDrive, "AUDIO", language);
            if (Directory.Exists(destDirectory))
                Directory.Delete(destDirectory, true);
            // The language folder is emptied before the archive is opened, so a backup that cannot
            // be read leaves the folder empty.
            Directory.CreateDirectory(destDirectory);
            setAction("IMPORT_ACTION_COPY_" + name);
            ZipInputStream z;
            z = new ZipInputStream(File.OpenRead(backupFileName));
            ZipEntry entry;
            while ((entry = z.GetNextEntry()) != null)
            {
                if (entry.IsFile)
                {
                    string filename = entry.Name.Replace('\\', '/').ToUpper();
                    // For example, language "DE" matches entries under "AUDIO/DE".
                    if (filename.StartsWith("AUDIO/" + language))
                    {
                        int size = (int)z.Length;
                        string destFilename = resolveDestination(rootDrive, entry.Name.Replace('\\', '/'));
                        if (destFilename == null)
                        {
                            continue;
                        }
                        MemoryStream dest = new MemoryStream();
                        z.CopyTo(dest);
                        dest.Flush();
                        Directory.CreateDirectory(Path.GetDirectoryName(destFilename));
                        byte[] data = dest.GetBuffer();
                        if (data.Length > size)
                        {
                            data = data.Take(size).ToArray();
                        }
                        this.writeAudioFile(destFilename, data);
                        dest.Close();
                        count++;
                        // For example, with base 50, share 25 and contained 40, the 10th file
                        // gives 50 + (int)(10/40 × 25) = 56.
                        setProgress(oldProgress + (int)((double)count / (double)contained * (double)oneStepPercent));
                        setAction("IMPORT_ACTION_COPY_" + name, " (" + count + "/" + contained + ")");
                    }
                }
            }
            z.Close();
            // Sets the exact end of the share, since truncation per file can fall short of it.
            setProgress(oldProgress + oneStepPercent);
        }

        private void writeAudioFile(string filename, byte[] buffer)
        {
            // Workaround, da beim Kopiervorgang per WriteAllBytes gelegentlich ein UnauthorizedAccessException auftritt.
            // Reset the file-attribute and retry the file-copy-command.
            if (filename.ToUpper().EndsWith(".WAV") || filename.ToUpper().EndsWith(".NDX"))
            {
                try
                {
                    File.WriteAllBytes(filename, buffer);
                }
                catch (Exception e)
                {
                    List<String> errorHints = new List<string>();
                    errorHints.Add("writeAudioFile");
                    errorHints.Add("File: " + filename);
                    FileInfo info = new FileInfo(filename);
                    // On failure, a target file that exists has its attributes cleared, is deleted
                    // and is written again. An error during that retry propagates uncaught.
                    if (info.Exists)
                    {
                        // The attributes are logged before they are reset, so the log shows the
                        // state that blocked the first write.
                        errorHints.Add("Attributes: " + info.Attributes.ToString());
                        // ggf. das File-Attribute auf normal setzen, dann wird ggf. nachfolgend der Dateicopy-Vorgang erfolgreich
                        info.Attributes = FileAttributes.Normal;
                        File.Delete(filename);
                        File.WriteAllBytes(filename, buffer);
                        // The retry is logged only after the second write has returned, and it is
                        // recorded as an error entry.
                        errorHints.Add("File copy with attribute-reset and retry was successful");
                        ErrorLogger.writeError(errorHints.ToArray());
                    }
                    else
                    {
                        errorHints.Add("File does not exist on target drive");
                        ErrorLogger.writeError(errorHints.ToArray());
                        // With no file on the drive there are no attributes to reset, so the
                        // original exception is passed on after logging.
                        throw e;
                    }
                        
                }
            }
        }

        private void writeModelFile(string filename, byte[] buffer)
        {
            // Workaround, da beim Kopiervorgang per WriteAllBytes gelegentlich ein UnauthorizedAccessException auftritt.
            // Reset the file-attribute and retry the file-copy-command.
            if (filename.ToUpper().EndsWith(".MDL"))
            {
                try
                {
                    File.WriteAllBytes(filename, buffer);
                }
                catch (Exception e)
                {
                    List<String> errorHints = new List<string>();
                    errorHints.Add("writeModelFile");
                    errorHints.Add("File: " + filename);
                    FileInfo info = new FileInfo(filename);
                    if (info.Exists)
                    {
                        errorHints.Add("Attributes: " + info.Attributes.ToString());
                        // ggf. das File-Attribute auf normal setzen, dann wird ggf. nachfolgend der Dateicopy-Vorgang erfolgreich
                        info.Attributes = FileAttributes.Normal; 
                        File.Delete(filename); 
                        File.WriteAllBytes(filename, buffer);
                        errorHints.Add("File copy with attribute-reset and retry was successful");
                        ErrorLogger.writeError(errorHints.ToArray());
                    }
                    else
                    {
                        errorHints.Add("File does not exist on target drive");
                        ErrorLogger.writeError(errorHints.ToArray());
                        throw e;
                    }

                }
            }
        }

        /// <summary>
        /// Returns the absolute target path of a ZIP entry under rootDirectory, or null when the
        /// entry resolves outside it. The root gets a trailing separator first, so root "E:\TX"
        /// does not accept "E:\TX2\..." as inside it. With root "E:\TX", "DATA/M1.MDL" gives
        /// "E:\TX\DATA\M1.MDL", while "../X" resolves to "E:\X" and gives null.
        /// </summary>
        private static string resolveDestination(string rootDirectory, string entryName)
        {
            string root = Path.GetFullPath(rootDirectory);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, entryName));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return fullPath;
        }

        /// <summary>
        /// Number of audio entries per language found by the last scan; each is zero until scan
        /// runs.
        /// </summary>
        public int containsGerman { get; private set; }
        public int containsEnglish { get; private set; }
        public int containsFrench { get; private set; }
        /// <summary>
        /// Set by the caller before restore to choose which language folders are replaced.
        /// </summary>
        public bool copyAudioGerman { get; set; }
        public bool copyAudioEnglish { get; set; }
        public bool copyAudioFrench { get; set; }
        public int Progress { get; private set; }
        public string Action { get; private set; }
        public string ActionDetail { get; private set; }
        private string backupFileName;
        private string rootDrive;

        private void setProgress(int progress)
        {
            Progress = progress;
            if (ProgressChanged != null)
                ProgressChanged(this, EventArgs.Empty);
        }

        private int getProgress()
        {
            return Progress;
        }

        private void setAction(string key, string detail = "")
        {
            Action = key;
            ActionDetail = detail;
            if (ActionChanged != null)
                ActionChanged(this, EventArgs.Empty);
        }
    }
}
