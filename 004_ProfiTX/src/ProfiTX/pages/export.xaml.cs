/*
 * Exports a backup to a user-chosen file and reports its progress. The constructor sets up a
 * ProfiTXBackup on ProfiTXInterface.rootDrive, subscribes to its events and offers each audio
 * language only when it is available. The install button asks for a target file, copies the
 * choices into the backup and runs backupPROFITX on a new thread. That thread blocks the export
 * and import menu items and window closing, runs the backup, then restores them. On success it
 * shows ExportFinished; on failure it shows a toast and re-enables the button.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;
using System.Threading;
using ProfiTX.util;
using ProfiTX.component;

namespace ProfiTX.pages
{ 
    public partial class Export : UserControl
    {
        /// <summary>
        /// Created once per page and reused for every export started from it.
        /// </summary>
        ProfiTXBackup backup = null;

        public Export()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

            this.backup = new ProfiTXBackup("", "");
            backup.rootDrive = ProfiTXInterface.rootDrive;
            backup.ActionChanged += OnActionChanged;
            backup.ProgressChanged += OnProgressChanged;
            backup.FileCountChanged += OnFileCountChanged;

            // A language that is not available is both unchecked and disabled, so the user cannot
            // select it.
            cbGerman.IsChecked = backup.isAudioAvailableDE();
            cbGerman.IsEnabled = backup.isAudioAvailableDE();
            cbEnglish.IsChecked = backup.isAudioAvailableEN();
            cbEnglish.IsEnabled = backup.isAudioAvailableEN();
            cbFrench.IsChecked = backup.isAudioAvailableFR();
            cbFrench.IsEnabled = backup.isAudioAvailableFR();

            lblModelCount.Content = backup.getModelCount();
            lblResult.Content = "";
            // The progress area stays hidden until an export starts.
            this.gridProgress.Visibility = Visibility.Hidden;
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = (String)this.FindResource("EXPORT_TITLE");
            dlg.InitialDirectory = ProfiTXInterface.userDataPath;
            dlg.Filter = (String)this.FindResource("PROFITX_BACKUP") + " (*.ptxb)|*.ptxb";

            Thread m_thread;
            if (dlg.ShowDialog() == true)
            {
                // Disabled so a second export cannot start while one runs; it is re-enabled only
                // on failure.
                btnInstall.IsEnabled = false;

                backup.backupFileName = dlg.FileName;
                backup.CopyAudioGerman = cbGerman.IsChecked.Value;
                backup.CopyAudioEnglish = cbEnglish.IsChecked.Value;
                backup.CopyAudioFrench = cbFrench.IsChecked.Value;

                gridProgress.Visibility = Visibility.Visible;
                // Runs on its own thread so the UI thread stays free to apply the progress
                // updates.
                m_thread = new System.Threading.Thread(this.backupPROFITX);
                m_thread.Start();
            }
        }


        private void backupPROFITX()
        {
            // Invoke blocks until the menu removal and close lock are in place, so they are active
            // before backup.start begins.
            this.Dispatcher.Invoke((Action)(() =>
            {
                ProfiTXInterface.launcher.removeMainMenuItem("EXPORT");
                ProfiTXInterface.launcher.removeMainMenuItem("IMPORT");
                ProfiTXInterface.launcher.preventClose((String)this.FindResource("EXPORT_RUNNING_NOCLOSE"));
                ProfiTXInterface.noclose = (String)this.FindResource("EXPORT_RUNNING_NOCLOSE");
            }));

            // start runs on this worker thread, and its result picks the branch.
            if (backup.start())
            {
                // Both branches undo the lock on the UI thread: they allow closing, clear noclose
                // and re-add the export and import menu items.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ProfiTXInterface.launcher.allowClose();
                    ProfiTXInterface.noclose = null;
                    ProfiTXInterface.launcher.addMainMenuItem("EXPORT", (String)this.FindResource("MENU_EXPORT"));
                    ProfiTXInterface.launcher.addMainMenuItem("IMPORT", (String)this.FindResource("MENU_IMPORT"));
                    ExportFinished c = new ExportFinished();
                    ProfiTXInterface.mainFrame.switchTo(c);
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ProfiTXInterface.launcher.allowClose();
                    ProfiTXInterface.noclose = null;
                    ProfiTXInterface.launcher.addMainMenuItem("EXPORT", (String)this.FindResource("MENU_EXPORT"));
                    ProfiTXInterface.launcher.addMainMenuItem("IMPORT", (String)this.FindResource("MENU_IMPORT"));
                    btnInstall.IsEnabled = true;
                    MessageToast toast = new MessageToast((String)this.FindResource("EXPORT_FAILED"), Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()), true);
                    toast.Show();
                }));
            }
        }

        /// <summary>
        /// These handlers touch controls only through the Dispatcher, so they work when raised from
        /// the worker thread running start.
        /// </summary>
        private void OnActionChanged(object sender, EventArgs args)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Action holds a resource key, which is looked up here for the displayed text.
                lblResult.Content = (String)this.FindResource(backup.Action);

            }));
        }

        private void OnProgressChanged(object sender, EventArgs args)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                pgProgress.Value = backup.Progress;

            }));
        }

        private void OnFileCountChanged(object sender, EventArgs args)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Appends the file position; index 3 of 10 gives the action text followed by
                // (3/10).
                lblResult.Content = ((String)this.FindResource(backup.Action))
                    + " ("+ backup.FileIndex+"/"+ backup.FileCount+")";

            }));
        }
    }
}
