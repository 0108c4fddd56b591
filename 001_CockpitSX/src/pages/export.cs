/*
 * Lets the user write a backup file from the current root drive. The constructor wires a
 * CockpitSXBackup to its progress events and offers only the audio languages it reports as
 * available. The save button collects a target path and language choices and runs the backup on a
 * separate thread. Before backup.start is called, the export and import menu entries are removed
 * and closing is blocked. Both are restored when it returns, after which the page switches to
 * ExportFinished on success or shows a failure toast, and every backup event reaches the controls
 * only through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CockpitSX.util;
using CockpitSX.component;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Threading;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for export.xaml
    /// </summary>
    public partial class Export : UserControl
    {
        /// <summary>
        /// Single backup instance shared by the constructor, the click handler and the worker
        /// thread; its settings are filled in on the UI thread before the thread starts.
        /// </summary>
        private CockpitSXBackup backup;

        public Export()
        {
            InitializeComponent();

            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            backup = new CockpitSXBackup("", "");
            // The root drive is assigned before the availability and model-count queries below
            // run.
            backup.rootDrive = CockpitSXInterface.rootDrive;
            backup.ActionChanged += new EventHandler(OnActionChanged);
            backup.ProgressChanged += new EventHandler(OnProgressChanged);
            backup.FileCountChanged += new EventHandler(OnFileCountChanged);

            // A language box is enabled and pre-checked only when that audio is reported
            // available, so missing languages cannot be selected.
            cbGerman.IsChecked = backup.isAudioAvailableDE();
            cbGerman.IsEnabled = backup.isAudioAvailableDE();
            cbEnglish.IsChecked = backup.isAudioAvailableEN();
            cbEnglish.IsEnabled = backup.isAudioAvailableEN();
            cbFrench.IsChecked = backup.isAudioAvailableFR();
            cbFrench.IsEnabled = backup.isAudioAvailableFR();
            lblModelCount.Content = backup.getModelCount();
            lblResult.Content = "";
            gridProgress.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = (string)FindResource("EXPORT_TITLE");
            saveFileDialog.InitialDirectory = CockpitSXInterface.userDataPath;
            saveFileDialog.Filter = (string)FindResource("PROFITX_BACKUP") + " (*.csxb)|*.csxb";

            // ShowDialog returns bool?, and only an explicit true continues, so cancelling leaves
            // the page unchanged.
            if (saveFileDialog.ShowDialog() == true)
            {
                // Disabled so a second export cannot start while the thread runs; only the failure
                // path re-enables it.
                btnInstall.IsEnabled = false;
                backup.backupFileName = saveFileDialog.FileName;
                backup.CopyAudioGerman = cbGerman.IsChecked.Value;
                backup.CopyAudioEnglish = cbEnglish.IsChecked.Value;
                backup.CopyAudioFrench = cbFrench.IsChecked.Value;
                gridProgress.Visibility = System.Windows.Visibility.Visible;

                Thread t = new Thread(backupPROFITX);
                t.Start();
            }
        }

        private void backupPROFITX()
        {
            // Invoke rather than BeginInvoke waits until the menu items are gone and closing is
            // blocked before start is called.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                CockpitSXInterface.launcher.removeMainMenuItem("EXPORT");
                CockpitSXInterface.launcher.removeMainMenuItem("IMPORT");
                CockpitSXInterface.launcher.preventClose((string)FindResource("EXPORT_RUNNING_NOCLOSE"));
                CockpitSXInterface.noclose = (string)FindResource("EXPORT_RUNNING_NOCLOSE");
            }));

            // start runs on this worker thread and its boolean result picks the follow-up; both
            // branches undo the menu and close lock on the UI thread.
            if (backup.start())
            {
                this.Dispatcher.BeginInvoke(new System.Action(() => 
                {
                    CockpitSXInterface.launcher.allowClose();
                    CockpitSXInterface.noclose = null;
                    CockpitSXInterface.launcher.addMainMenuItem("EXPORT", (string)FindResource("MENU_EXPORT"));
                    CockpitSXInterface.launcher.addMainMenuItem("IMPORT", (string)FindResource("MENU_IMPORT"));

                    ExportFinished exportFinished = new ExportFinished();
                    CockpitSXInterface.mainFrame.switchTo(exportFinished);
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new System.Action(() => 
                {
                    CockpitSXInterface.launcher.allowClose();
                    CockpitSXInterface.noclose = null;
                    CockpitSXInterface.launcher.addMainMenuItem("EXPORT", (string)FindResource("MENU_EXPORT"));
                    CockpitSXInterface.launcher.addMainMenuItem("IMPORT", (string)FindResource("MENU_IMPORT"));
                    btnInstall.IsEnabled = true;

                    CockpitSX.component.MessageToast toast = new CockpitSX.component.MessageToast((string)FindResource("EXPORT_FAILED"), Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()), true);
                    toast.Show();
                }));
            }
        }

        /// <summary>
        /// backup.Action is used as a resource key, so the label shows its localized text;
        /// BeginInvoke hands the update to the UI thread because the event may fire from the worker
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

        /// <summary>
        /// With FileIndex 3 and FileCount 10 the label reads the action text followed by " (3/10)".
        /// </summary>
        private void OnFileCountChanged(object sender, EventArgs args)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                lblResult.Content = (string)FindResource(backup.Action) + " (" + backup.FileIndex + "/" + backup.FileCount + ")";
            }));
        }
    }
}
