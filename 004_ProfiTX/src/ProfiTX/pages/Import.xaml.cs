/*
 * A page for restoring a backup archive (*.ptxb) in two steps: choosing a file, then installing
 * it. Choosing a file builds a ProfiTXRestore, scans the archive and lists each model file it
 * contains, along with the audio languages that can be copied. Install asks for confirmation,
 * copies the checkbox choices into the same restore object and runs the restore on a separate
 * thread. During the restore the Export and Import menu entries are removed and closing is
 * blocked. Progress and status text reach the UI through setProgress and setAction, which post to
 * the dispatcher.
 */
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
        /// <summary>
        /// Number of model entries returned by the last scan; it is reset to zero before each scan
        /// and shown in lblModelCount.
        /// </summary>
        private int modelCount;
        /// <summary>
        /// Full path of the archive chosen in the dialog; only the file name part is displayed.
        /// </summary>
        private string backupFileName;
        /// <summary>
        /// Reads the chosen archive and writes it back; its events update the progress and result.
        /// </summary>
        private ProfiTXRestore restore;

        /// <summary>
        /// The page starts blank, with Install and all language boxes disabled, until a file has
        /// been scanned.
        /// </summary>
        public Import()
        {
            this.InitializeComponent();
            // Merging the shared dictionary lets every FindResource key used below resolve on this
            // control.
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

        /// <summary>
        /// Clears the page, then opens the archive and lists its models; Install is enabled only
        /// after the whole scan succeeds.
        /// </summary>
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
                // Removes rows left from an earlier scan so that models from two archives never
                // mix.
                while (modelList.Children.Count > 0)
                {
                    modelList.Children.RemoveAt(0);
                }

                try
                {
                    backupFileName = openFileDialog.FileName;
                    restore = new ProfiTXRestore(backupFileName, ProfiTXInterface.rootDrive);
                    // Action is a resource key; its localized text is followed by ActionDetail.
                    // Both handlers post through the dispatcher, so the events may be raised from
                    // any thread.
                    restore.ActionChanged += (s, a) => setAction((string)this.FindResource(restore.Action) + restore.ActionDetail);
                    restore.ProgressChanged += (s, a) => setProgress(restore.Progress);
                    // Any exception while opening or scanning falls into the catch below and ends
                    // the loop early. In that case the filename, count and Install button are left
                    // unset.
                    foreach (KeyValuePair<string, ProfiTXModelfile> item in restore.scan())
                    {
                        modelCount++;
                        string filename = item.Key;
                        ProfiTXModelfile model = item.Value;
                        // The file name keeps only what lies between "PTX" and ".MDL". For
                        // example, "PTX012.MDL" (length 10) gives Substring(3, 10 - 7) = "012",
                        // which Convert.ToInt16 turns into 12.
                        string modelnumber = filename.Substring("PTX".Length, filename.Length-"PTX.MDL".Length);
                        ModelItem newModel = new ModelItem();
                        newModel.Number = Convert.ToInt16(modelnumber);
                        newModel.Name = model.modelName;
                        newModel.Type = (string)this.FindResource("MODELEDITOR_MODELTYP_" + model.modelType);
                        // Version 3 with the HF check disabled gives "V3-HF"; with the check
                        // enabled it gives "V3".
                        newModel.Flags = "V" + model.version.ToString() + (model.hfcheckdisabled ? "-HF" : "");
                        newModel.Filename = filename;
                        newModel.EditVisible = false;
                        modelList.Children.Add(newModel);
                        modelListLabel.Visibility = Visibility.Visible;
                        modelList.Visibility = Visibility.Visible;
                    }
                    lblModelCount.Content = modelCount;
                    // A language box becomes enabled only when the scan counted at least one file
                    // for that language; it still starts unchecked.
                    cbGerman.IsEnabled = restore.containsGerman > 0;
                    cbEnglish.IsEnabled = restore.containsEnglish > 0;
                    cbFrench.IsEnabled = restore.containsFrench > 0;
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
            // Places the question window 160 pixels right of and below the main window's top-left
            // corner, in screen coordinates.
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
                // The restore object built by the last scan receives the language choices before
                // it runs.
                restore.copyAudioGerman = cbGerman.IsChecked.Value;
                restore.copyAudioEnglish = cbEnglish.IsChecked.Value;
                restore.copyAudioFrench = cbFrench.IsChecked.Value;
                gridProgress.Visibility = Visibility.Visible;
                modelListLabel.Visibility = Visibility.Collapsed;
                modelList.Visibility = Visibility.Collapsed;

                // The restore runs off the UI thread so the page keeps repainting. All control
                // updates from that thread go through the dispatcher.
                Thread t = new Thread(restorePROFITX);
                t.Start();
            }
        }

        /// <summary>
        /// Runs ProfiTXRestore.restore with the menu entries removed and closing blocked.
        /// </summary>
        private void restorePROFITX()
        {
            // A missing root drive stops the restore before the menus or the close lock are
            // touched, and both buttons are enabled again.
            if (!Directory.Exists(ProfiTXInterface.rootDrive))
            {
                setAction((string)this.FindResource("EXPORT_ERROR_DRIVE_NOT_FOUND"));
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    btnInstall.IsEnabled = true;
                    btnSelectFile.IsEnabled = true;
                }));
                return;
            }

            try
            {
                // Removing both menu entries and blocking close before restore() keeps the user
                // from leaving the page or starting another export or import mid-run.
                ProfiTXInterface.launcher.removeMainMenuItem("EXPORT");
                ProfiTXInterface.launcher.removeMainMenuItem("IMPORT");
                ProfiTXInterface.launcher.preventClose((string)this.FindResource("IMPORT_RUNNING_NOCLOSE"));
                ProfiTXInterface.noclose = (string)this.FindResource("IMPORT_RUNNING_NOCLOSE");
                restore.restore();
                // Closing is allowed again as soon as restore() returns, before the page switches
                // to ImportFinished on the UI thread.
                ProfiTXInterface.launcher.allowClose();
                ProfiTXInterface.noclose = null;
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
                // On failure the menus, close permission and Install button are restored, progress
                // drops to 0, and the exception is written to the error log.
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
        /// Sets the progress bar value later on the UI thread, so it can be called from the worker
        /// thread or from restore events.
        /// </summary>
        private void setProgress(int progress)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                pgProgress.Value = progress;
            }));
        }

        /// <summary>
        /// Like setProgress, this posts the status text to lblResult through the dispatcher instead
        /// of setting it directly.
        /// </summary>
        private void setAction(string text)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                lblResult.Content = text;
            }));
        }
    }
}
