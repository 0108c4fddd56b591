/*
 * Restores a chosen backup file onto the root drive in two stages. Selecting a file resets the
 * page, scans it through CockpitSXBackup, lists each model found and enables only the audio
 * languages the scan counted; the install button becomes usable only if the scan completes.
 * Installing asks for confirmation, copies the language choices into the shared backup object and
 * runs restorePROFITX on a separate thread. That thread checks the drive, removes the menu entries
 * and blocks closing, calls backup.restore, and then restores the menu and navigates to
 * ImportFinished or shows a failure toast. Backup events and status text reach the controls only
 * through the dispatcher.
 */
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
        /// <summary>
        /// Number of models found by the latest scan; reset to zero on each confirmed file choice
        /// and shown in lblModelCount.
        /// </summary>
        private int modelCount = 0;

        /// <summary>
        /// Shared between the UI handlers and the restore thread: the file name comes from the
        /// selection step, the drive and language flags from the install step.
        /// </summary>
        private CockpitSXBackup backup;

        private string backupFileName;

        public Import()
        {
            InitializeComponent();

            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            backup = new CockpitSXBackup("", "");
            backup.ActionChanged += new EventHandler(OnActionChanged);
            backup.ProgressChanged += new EventHandler(OnProgressChanged);
            backup.FileCountChanged += new EventHandler(OnFileCountChanged);

            // Install stays disabled until a file has been scanned without an exception.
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

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = (string)FindResource("IMPORT_TITLE");
            openFileDialog.InitialDirectory = CockpitSXInterface.userDataPath;
            openFileDialog.Filter = (string)FindResource("PROFITX_BACKUP") + " (*.csxb)|*.csxb";

            // The page is cleared before the dialog opens, so an earlier selection no longer shows
            // even if this one is cancelled.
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
                modelCount = 0;
                // Removes previous ModelItems one at a time from the front until the panel is
                // empty.
                while (modelList.Children.Count > 0)
                {
                    modelList.Children.RemoveAt(0);
                }

                // Any exception from setting the file or scanning is swallowed: install then stays
                // disabled, lblFilename stays empty, and rows added before the exception remain
                // listed.
                try
                {
                    backupFileName = openFileDialog.FileName;
                    backup.backupFileName = backupFileName;

                    // Each scanned model becomes one list row, with ModelID left empty and editing
                    // hidden.
                    foreach (ModelFile model in backup.scan())
                    {
                        modelCount++;
                        // A missing modelType tag leaves the type as unknown.
                        string type = StringResource.getResourceString("MODELEDITOR_MODELTYP_UNKNOWN");
                        // A non-null ModelType is appended to the key prefix, so type "A" looks up
                        // MODELEDITOR_MODELTYP_A.
                        if (model.ModelType != null)
                            type = StringResource.getResourceString("MODELEDITOR_MODELTYP_" + model.ModelType);

                        ModelItem item = new ModelItem();
                        item.Number = model.Number;
                        item.Name = model.Name;
                        item.Type = type;
                        item.ModelID = "";
                        item.Filename = model.Filename;
                        item.EditVisible = false;
                        modelList.Children.Add(item);

                        // Set inside the loop, so the list and its label become visible only when
                        // the scan yields at least one model.
                        modelListLabel.Visibility = System.Windows.Visibility.Visible;
                        modelList.Visibility = System.Windows.Visibility.Visible;
                    }

                    lblModelCount.Content = modelCount;
                    // A language is offered only when the scan counted at least one audio file for
                    // it; the boxes stay unchecked, so copying audio is opt-in.
                    cbGerman.IsEnabled = (backup.AudioCountDE > 0);
                    cbEnglish.IsEnabled = (backup.AudioCountEN > 0);
                    cbFrench.IsEnabled = (backup.AudioCountFR > 0);
                    lblFilename.Content = Path.GetFileName(backupFileName);
                    btnInstall.IsEnabled = true;
                }
                catch { }
            }
            else
            {
                // Cancelling repeats the reset done before the dialog, leaving the page empty.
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

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            QuestionWindow window = new QuestionWindow();
            // PointToScreen of the origin gives the main window's top-left screen position; the
            // question window is placed 160 right and 160 down from it.
            Point p = Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()).PointToScreen(new Point(0, 0));
            window.Left = p.X + 160;
            window.Top = p.Y + 160;
            window.Header = (string)FindResource("IMPORT_QUESTION_TITLE");
            window.Content = (string)FindResource("IMPORT_QUESTION_TEXT");
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();

            // WasOK is read after the modal ShowDialog returns; any other outcome leaves the page
            // unchanged.
            if (window.WasOK)
            {
                // Both buttons are disabled so neither a new selection nor a second restore can
                // change the shared backup object while the thread runs.
                btnInstall.IsEnabled = false;
                btnSelectFile.IsEnabled = false;

                // rootDrive is read here at install time, not in the constructor, so the drive
                // current at this moment is used.
                backup.rootDrive = CockpitSXInterface.rootDrive;
                backup.CopyAudioGerman = cbGerman.IsChecked.Value;
                backup.CopyAudioEnglish = cbEnglish.IsChecked.Value;
                backup.CopyAudioFrench = cbFrench.IsChecked.Value;

                gridProgress.Visibility = System.Windows.Visibility.Visible;
                // Collapsed, unlike Hidden, frees their layout space for the progress display.
                modelListLabel.Visibility = System.Windows.Visibility.Collapsed;
                modelList.Visibility = System.Windows.Visibility.Collapsed;

                Thread t = new Thread(restorePROFITX);
                t.Start();
            }
        }

        private void restorePROFITX()
        {
            // If the root drive folder is missing, the status text is set and both buttons come
            // back before the menu or close lock is touched, so nothing needs undoing.
            if (!Directory.Exists(CockpitSXInterface.rootDrive))
            {
                setAction((string)FindResource("EXPORT_ERROR_DRIVE_NOT_FOUND"));
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    btnInstall.IsEnabled = true;
                    btnSelectFile.IsEnabled = true;
                }));
                return;
            }

            CockpitSXInterface.launcher.removeMainMenuItem("EXPORT");
            CockpitSXInterface.launcher.removeMainMenuItem("IMPORT");
            CockpitSXInterface.launcher.preventClose((string)FindResource("IMPORT_RUNNING_NOCLOSE"));
            CockpitSXInterface.noclose = (string)FindResource("IMPORT_RUNNING_NOCLOSE");

            // restore runs on this worker thread; its result chooses between navigating to
            // ImportFinished and staying on the page.
            if (backup.restore())
            {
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
            else
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    CockpitSXInterface.launcher.addMainMenuItem("EXPORT", (string)FindResource("MENU_EXPORT"));
                    CockpitSXInterface.launcher.addMainMenuItem("IMPORT", (string)FindResource("MENU_IMPORT"));
                    CockpitSXInterface.launcher.allowClose();
                    CockpitSXInterface.noclose = null;

                    // The failure branch resets the progress bar and re-enables install so the
                    // same scanned file can be tried again.
                    pgProgress.Value = 0;
                    btnInstall.IsEnabled = true;

                    CockpitSX.component.MessageToast toast = new CockpitSX.component.MessageToast((string)FindResource("EXPORT_FAILED"), Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()), true);
                    toast.Show();
                }));
            }
        }

        /// <summary>
        /// backup.Action is a resource key; its localized text replaces the status label on the UI
        /// thread.
        /// </summary>
        private void OnActionChanged(object sender, EventArgs args)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                lblResult.Content = (string)FindResource(backup.Action);
            }));
        }

        private void OnProgressChanged(object sender, EventArgs args)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                pgProgress.Value = backup.Progress;
            }));
        }

        private void OnFileCountChanged(object sender, EventArgs args)
        {
            // With FileIndex 2 and FileCount 5 the label shows the action text followed by "
            // (2/5)".
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                lblResult.Content = (string)FindResource(backup.Action) + " (" + backup.FileIndex + "/" + backup.FileCount + ")";
            }));
        }

        /// <summary>
        /// Unlike the event handlers, this puts the given text into the status label without a
        /// resource lookup; BeginInvoke lets the restore thread call it.
        /// </summary>
        private void setAction(string text)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                lblResult.Content = text;
            }));
        }
    }
}
