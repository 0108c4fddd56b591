/*
 * Configures and runs a firmware installation onto the device from one package folder. The
 * constructor enables each audio language checkbox only when the package has a matching DE, EN or
 * FR subfolder. It sets the RF firmware checkbox from the package contents and from the connected
 * device's version. Clicking install copies the choices into the ProfiTXFirmware object and starts
 * a worker thread, which can back up the device first, then installs and either switches to the
 * finished page or reports failure. Work and progress reporting happen on that worker thread, so
 * every UI update goes through the dispatcher.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Threading;

using ProfiTX.util;

namespace ProfiTX.pages
{
    public partial class FirmwareUpdateOptions : UserControl
    {
        private string version;
        private string diskPath;
        /// <summary>
        /// Device root directory that receives the firmware; the worker checks again that it exists
        /// when installation starts.
        /// </summary>
        private string profiPath;
        /// <summary>
        /// Copied from the backup checkbox on the UI thread before the worker starts, because the
        /// worker reads this field instead of the control.
        /// </summary>
        private bool makeBackup;
        /// <summary>
        /// The package and its installation; its events update the progress and result.
        /// </summary>
        private ProfiTXFirmware firmware;

        public FirmwareUpdateOptions(string version, string diskPath, string profiPath)
        {
            this.version = version;
            this.diskPath = diskPath;
            this.profiPath = profiPath;
            // Created before InitializeComponent because the checkbox setup below queries it for
            // an RF firmware file.
            firmware = new ProfiTXFirmware(version, diskPath, profiPath);
            // Action holds a resource key whose localized text is placed before ActionDetail. Both
            // handlers use the dispatcher helpers because these events can fire during install on
            // the worker thread.
            firmware.ActionChanged += (s, a) => setAction((string)this.FindResource(firmware.Action) + firmware.ActionDetail);
            firmware.ProgressChanged += (s, a) => setProgress(firmware.Progress);

            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

            cmbFirmwareLanguage.Items.Add((string)this.FindResource("FIRMWAREUPDATE_LANG_DE_EN"));
            cmbFirmwareLanguage.Items.Add((string)this.FindResource("FIRMWAREUPDATE_LANG_FR_EN"));
            cmbFirmwareLanguage.SelectedIndex = 0;

            // Check for available audio disk

            if (Directory.Exists(Path.Combine(diskPath, "DE")) == true)
            {
                cbGerman.IsChecked = true;
            }
            else
            {
                cbGerman.IsEnabled = false;
            }

            if (Directory.Exists(Path.Combine(diskPath, "EN")) == true)
            {
                cbEnglish.IsChecked = true;
            }
            else
            {
                cbEnglish.IsEnabled = false;
            }

            if (Directory.Exists(Path.Combine(diskPath, "FR")) == true)
            {
                cbFrench.IsChecked = true;
            }
            else
            {
                cbFrench.IsEnabled = false;
            }

            // Update RF firmware
            if (firmware.searchHFFirmware() != "")
            {
                cbUpdateHFFirmware.IsEnabled = true;
                cbUpdateHFFirmware.IsChecked = false;

                // If the device RF version is unknown ("" or "-"), no comparison is made and the
                // box stays enabled but unchecked. "force-install" checks the box and locks it,
                // and any unrecognised result string leaves that default.
                if (ProfiTXInterface.hfVersion != "" && ProfiTXInterface.hfVersion != "-")
                {
                    string result = firmware.hfUpdateAction(ProfiTXInterface.hfVersion);
                    if(result == "force-install")
                    {
                        cbUpdateHFFirmware.IsChecked = true;
                        cbUpdateHFFirmware.IsEnabled = false;
                    }
                    else if(result == "select")
                    {
                        cbUpdateHFFirmware.IsChecked = true;
                        cbUpdateHFFirmware.IsEnabled = true;
                    }
                    else if (result == "unselect")
                    {
                        cbUpdateHFFirmware.IsChecked = false;
                        cbUpdateHFFirmware.IsEnabled = true;
                    }
                }
            }
            else
            {
                // The package has no RF firmware (empty search result), so the option is disabled
                // and cleared.
                cbUpdateHFFirmware.IsEnabled = false;
                cbUpdateHFFirmware.IsChecked = false;
            }

            lblTargetFirmware.Content = version;
            lblResult.Content = "";
            gridProgress.Visibility = Visibility.Hidden;
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            btnInstall.IsEnabled = false;
            // Index 0 selects DE as the firmware language; any other index selects FR.
            firmware.firmwareLanguage = (cmbFirmwareLanguage.SelectedIndex == 0) ? "DE" : "FR";
            // The folder checks run again so that a language folder removed after the page opened
            // is not copied.
            firmware.copyAudioGerman = ((bool)cbGerman.IsChecked) && (Directory.Exists(Path.Combine(diskPath, "DE"))) ? true : false;
            firmware.copyAudioEnglish = ((bool)cbEnglish.IsChecked) && (Directory.Exists(Path.Combine(diskPath, "EN"))) ? true : false;
            firmware.copyAudioFrench = ((bool)cbFrench.IsChecked) && (Directory.Exists(Path.Combine(diskPath, "FR"))) ? true : false;
            firmware.copyHFFirmware = ((bool)cbUpdateHFFirmware.IsChecked) ? true : false;
            makeBackup = (cbBackup.IsChecked == true);

            gridProgress.Visibility = Visibility.Visible;

            // The install runs off the UI thread so the window keeps responding; the button stays
            // disabled unless a failure re-enables it.
            Thread t = new Thread(new ThreadStart(firmwareUpdate));
            t.Start();
        }

        private void firmwareUpdate()
        {
            // If there is no drive at the target path, the worker stops early, shows an error and
            // re-enables the button, and it never blocks closing.
            if (!Directory.Exists(profiPath))
            {
                setAction((string)this.FindResource("FIRMWAREUPDATE_ERROR_DRIVE_NOT_FOUND"));
                this.Dispatcher.BeginInvoke((Action)(() => { btnInstall.IsEnabled = true; }));
                return;
            }

            try
            {
                // Closing is blocked for the whole install and is allowed again on both the
                // success and the failure path.
                ProfiTXInterface.launcher.preventClose((string)this.FindResource("FIRMWAREUPDATE_RUNNING_NOCLOSE"));
                ProfiTXInterface.noclose = (string)this.FindResource("FIRMWAREUPDATE_RUNNING_NOCLOSE");

                // backup all files from the profi tx root dir
                if (makeBackup == true)
                {
                    string backupDir = Path.Combine(ProfiTXInterface.userDataPath, "Backup");
                    Directory.CreateDirectory(backupDir);

                    // The backup name carries a timestamp to the minute, plus the serial number
                    // when one is known, and uses the .ptxb extension.
                    string backupFile = "ProfiTX_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".ptxb";

                    if (ProfiTXInterface.serialNumber != "")
                    {
                        backupFile = "ProfiTX_" + ProfiTXInterface.serialNumber + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".ptxb";
                    }

                    ProfiTXBackup backup = new ProfiTXBackup(Path.Combine(backupDir, backupFile), ProfiTXInterface.rootDrive);

                    // A failed backup throws into the failure path below, so no firmware is
                    // installed when a requested backup did not succeed.
                    if (backup.start() == false)
                    {
                        throw new Exception("Error making profitx backup");
                    }
                }
                try
                {
                    // Unlock failures are ignored and the install goes ahead.
                    DeviceUnlock.unlockDir(ProfiTXInterface.rootDrive);
                }
                catch { }

                firmware.install();

                ProfiTXInterface.launcher.allowClose();
                ProfiTXInterface.noclose = null;

                this.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        FirmwareUpdateFinished finished = new FirmwareUpdateFinished(version, diskPath);
                        ProfiTXInterface.mainFrame.switchTo(finished);
                    })
                );
            }
            catch (Exception e)
            {
                // Failure resets progress, re-enables install and shows an error toast; the
                // exception details go only to the error log.
                setAction((string)this.FindResource("FIRMWAREUPDATE_FAILED"));
                ErrorLogger.write(e, "Error while PROFI TX firmware update");

                this.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        ProfiTXInterface.launcher.allowClose();
                        ProfiTXInterface.noclose = null;
                        setProgress(0);
                        btnInstall.IsEnabled = true;

                        ProfiTX.component.MessageToast toast = new ProfiTX.component.MessageToast((string)this.FindResource("FIRMWAREUPDATE_FAILED"),
                            Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()), true);
                        toast.Show();
                    })
                );
            }
        }

        private void setProgress(int progress)
        {
            // BeginInvoke queues the update, so these helpers return at once and can be called
            // from any thread.
            this.Dispatcher.BeginInvoke((System.Action)(() => { pgProgress.Value = progress; }));
        }

        private void setAction(string text)
        {
            this.Dispatcher.BeginInvoke((System.Action)(() => { lblResult.Content = text; }));
        }
    }
}
