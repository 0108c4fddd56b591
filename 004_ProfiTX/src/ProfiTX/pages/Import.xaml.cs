namespace ProfiTX.pages
{
    using ICSharpCode.SharpZipLib.Zip;
    using Microsoft.Win32;
    using ProfiTX.component;
    using ProfiTX.util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for Import.xaml
    /// </summary>
    public partial class Import : UserControl
    {
        private int progress;
        private int modelCount;
        private int containsGerman;
        private int containsEnglish;
        private int containsFrench;
        private bool copyAudioGerman;
        private bool copyAudioEnglish;
        private bool copyAudioFrench;
        private string backupFileName;

        public Import()
        {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

            btnInstall.IsEnabled = false;
            lblFilename.Content = "";
            lblModelCount.Content = "";
            cbGerman.IsChecked = false;
            cbEnglish.IsChecked = false;
            cbFrench.IsChecked = false;
            cbGerman.IsEnabled = false;
            cbEnglish.IsEnabled = false;
            cbFrench.IsEnabled = false;
            modelListLabel.Visibility = Visibility.Hidden;
            modelList.Visibility = Visibility.Hidden;
            gridProgress.Visibility = Visibility.Hidden;
            lblResult.Content = "";
        }

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = (string)this.FindResource("IMPORT_TITLE");
            openFileDialog.InitialDirectory = ProfiTXInterface.userDataPath;
            openFileDialog.Filter = (string)this.FindResource("PROFITX_BACKUP") + " (*.ptxb)|*.ptxb";
            lblFilename.Content = "";
            lblModelCount.Content = "";
            cbGerman.IsChecked = false;
            cbEnglish.IsChecked = false;
            cbFrench.IsChecked = false;
            cbGerman.IsEnabled = false;
            cbEnglish.IsEnabled = false;
            cbFrench.IsEnabled = false;
            modelListLabel.Visibility = Visibility.Hidden;
            modelList.Visibility = Visibility.Hidden;
            gridProgress.Visibility = Visibility.Hidden;
            lblResult.Content = "";

            if (openFileDialog.ShowDialog() == true)
            {
                cbGerman.IsChecked = false;
                cbEnglish.IsChecked = false;
                cbFrench.IsChecked = false;
                cbGerman.IsEnabled = false;
                cbEnglish.IsEnabled = false;
                cbFrench.IsEnabled = false;
                btnInstall.IsEnabled = false;

                modelCount = 0;
                containsGerman = 0;
                containsEnglish = 0;
                containsFrench = 0;
                // Clears the models listed from a previously opened archive before the new one is
                // scanned.
                while (modelList.Children.Count > 0)
                {
                    modelList.Children.RemoveAt(0);
                }

                // Any failure while reading or parsing the archive is swallowed. In that case the
                // install button stays disabled, so a broken file cannot be restored.
                try
                {
                    backupFileName = openFileDialog.FileName;
                    ZipInputStream z;
                    z = new ZipInputStream(File.OpenRead(backupFileName));
                    ZipEntry entry;
                    while ((entry = z.GetNextEntry()) != null)
                    {
                        if (entry.IsFile)
                        {
                            string filename = entry.Name.ToUpper();
                            // The test runs on the full entry path, so only ".MDL" files whose
                            // path starts with DATA are listed. The file name is shortened only
                            // after the test.
                            if (filename.StartsWith("DATA") && filename.EndsWith(".MDL"))
                            {
                                modelCount++;
                                // This is the uncompressed length of the current entry. It is cast
                                // to int, so entries must stay below 2 GB.
                                int size = (int)z.Length;
                                MemoryStream dest = new MemoryStream();
                                z.CopyTo(dest);
                                dest.Flush();
                                // GetBuffer returns the stream's whole internal array, which is
                                // usually larger than the bytes written. The result is trimmed to
                                // the entry's declared length before it is parsed.
                                byte[] data = dest.GetBuffer();
                                if (data.Length > size)
                                {
                                    data = data.Take(size).ToArray();
                                }
                                ProfiTXModelfile model = new ProfiTXModelfile(data);
                                filename = Path.GetFileName(filename);
                                // Cuts the fixed "PTX" prefix and the ".MDL" suffix from the
                                // upper-cased file name to get the model number. For example,
                                // "PTX012.MDL" has length 10, so Substring(3, 3) gives "012",
                                // which becomes 12. Names of any other shape throw, and the empty
                                // catch below then leaves the install button disabled.
                                string modelnumber = filename.Substring("PTX".Length, filename.Length-"PTX.MDL".Length);
                                ModelItem newModel = new ModelItem();
                                newModel.Number = Convert.ToInt16(modelnumber);
                                newModel.Name = model.modelName;
                                newModel.Type = (string)this.FindResource("MODELEDITOR_MODELTYP_" + model.modelType);
                                newModel.Flags = "V" + model.version.ToString() + (model.hfcheckdisabled ? "-HF" : "");
                                newModel.Filename = filename;
                                newModel.EditVisible = false;
                                modelList.Children.Add(newModel);
                                modelListLabel.Visibility = Visibility.Visible;
                                modelList.Visibility = Visibility.Visible;
                            }
                            // Only counts audio files here. These counts later serve as the
                            // denominators for the per-language progress, and as the totals shown
                            // in "(n/total)".
                            if (filename.StartsWith("AUDIO\\DE"))
                            {
                                containsGerman++;
                            }
                            if (filename.StartsWith("AUDIO\\EN"))
                            {
                                containsEnglish++;
                            }
                            if (filename.StartsWith("AUDIO\\FR"))
                            {
                                containsFrench++;
                            }
                        }
                    }
                    z.Close();
                    lblModelCount.Content = modelCount;
                    // A language can only be chosen when the archive holds at least one file for
                    // it. This guarantees that the containsX counts used as divisors during the
                    // restore are never zero.
                    cbGerman.IsEnabled = containsGerman > 0;
                    cbEnglish.IsEnabled = containsEnglish > 0;
                    cbFrench.IsEnabled = containsFrench > 0;
                    lblFilename.Content = Path.GetFileName(backupFileName);
                    btnInstall.IsEnabled = true;
                }
                catch 
                { }
            }
            else
            {
                lblFilename.Content = "";
                lblModelCount.Content = "";
                cbGerman.IsChecked = false;
                cbEnglish.IsChecked = false;
                cbFrench.IsChecked = false;
                cbGerman.IsEnabled = false;
                cbEnglish.IsEnabled = false;
                cbFrench.IsEnabled = false;
                modelListLabel.Visibility = Visibility.Hidden;
                modelList.Visibility = Visibility.Hidden;
                gridProgress.Visibility = Visibility.Hidden;
                lblResult.Content = "";
            }
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            QuestionWindow window = new QuestionWindow();
            Point p = Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()).PointToScreen(new Point(0, 0));
            window.Left = p.X + 160;
            window.Top = p.Y + 160;
            window.Header = (string)this.FindResource("IMPORT_QUESTION_TITLE");
            window.Content = (string)this.FindResource("IMPORT_QUESTION_TEXT");
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
            if (window.WasOK)
            {
                btnInstall.IsEnabled = false;
                btnSelectFile.IsEnabled = false;
                // The checkbox states are copied into fields because the worker thread must not
                // read WPF controls directly.
                copyAudioGerman = cbGerman.IsChecked.Value;
                copyAudioEnglish = cbEnglish.IsChecked.Value;
                copyAudioFrench = cbFrench.IsChecked.Value;
                gridProgress.Visibility = Visibility.Visible;
                modelListLabel.Visibility = Visibility.Collapsed;
                modelList.Visibility = Visibility.Collapsed;

                // The restore runs on a worker thread so the UI stays responsive. Every UI change
                // from it must go through the Dispatcher, as setProgress and setAction do.
                Thread t = new Thread(restorePROFITX);
                t.Start();
            }
        }

        /// <summary>
        /// Replaces the device contents in this order: model data takes 0–50 %, and the chosen
        /// audio languages share the remaining 50 %. Each target directory is deleted before its
        /// files are copied, so an interruption leaves that directory partly filled.
        /// </summary>
        private void restorePROFITX()
        {
            // Stops before anything is deleted when the transmitter drive is not present.
            if (!Directory.Exists(ProfiTXInterface.rootDrive))
            {
                setAction((string)this.FindResource("EXPORT_ERROR_DRIVE_NOT_FOUND"));
                return;
            }

            try
            {
                // Removes the export and import menu entries and blocks closing the window for the
                // whole run. Both the success and the failure path restore them.
                ProfiTXInterface.launcher.removeMainMenuItem("EXPORT");
                ProfiTXInterface.launcher.removeMainMenuItem("IMPORT");
                ProfiTXInterface.launcher.preventClose((string)this.FindResource("IMPORT_RUNNING_NOCLOSE"));
                ProfiTXInterface.noclose = (string)this.FindResource("IMPORT_RUNNING_NOCLOSE");

                try
                {
                    // Unlocking is attempted, but a failure does not stop the restore. Any real
                    // write problem surfaces later as an exception.
                    DeviceUnlock.unlockDir(ProfiTXInterface.rootDrive);
                }
                catch
                { }

                // delete all model-files
                setAction((string)this.FindResource("IMPORT_ACTION_DELETE_MODELDATA"));
                string destDirectory = Path.Combine(ProfiTXInterface.rootDrive, "DATA");
                // Deletes recursively and then recreates the directory, so models on the device
                // that are absent from the backup do not survive.
                Directory.Delete(destDirectory, true);
                Directory.CreateDirectory(destDirectory);
                setProgress(25);

                // copy all model-files
                setAction((string)this.FindResource("IMPORT_ACTION_COPY_MODELDATA"));
                ZipInputStream z;
                // Each phase reopens the archive, because ZipInputStream reads forward only and
                // cannot be rewound.
                z = new ZipInputStream(File.OpenRead(backupFileName));
                ZipEntry entry;
                while ((entry = z.GetNextEntry()) != null)
                {
                    if (entry.IsFile)
                    {
                        string filename = entry.Name.ToUpper();
                        if (filename.StartsWith("DATA") && filename.EndsWith(".MDL"))
                        {
                            int size = (int)z.Length;
                            string destFilename = resolveDestination(ProfiTXInterface.rootDrive, entry.Name);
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
                            this.writeModelFile(destFilename, data);
                            dest.Close();
                        }
                    }
                }
                z.Close();
                setProgress(50);

                // copy audio-files
                int count = (copyAudioGerman ? 1 : 0) + (copyAudioEnglish ? 1 : 0) + (copyAudioFrench ? 1 : 0);
                // Spreads the 50 % left for audio evenly over the chosen languages. For example,
                // with three languages the integer result is 50 / 3 = 16, so the phases end at 66,
                // 82 and 98. The final setProgress(100) covers the rounding. The check for count >
                // 0 avoids dividing by zero when no language is chosen.
                int oneStepPercent = 50;
                if (count > 0)
                {
                    oneStepPercent = 50 / count;
                }
                if (copyAudioGerman)
                {
                    // Progress is measured from this language's starting value, which keeps each
                    // language within its own share.
                    int oldProgress = getProgress();
                    int countGerman = 0;
                    setAction((string)this.FindResource("IMPORT_ACTION_DELETE_GERMAN"));
                    string destDirectoryGerman = Path.Combine(ProfiTXInterface.rootDrive, @"AUDIO\DE");
                    Directory.Delete(destDirectoryGerman, true);
                    Directory.CreateDirectory(destDirectoryGerman);
                    setAction((string)this.FindResource("IMPORT_ACTION_COPY_GERMAN"));
                    ZipInputStream zg;
                    zg = new ZipInputStream(File.OpenRead(backupFileName));
                    ZipEntry entryg;
                    while ((entryg = zg.GetNextEntry()) != null)
                    {
                        if (entryg.IsFile)
                        {
                            string filename = entryg.Name.ToUpper();
                            if (filename.StartsWith(@"AUDIO\DE"))
                            {
                                int size = (int)zg.Length;
                                string destFilename = resolveDestination(ProfiTXInterface.rootDrive, entryg.Name);
                                if (destFilename == null)
                                {
                                    continue;
                                }
                                MemoryStream dest = new MemoryStream();
                                zg.CopyTo(dest);
                                dest.Flush();
                                Directory.CreateDirectory(Path.GetDirectoryName(destFilename));
                                byte[] data = dest.GetBuffer();
                                if (data.Length > size)
                                {
                                    data = data.Take(size).ToArray();
                                }
                                this.writeAudioFile(destFilename, data);
                                dest.Close();
                                countGerman++;
                                // Scales the fraction of files copied so far into this language's
                                // share. For example, after 5 of 20 files with a share of 25, the
                                // progress becomes oldProgress + 6.
                                setProgress(oldProgress + (int)((double)countGerman / (double)containsGerman * (double)oneStepPercent));
                                setAction((string)this.FindResource("IMPORT_ACTION_COPY_GERMAN") + " (" + countGerman + "/" + containsGerman + ")");
                            }
                        }
                    }
                    zg.Close();
                    // Snaps to the exact end of this share, so later languages start from a
                    // consistent value even when entries were skipped.
                    setProgress(oldProgress + oneStepPercent);
                }
                if (copyAudioEnglish)
                {
                    int oldProgress = getProgress();
                    int countEnglish = 0;
                    setAction((string)this.FindResource("IMPORT_ACTION_DELETE_ENGLISH"));
                    string destDirectoryEnglish = Path.Combine(ProfiTXInterface.rootDrive, @"AUDIO\EN");
                    Directory.Delete(destDirectoryEnglish, true);
                    Directory.CreateDirectory(destDirectoryEnglish);
                    setAction((string)this.FindResource("IMPORT_ACTION_COPY_ENGLISH"));
                    ZipInputStream ze;
                    ze = new ZipInputStream(File.OpenRead(backupFileName));
                    ZipEntry entrye;
                    while ((entrye = ze.GetNextEntry()) != null)
                    {
                        if (entrye.IsFile)
                        {
                            string filename = entrye.Name.ToUpper();
                            if (filename.StartsWith("AUDIO\\EN"))
                            {
                                int size = (int)ze.Length;
                                string destFilename = resolveDestination(ProfiTXInterface.rootDrive, entrye.Name);
                                if (destFilename == null)
                                {
                                    continue;
                                }
                                MemoryStream dest = new MemoryStream();
                                ze.CopyTo(dest);
                                dest.Flush();
                                Directory.CreateDirectory(Path.GetDirectoryName(destFilename));
                                byte[] data = dest.GetBuffer();
                                if (data.Length > size)
                                {
                                    data = data.Take(size).ToArray();
                                }
                                this.writeAudioFile(destFilename, data);
                                dest.Close();
                                countEnglish++;
                                setProgress(oldProgress + (int)((double)countEnglish / (double)containsEnglish * (double)oneStepPercent));
                                setAction((string)this.FindResource("IMPORT_ACTION_COPY_ENGLISH") + " (" + countEnglish + "/" + containsEnglish + ")");
                            }
                        }
                    }
                    ze.Close();
                    setProgress(oldProgress + oneStepPercent);
                }
                if (copyAudioFrench)
                {
                    int oldProgress = getProgress();
                    int countFrench = 0;
                    setAction((string)this.FindResource("IMPORT_ACTION_DELETE_FRENCH"));
                    string destDirectoryFrench = Path.Combine(ProfiTXInterface.rootDrive, @"AUDIO\FR");
                    Directory.Delete(destDirectoryFrench, true);
                    Directory.CreateDirectory(destDirectoryFrench);
                    setAction((string)this.FindResource("IMPORT_ACTION_COPY_FRENCH"));
                    ZipInputStream zf;
                    zf = new ZipInputStream(File.OpenRead(backupFileName));
                    ZipEntry entryf;
                    while ((entryf = zf.GetNextEntry()) != null)
                    {
                        if (entryf.IsFile)
                        {
                            string filename = entryf.Name.ToUpper();
                            if (filename.StartsWith("AUDIO\\FR"))
                            {
                                int size = (int)zf.Length;
                                string destFilename = resolveDestination(ProfiTXInterface.rootDrive, entryf.Name);
                                if (destFilename == null)
                                {
                                    continue;
                                }
                                MemoryStream dest = new MemoryStream();
                                zf.CopyTo(dest);
                                dest.Flush();
                                Directory.CreateDirectory(Path.GetDirectoryName(destFilename));
                                byte[] data = dest.GetBuffer();
                                if (data.Length > size)
                                {
                                    data = data.Take(size).ToArray();
                                }
                                this.writeAudioFile(destFilename, data);
                                dest.Close();
                                countFrench++;
                                setProgress(oldProgress + (int)((double)countFrench / (double)containsFrench * (double)oneStepPercent));
                                setAction((string)this.FindResource("IMPORT_ACTION_COPY_FRENCH") + " (" + countFrench + "/" + containsFrench + ")");
                            }
                        }
                    }
                    zf.Close();
                    setProgress(oldProgress + oneStepPercent);
                }

                setProgress(100);
                setAction((string)this.FindResource("IMPORT_SUCCESS"));
                ProfiTXInterface.launcher.allowClose();
                ProfiTXInterface.noclose = null;
                // Menu changes and page navigation touch the UI, so they are marshalled to the UI
                // thread.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ProfiTXInterface.launcher.addMainMenuItem("EXPORT", (string)this.FindResource("MENU_EXPORT"));
                    ProfiTXInterface.launcher.addMainMenuItem("IMPORT", (string)this.FindResource("MENU_IMPORT"));
                    ImportFinished c = new ImportFinished();
                    ProfiTXInterface.mainFrame.switchTo(c);
                }));
            }
            catch (Exception e)
            {
                // On failure the user stays on this page with install enabled again. The device
                // may already have lost the data deleted before the error.
                setAction((string)this.FindResource("IMPORT_FAILED"));
                ErrorLogger.write(e, "Error while PROFI TX restore");
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ProfiTXInterface.launcher.addMainMenuItem("EXPORT", (string)this.FindResource("MENU_EXPORT"));
                    ProfiTXInterface.launcher.addMainMenuItem("IMPORT", (string)this.FindResource("MENU_IMPORT"));
                    ProfiTXInterface.launcher.allowClose();
                    ProfiTXInterface.noclose = null;

                    setProgress(0);
                    btnInstall.IsEnabled = true;
                    MessageToast t = new MessageToast((string)this.FindResource("EXPORT_FAILED"), Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()), true);
                    t.Show();
                }));
            }
        }

        /// <summary>
        /// Writes only .WAV and .NDX files. Other names are silently ignored. If the first write
        /// fails and the file exists, its attributes are reset, the file is deleted and the write
        /// is retried once. An exception from that retry propagates.
        /// </summary>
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
                        // Rethrows so the restore aborts and reports failure instead of continuing
                        // with a missing file.
                        throw e;
                    }
                        
                }
            }
        }

        /// <summary>
        /// Writes only .MDL files and uses the same single retry after an attribute reset as
        /// writeAudioFile.
        /// </summary>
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
        /// Maps a zip entry name onto a full path under rootDirectory. It returns null when the
        /// combined, normalised path would land outside the root, for example "..\x.mdl" or an
        /// absolute entry name. Callers skip such entries instead of writing them.
        /// </summary>
        private static string resolveDestination(string rootDirectory, string entryName)
        {
            string root = Path.GetFullPath(rootDirectory);
            // The trailing separator makes the prefix test match whole directory names only.
            // Without it, a root of "F:\TX" would also accept "F:\TX2\file".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, entryName));
            // The comparison ignores case because Windows paths are case-insensitive. The entry
            // names elsewhere are also compared in upper case.
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return fullPath;
        }

        /// <summary>
        /// The value is stored as well as posted, because getProgress is read on the worker thread
        /// and the posted UI update may not have run yet.
        /// </summary>
        private void setProgress(int progress)
        {
            this.progress = progress;
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                pgProgress.Value = progress;
            }));
        }

        private int getProgress()
        {
            return progress;
        }

        private void setAction(string text)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                lblResult.Content = text;
            }));
        }
    }
}
