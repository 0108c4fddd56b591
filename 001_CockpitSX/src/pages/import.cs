using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using CockpitSX.util;
using CockpitSX.component;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Threading;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for import.xaml
    /// </summary>
    public partial class Import : UserControl
    {
        private int progress = 0;
        private int modelCount = 0;
        private int containsGerman = 0;
        private int containsEnglish = 0;
        private int containsFrench = 0;

        private bool copyAudioGerman = false;
        private bool copyAudioEnglish = false;
        private bool copyAudioFrench = false;

        private string backupFileName;

        /// <summary>
        /// Starts with the install button disabled and every language box unchecked and disabled;
        /// only a readable archive chosen in btnSelectFile_Click turns them back on.
        /// </summary>
        public Import()
        {
            InitializeComponent();

            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            btnInstall.IsEnabled = false;
            lblFilename.Content = "";
            lblModelCount.Content = "";
            cbGerman.IsChecked = false;
            cbEnglish.IsChecked = false;
            cbFrench.IsChecked = false;
            cbGerman.IsEnabled = false;
            cbEnglish.IsEnabled = false;
            cbFrench.IsEnabled = false;
            modelListLabel.Visibility = System.Windows.Visibility.Hidden;
            modelList.Visibility = System.Windows.Visibility.Hidden;
            gridProgress.Visibility = System.Windows.Visibility.Hidden;
            lblResult.Content = "";
        }

        /// <summary>
        /// Opens the chosen archive once just to list its models and count audio files per
        /// language, so the user can pick what to restore before anything on the device is touched.
        /// </summary>
        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = (string)FindResource("IMPORT_TITLE");
            openFileDialog.InitialDirectory = CockpitSXInterface.userDataPath;
            openFileDialog.Filter = (string)FindResource("PROFITX_BACKUP") + " (*.csxb)|*.csxb";

            // Clears the previous archive's details before the dialog opens, so cancelling leaves
            // no stale file name or model list on screen.
            lblFilename.Content = "";
            lblModelCount.Content = "";
            cbGerman.IsChecked = false;
            cbEnglish.IsChecked = false;
            cbFrench.IsChecked = false;
            cbGerman.IsEnabled = false;
            cbEnglish.IsEnabled = false;
            cbFrench.IsEnabled = false;
            modelListLabel.Visibility = System.Windows.Visibility.Hidden;
            modelList.Visibility = System.Windows.Visibility.Hidden;
            gridProgress.Visibility = System.Windows.Visibility.Hidden;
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
                // The language counters are kept after this scan and later serve as the
                // denominators for per-file progress in restorePROFITX, so they must be reset for
                // each new archive.
                modelCount = 0;
                containsGerman = 0;
                containsEnglish = 0;
                containsFrench = 0;
                while (modelList.Children.Count > 0)
                {
                    modelList.Children.RemoveAt(0);
                }

                // Any failure while reading leaves the install button disabled, because
                // btnInstall.IsEnabled is only set at the end of the try block.
                try
                {
                    backupFileName = openFileDialog.FileName;
                    ZipInputStream s = new ZipInputStream(File.OpenRead(backupFileName));

                    ZipEntry entry;
                    while ((entry = s.GetNextEntry()) != null)
                    {
                        if (entry.IsFile)
                        {
                            string fn = entry.Name.ToUpper();
                            if (fn.StartsWith("MODELDATA") && fn.EndsWith(".XML"))
                            {
                                modelCount++;

                                // The entry length is read before copying; GetBuffer returns the
                                // whole backing array, which can be longer than the data written,
                                // so it is cut back to this size.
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
                                // Substring throws and the outer catch drops the whole listing.
                                fn = System.IO.Path.GetFileName(fn);
                                string number = fn.Substring(0, fn.IndexOf("_"));
                                string name = fn.Substring(fn.IndexOf("_") + 1);
                                name = name.Substring(0, name.Length - ".xml".Length);
                                string type = StringResource.getResourceString("MODELEDITOR_MODELTYP_UNKNOWN");

                                try
                                {
                                    // A missing or unknown modelType tag only leaves the type as
                                    // unknown, because this inner catch swallows the parse error.
                                    string content = System.Text.Encoding.Default.GetString(ms_data);
                                    string modelType = content.Substring(content.IndexOf("<modelType>") + "<modelType>".Length);
                                    modelType = modelType.Substring(0, modelType.IndexOf("<")).Trim();
                                    type = StringResource.getResourceString("MODELEDITOR_MODELTYP_" + modelType);
                                }
                                catch { }

                                ModelItem item = new ModelItem();
                                item.Number = Convert.ToInt32(number);
                                item.Name = name;
                                item.Type = type;
                                item.ModelID = "";
                                item.Filename = fn;
                                item.EditVisible = false;
                                modelList.Children.Add(item);

                                modelListLabel.Visibility = System.Windows.Visibility.Visible;
                                modelList.Visibility = System.Windows.Visibility.Visible;
                            }
                            // Prefix tests use a backslash, so only entry names stored with
                            // backslash separators are counted as audio.
                            if (fn.StartsWith("AUDIO\\DE"))
                            {
                                containsGerman++;
                            }
                            if (fn.StartsWith("AUDIO\\EN"))
                            {
                                containsEnglish++;
                            }
                            if (fn.StartsWith("AUDIO\\FR"))
                            {
                                containsFrench++;
                            }
                        }
                    }
                    s.Close();

                    lblModelCount.Content = modelCount;
                    cbGerman.IsEnabled = (containsGerman > 0);
                    cbEnglish.IsEnabled = (containsEnglish > 0);
                    cbFrench.IsEnabled = (containsFrench > 0);
                    lblFilename.Content = Path.GetFileName(backupFileName);
                    btnInstall.IsEnabled = true;
                }
                catch { }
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
                modelListLabel.Visibility = System.Windows.Visibility.Hidden;
                modelList.Visibility = System.Windows.Visibility.Hidden;
                gridProgress.Visibility = System.Windows.Visibility.Hidden;
                lblResult.Content = "";
            }
        }

        /// <summary>
        /// Asks for confirmation first, since the restore deletes the device's model files and the
        /// chosen audio folders before copying.
        /// </summary>
        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            QuestionWindow window = new QuestionWindow();
            Point p = Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()).PointToScreen(new Point(0, 0));
            window.Left = p.X + 160;
            window.Top = p.Y + 160;
            window.Header = (string)FindResource("IMPORT_QUESTION_TITLE");
            window.Content = (string)FindResource("IMPORT_QUESTION_TEXT");
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();

            if (window.WasOK)
            {
                btnInstall.IsEnabled = false;
                btnSelectFile.IsEnabled = false;

                // The checkbox states are copied into fields because the worker thread started
                // below must not read WPF controls.
                copyAudioGerman = cbGerman.IsChecked.Value;
                copyAudioEnglish = cbEnglish.IsChecked.Value;
                copyAudioFrench = cbFrench.IsChecked.Value;

                gridProgress.Visibility = System.Windows.Visibility.Visible;
                modelListLabel.Visibility = System.Windows.Visibility.Collapsed;
                modelList.Visibility = System.Windows.Visibility.Collapsed;

                Thread t = new Thread(restorePROFITX);
                t.Start();
            }
        }

        /// <summary>
        /// Runs on a background thread; UI updates go only through setAction and setProgress, which
        /// marshal to the dispatcher.
        /// </summary>
        private void restorePROFITX()
        {
            if (!Directory.Exists(CockpitSXInterface.rootDrive))
            {
                setAction((string)FindResource("EXPORT_ERROR_DRIVE_NOT_FOUND"));
                return;
            }

            try
            {
                // Removing the menu entries and blocking close keep the user from starting another
                // backup or restore while device files are half written.
                CockpitSXInterface.launcher.removeMainMenuItem("EXPORT");
                CockpitSXInterface.launcher.removeMainMenuItem("IMPORT");
                CockpitSXInterface.launcher.preventClose((string)FindResource("IMPORT_RUNNING_NOCLOSE"));
                CockpitSXInterface.noclose = (string)FindResource("IMPORT_RUNNING_NOCLOSE");

                try
                {
                    // Failure to unlock is ignored; the deletes below then fail silently per file
                    // rather than aborting.
                    DeviceUnlock.unlockDir(System.IO.Path.Combine(CockpitSXInterface.rootDrive , "MODELDATA"));
                }
                catch { }

                setAction((string)FindResource("IMPORT_ACTION_DELETE_MODELDATA"));

                string path = Path.Combine(CockpitSXInterface.rootDrive, "MODELDATA");
                try
                {
                    // Old model files are deleted before copying so models missing from the
                    // archive do not stay on the device.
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

                setAction((string)FindResource("IMPORT_ACTION_COPY_MODELDATA"));

                ZipInputStream s = new ZipInputStream(File.OpenRead(backupFileName));

                ZipEntry entry;
                while ((entry = s.GetNextEntry()) != null)
                {
                    if (entry.IsFile)
                    {
                        string filename = entry.Name;

                        // Any XML entry with an underscore counts as model data, whatever its
                        // folder; the extension is lowercased on write.
                        if (filename.Contains("_") && (filename.ToUpper().EndsWith(".XML")))
                        {
                            filename = filename.Substring(0, filename.Length - 4) + ".xml";
                            int size = (int)s.Length;

                            string localfilename = System.IO.Path.Combine(CockpitSXInterface.rootDrive, filename);
                            // Entries whose path resolves outside the device root are skipped and
                            // never written.
                            if (!isInsideRoot(CockpitSXInterface.rootDrive, localfilename))
                            {
                                continue;
                            }
                            MemoryStream ms = new MemoryStream();
                            s.CopyTo(ms);
                            ms.Flush();
                            Directory.CreateDirectory(Path.GetDirectoryName(localfilename));
                            byte[] ms_data = ms.GetBuffer();
                            if (ms_data.Length > size)
                            {
                                ms_data = ms_data.Take(size).ToArray();
                            }
                            File.WriteAllBytes(localfilename, ms_data);
                            ms.Close();
                        }
                    }
                }

                s.Close();

                setProgress(50);

                // The last 50% of the bar is split evenly among the selected languages, e.g. two
                // languages give 25 each; with none, 50 is added below by setProgress(100).
                int parts = (copyAudioGerman ? 1 : 0) + (copyAudioEnglish ? 1 : 0) + (copyAudioFrench ? 1 : 0);
                int oneStep = 50;
                if (parts > 0)
                {
                    oneStep = 50 / parts;
                }

                if (copyAudioGerman)
                {
                    // Each language's progress starts from the value reached so far, so the three
                    // blocks stack regardless of which are selected.
                    int current = getProgress();

                    setAction((string)FindResource("IMPORT_ACTION_DELETE_GERMAN"));
                    path = Path.Combine(CockpitSXInterface.rootDrive, "AUDIO\\DE");
                    // Directory.Delete throws if the folder does not exist, which sends the whole
                    // restore to the failure handler.
                    Directory.Delete(path, true);
                    Directory.CreateDirectory(path);

                    setAction((string)FindResource("IMPORT_ACTION_COPY_GERMAN"));

                    ZipInputStream germanStream = new ZipInputStream(File.OpenRead(backupFileName));

                    ZipEntry germanEntry;
                    int part = 0;
                    while ((germanEntry = germanStream.GetNextEntry()) != null)
                    {
                        if (germanEntry.IsFile)
                        {
                            string filename = germanEntry.Name.ToUpper();

                            if (filename.StartsWith("AUDIO\\DE"))
                            {
                                int size = (int)germanStream.Length;

                                string localfilename = System.IO.Path.Combine(CockpitSXInterface.rootDrive, germanEntry.Name);
                                if (!isInsideRoot(CockpitSXInterface.rootDrive, localfilename))
                                {
                                    continue;
                                }
                                MemoryStream ms = new MemoryStream();
                                germanStream.CopyTo(ms);
                                ms.Flush();
                                Directory.CreateDirectory(Path.GetDirectoryName(localfilename));
                                byte[] ms_data = ms.GetBuffer();
                                if (ms_data.Length > size)
                                {
                                    ms_data = ms_data.Take(size).ToArray();
                                }
                                File.WriteAllBytes(localfilename, ms_data);
                                ms.Close();

                                part++;
                                // Example: 30 of 120 files with oneStep 25 from 50 gives 50 + 6 =
                                // 56.
                                setProgress(current + (int)((double)part / (double)containsGerman * oneStep));
                                setAction((string)FindResource("IMPORT_ACTION_COPY_GERMAN") + " (" + part + "/" + containsGerman+")");
                            }
                        }
                    }
                    germanStream.Close();

                    // Setting the end value explicitly covers integer truncation and entries
                    // skipped by the root check.
                    setProgress(current + oneStep);
                }

                if (copyAudioEnglish)
                {
                    int current = getProgress();

                    setAction((string)FindResource("IMPORT_ACTION_DELETE_ENGLISH"));
                    path = Path.Combine(CockpitSXInterface.rootDrive, "AUDIO\\EN");
                    Directory.Delete(path, true);
                    Directory.CreateDirectory(path);

                    setAction((string)FindResource("IMPORT_ACTION_COPY_ENGLISH"));

                    ZipInputStream englishStream = new ZipInputStream(File.OpenRead(backupFileName));

                    ZipEntry englishEntry;
                    int part = 0;
                    while ((englishEntry = englishStream.GetNextEntry()) != null)
                    {
                        if (englishEntry.IsFile)
                        {
                            string filename = englishEntry.Name.ToUpper();

                            if (filename.StartsWith("AUDIO\\EN"))
                            {
                                int size = (int)englishStream.Length;

                                string localfilename = System.IO.Path.Combine(CockpitSXInterface.rootDrive, englishEntry.Name);
                                if (!isInsideRoot(CockpitSXInterface.rootDrive, localfilename))
                                {
                                    continue;
                                }
                                MemoryStream ms = new MemoryStream();
                                englishStream.CopyTo(ms);
                                ms.Flush();
                                Directory.CreateDirectory(Path.GetDirectoryName(localfilename));
                                byte[] ms_data = ms.GetBuffer();
                                if (ms_data.Length > size)
                                {
                                    ms_data = ms_data.Take(size).ToArray();
                                }
                                File.WriteAllBytes(localfilename, ms_data);
                                ms.Close();

                                part++;
                                setProgress(current + (int)((double)part / (double)containsEnglish * oneStep));
                                setAction((string)FindResource("IMPORT_ACTION_COPY_ENGLISH") + " (" + part + "/" + containsEnglish + ")");
                            }
                        }
                    }
                    englishStream.Close();

                    setProgress(current + oneStep);
                }

                if (copyAudioFrench)
                {
                    int current = getProgress();

                    setAction((string)FindResource("IMPORT_ACTION_DELETE_FRENCH"));
                    path = Path.Combine(CockpitSXInterface.rootDrive, "AUDIO\\FR");
                    Directory.Delete(path, true);
                    Directory.CreateDirectory(path);

                    setAction((string)FindResource("IMPORT_ACTION_COPY_FRENCH"));

                    ZipInputStream frenchStream = new ZipInputStream(File.OpenRead(backupFileName));

                    ZipEntry frenchEntry;
                    int part = 0;
                    while ((frenchEntry = frenchStream.GetNextEntry()) != null)
                    {
                        if (frenchEntry.IsFile)
                        {
                            string filename = frenchEntry.Name.ToUpper();

                            if (filename.StartsWith("AUDIO\\FR"))
                            {
                                int size = (int)frenchStream.Length;

                                string localfilename = System.IO.Path.Combine(CockpitSXInterface.rootDrive, frenchEntry.Name);
                                if (!isInsideRoot(CockpitSXInterface.rootDrive, localfilename))
                                {
                                    continue;
                                }
                                MemoryStream ms = new MemoryStream();
                                frenchStream.CopyTo(ms);
                                ms.Flush();
                                Directory.CreateDirectory(Path.GetDirectoryName(localfilename));
                                byte[] ms_data = ms.GetBuffer();
                                if (ms_data.Length > size)
                                {
                                    ms_data = ms_data.Take(size).ToArray();
                                }
                                File.WriteAllBytes(localfilename, ms_data);
                                ms.Close();

                                part++;
                                setProgress(current + (int)((double)part / (double)containsFrench * oneStep));
                                setAction((string)FindResource("IMPORT_ACTION_COPY_FRENCH") + " (" + part + "/" + containsFrench + ")");
                            }
                        }
                    }
                    frenchStream.Close();

                    setProgress(current + oneStep);
                }

                setProgress(100);
                setAction((string)FindResource("IMPORT_SUCCESS"));

                // Close is allowed again here; the menu items must be re-added on the UI thread,
                // hence the BeginInvoke.
                CockpitSXInterface.launcher.allowClose();
                CockpitSXInterface.noclose = null;
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    CockpitSXInterface.launcher.addMainMenuItem("EXPORT", (string)FindResource("MENU_EXPORT"));
                    CockpitSXInterface.launcher.addMainMenuItem("IMPORT", (string)FindResource("MENU_IMPORT"));

                    ImportFinished importFinished = new ImportFinished();
                    CockpitSXInterface.mainFrame.switchTo(importFinished);
                }));
            }
            catch (Exception e)
            {
                setAction((string)FindResource("IMPORT_FAILED"));
                ErrorLogger.write(e, "Error while COCKPIT SX restore");

                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    CockpitSXInterface.launcher.addMainMenuItem("EXPORT", (string)FindResource("MENU_EXPORT"));
                    CockpitSXInterface.launcher.addMainMenuItem("IMPORT", (string)FindResource("MENU_IMPORT"));
                    CockpitSXInterface.launcher.allowClose();
                    CockpitSXInterface.noclose = null;

                    setProgress(0);
                    btnInstall.IsEnabled = true;

                    CockpitSX.component.MessageToast toast = new CockpitSX.component.MessageToast((string)FindResource("EXPORT_FAILED"), Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()), true);
                    toast.Show();
                }));
            }
        }

        /// <summary>
        /// The value is stored on the calling thread so getProgress sees it at once, while the bar
        /// updates later on the UI thread.
        /// </summary>
        private void setProgress(int progress)
        {
            this.progress = progress;
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                pgProgress.Value = progress;
            }));
        }

        private int getProgress()
        {
            return progress;
        }

        /// <summary>
        /// Appending a separator stops a sibling such as "X:\ROOT2" from matching a root of
        /// "X:\ROOT"; comparison ignores case like Windows paths.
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

        private void setAction(string text)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                lblResult.Content = text;
            }));
        }
    }
}
