/*
 * Runs the firmware install for one chosen version folder. The constructor checks the radio button
 * for the connected device and disables any model whose zip (C3_7K, C3_9K or C3_12K) is missing
 * from that folder. Clicking install captures the choices on the UI thread and starts
 * firmwareUpdate on a worker thread. The worker optionally backs up the device, unlocks its
 * folders, extracts the zip to the device root and then opens FirmwareUpdateFinished. The worker
 * updates controls through Dispatcher.BeginInvoke, by way of setProgress and setAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CockpitSX.component;
using CockpitSX;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using CockpitSX.util;
using System.Windows.Threading;
using System.Threading;


namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateOptions.xaml
    /// </summary>
    public partial class FirmwareUpdateOptions : UserControl
    {
        String version;
        String updateFile;
        String deviceName;
        /// <summary>
        /// diskPath is the firmware version folder that holds the zips, and profiPath is the device
        /// root drive the package is extracted to; FirmwareUpdate passes them in that order.
        /// </summary>
        String diskPath;
        String profiPath;

        /// <summary>
        /// This holds the last value given to setProgress, which getProgress returns.
        /// </summary>
        int progress = 0;
        bool makeBackup;

        public FirmwareUpdateOptions(String version, String diskPath, String profiPath)
        {
            this.version = version;
            this.diskPath = diskPath;
            this.profiPath = profiPath;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            // An unknown or empty device name leaves no radio checked and install disabled until
            // OnRadioTypeChange enables it again.
            if (CockpitSXInterface.deviceName == "COCKPIT SX 7")
                this.radioCockpit7.IsChecked = true;
            else if (CockpitSXInterface.deviceName == "COCKPIT SX 9")
                this.radioCockpit9.IsChecked = true;
            else if (CockpitSXInterface.deviceName == "COCKPIT SX 12")
                this.radioCockpit12.IsChecked = true;
            else
                this.btnInstall.IsEnabled = false;

            // Check if firmwares exist
            if (!File.Exists(Path.Combine(diskPath, "C3_7K.zip")))
            {
                // If the model being disabled was the preselected one, install is disabled too,
                // because no radio stays checked; the other models remain selectable.
                if (this.radioCockpit7.IsChecked == true)
                    this.btnInstall.IsEnabled = false;
                this.radioCockpit7.IsChecked = false;
                this.radioCockpit7.IsEnabled = false;
            }
            if (!File.Exists(Path.Combine(diskPath, "C3_9K.zip")))
            {
                if (this.radioCockpit9.IsChecked == true)
                    this.btnInstall.IsEnabled = false;
                this.radioCockpit9.IsChecked = false;
                this.radioCockpit9.IsEnabled = false;
            }
            if (!File.Exists(Path.Combine(diskPath, "C3_12K.zip")))
            {
                if (this.radioCockpit12.IsChecked == true)
                    this.btnInstall.IsEnabled = false;
                this.radioCockpit12.IsChecked = false;
                this.radioCockpit12.IsEnabled = false;
            }

            this.lblTargetFirmware.Content = version;
            this.lblResult.Content = "";
            this.gridProgress.Visibility = Visibility.Collapsed;
            setProgress(0);
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            // Install is disabled at once so a second click cannot start another thread, and both
            // failure paths enable it again.
            btnInstall.IsEnabled = false;
            // The checkbox and radio states are read here on the UI thread, because WPF controls
            // cannot be read from the worker thread started below.
            makeBackup = this.cbBackup.IsChecked == true;
            
            // The 7 model is the default; a checked 9 or 12 radio overrides it.
            updateFile = Path.Combine(diskPath, "C3_7K.zip");
            deviceName = (String)this.FindResource("FIRMWAREUPDATE_RADIOTYPE_7");

            if (radioCockpit9.IsChecked == true)
            {
                deviceName = (String)this.FindResource("FIRMWAREUPDATE_RADIOTYPE_9");
                updateFile = Path.Combine(diskPath, "C3_9K.zip");
            }
            else if (radioCockpit12.IsChecked == true)
            {
                deviceName = (String)this.FindResource("FIRMWAREUPDATE_RADIOTYPE_12");
                updateFile = Path.Combine(diskPath, "C3_12K.zip");
            }

            this.gridProgress.Visibility = Visibility.Visible;
            Thread thread = new Thread(firmwareUpdate);
            thread.Start();
        }

        private void OnRadioTypeChange(object sender, RoutedEventArgs e)
        {
            btnInstall.IsEnabled = true;
        }

        private void firmwareUpdate()
        {
            // CHECK DRIVE EXISTS
            if (!Directory.Exists(this.profiPath))
            {
                setAction((String)this.FindResource("FIRMWAREUPDATE_ERROR_DRIVE_NOT_FOUND"));
                this.Dispatcher.BeginInvoke((Action)(() => { btnInstall.IsEnabled = true; }));
                return;
            }

            try
            {
                // Closing is blocked until the copy ends; the success path and the catch block
                // both allow it again.
                CockpitSXInterface.launcher.preventClose((String)this.FindResource("FIRMWAREUPDATE_RUNNING_NOCLOSE"));
                CockpitSXInterface.noclose = (String)this.FindResource("FIRMWAREUPDATE_RUNNING_NOCLOSE");

                // CREATE BACKUP
                if (makeBackup == true)
                {
                    setAction((String)this.FindResource("FIRMWAREUPDATE_CREATEBACKUP"));

                    String backupPath = Path.Combine(CockpitSXInterface.userDataPath, "Backup");
                    Directory.CreateDirectory(backupPath);

                    // Backups are named CockpitSX_yyyyMMddHHmm.csxb, with the serial number and an
                    // underscore inserted after CockpitSX_ when one is known. A failed backup
                    // throws, so the update does not go on without the backup that was asked for.
                    String backupName = "CockpitSX_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".csxb";
                    if (CockpitSXInterface.serialNumber != "")
                    {
                        backupName = "CockpitSX_" + CockpitSXInterface.serialNumber + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".csxb";
                    }
                    CockpitSXBackup backup = new CockpitSXBackup(Path.Combine(backupPath, backupName), CockpitSXInterface.rootDrive);

                    if (!backup.start())
                    {
                        throw new Exception("Error making profitx backup");
                    }
                }
                // Each folder is unlocked in its own try, so a failure in one is ignored and stops
                // neither the other folders nor the update.
                try
                {
                    DeviceUnlock.unlockDir(Path.Combine(CockpitSXInterface.rootDrive, "UPDATES"));
                }
                catch { }

                try
                {
                    DeviceUnlock.unlockDir(Path.Combine(CockpitSXInterface.rootDrive, "AUDIO"));
                }
                catch { }
                try
                {
                    DeviceUnlock.unlockDir(Path.Combine(CockpitSXInterface.rootDrive, "IMAGES"));
                }
                catch { }
                try
                {
                    DeviceUnlock.unlockDir(Path.Combine(CockpitSXInterface.rootDrive, "LANGUAGE"));
                }
                catch { }
                try
                {
                    DeviceUnlock.unlockDir(Path.Combine(CockpitSXInterface.rootDrive, "MODELDATA"));
                }
                catch { }
                try
                {
                    DeviceUnlock.unlockDir(Path.Combine(CockpitSXInterface.rootDrive, "USERDATA"));
                }
                catch { }

                // COPY FIRMWARE
                setAction((String)this.FindResource("FIRMWAREUPDATE_ACTION_COPY_FIRMWARE"));

                // setProgress is passed as the progress callback for the extraction, and 100 is
                // set afterwards so the bar ends full whatever the last callback reported.
                FirmwarePackage.extract(this.updateFile, this.profiPath, setProgress);
                setProgress(100);

                setAction((String)this.FindResource("FIRMWAREUPDATE_SUCCESS")); // SUCCESS
                CockpitSXInterface.launcher.allowClose();
                CockpitSXInterface.noclose = null;

                // The finished page receives diskPath, the firmware folder, and reads its info
                // text from there.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    FirmwareUpdateFinished finishedPage = new FirmwareUpdateFinished(version, deviceName, diskPath);
                    CockpitSXInterface.mainFrame.switchTo(finishedPage);
                }));

            }
            catch (Exception e)
            {
                // On failure the status is shown, and then the UI thread allows closing again,
                // resets the bar to 0 and enables install so the user can retry.
                setAction((String)this.FindResource("FIRMWAREUPDATE_FAILED"));
                ErrorLogger.write(e, "Error while COCKPIT SX firmware update");

                this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        CockpitSXInterface.launcher.allowClose();
                        CockpitSXInterface.noclose = null;
                        setProgress(0);
                        btnInstall.IsEnabled = true;
                         MessageToast toast = new MessageToast((String)this.FindResource("FIRMWAREUPDATE_FAILED"),
                            Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()), true);
                        toast.Show();
                    }));
            }
        }

        private void setProgress(int progress)
        {
            // The lambda uses the parameter rather than the field, so each queued update shows the
            // value it was called with even if the field changes before it runs.
            this.progress = progress;
            this.Dispatcher.BeginInvoke((Action)(() => { this.pgProgress.Value = progress; }));
        }

        private int getProgress()
        {
            return this.progress;
        }

        private void setAction(String text)
        {
            // This is called from the worker thread, so the label is set through the dispatcher.
            this.Dispatcher.BeginInvoke((Action)(() => { this.lblResult.Content = text; }));
        }
    }
}
