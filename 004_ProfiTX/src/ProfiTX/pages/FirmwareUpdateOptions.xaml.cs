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
        /// <summary>
        /// Firmware version as shown in the list; its dots are stripped to build the image file
        /// name, so "1.23" becomes "PTX123DE.BIN".
        /// </summary>
        private string version;
        private string diskPath;
        private string profiPath;
        /// <summary>
        /// Last value passed to setProgress; the copy steps read it back as their starting point.
        /// </summary>
        private int progress;
        private string firmwareLanguage;

        private bool copyHFFirmware;
        private bool copyAudioGerman;
        private bool copyAudioEnglish;
        private bool copyAudioFrench;
        private bool makeBackup;

        /// <summary>
        /// diskPath is the update package folder and profiPath the device drive. Checkboxes and the
        /// RF option are set up from what the package holds.
        /// </summary>
        public FirmwareUpdateOptions(string version, string diskPath, string profiPath)
        {
            this.version = version;
            this.diskPath = diskPath;
            this.profiPath = profiPath;

            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

            // The order of these two entries is relied on: index 0 selects the "DE" image and any
            // other index the "FR" image.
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
                // A language without its folder in the package is disabled and left unchecked, so
                // it cannot be selected.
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
            if (searchHFFirmware() != "")
            {
                cbUpdateHFFirmware.IsEnabled = true;
                cbUpdateHFFirmware.IsChecked = false;

                // The update.ini rules only apply when the device reported an RF version; "" and
                // "-" mean none is known. The checkbox then stays enabled and unchecked.
                if (ProfiTXInterface.hfVersion != "" && ProfiTXInterface.hfVersion != "-")
                {
                    try
                    {
                        // Dots become commas and the value is scaled by 100 to give an integer, so
                        // "1.05" becomes 105. This parse only yields that result under a culture
                        // whose decimal separator is a comma.
                        int hfVersionCurrent = (int)(Convert.ToDouble(ProfiTXInterface.hfVersion.Replace('.', ',')) * 100);

                        String updateIni = Path.Combine(diskPath, "update.ini");
                        if (File.Exists(updateIni))
                        {
                            String[] updateIniLines = System.IO.File.ReadAllLines(updateIni, System.Text.Encoding.Default);
                            // True while outside the [HF-UPDATE] section. Section names are
                            // compared case-insensitively, and every other section is skipped.
                            bool section = true;
                            foreach (String line in updateIniLines)
                            {
                                String lineTrim = line.Trim();

                                if (lineTrim.StartsWith("["))
                                {
                                    String part = lineTrim.Trim(new char[] { '[', ']' });
                                    section = part.ToUpper() != "HF-UPDATE";
                                }
                                else if (lineTrim != "" && !section)
                                {
                                    // Split() with no arguments splits on any whitespace, so a
                                    // double space yields an empty part and changes the part
                                    // count.
                                    String[] lineParts = lineTrim.Trim().Split();

                                    bool match = false;
                                    // Two-part rules are "<ver> <action>", where ver is "*" for
                                    // any version, ">x" for newer than x, "<x" for older than x,
                                    // or "x" for an exact match. Four-part rules are "a - b
                                    // <action>", an inclusive range.
                                    if (lineParts.Length == 2)
                                    {
                                        if (lineParts[0] == "*")
                                        {
                                            match = true;
                                        }
                                        else if (lineParts[0].StartsWith(">"))
                                        {
                                            int vers = (int)(Convert.ToDouble(lineParts[0].Substring(1).Replace('.', ',')) * 100);
                                            if (hfVersionCurrent > vers)
                                            {
                                                match = true;
                                            }
                                        }
                                        else if (lineParts[0].StartsWith("<"))
                                        {
                                            int vers = (int)(Convert.ToDouble(lineParts[0].Substring(1).Replace('.', ',')) * 100);
                                            if (hfVersionCurrent < vers)
                                            {
                                                match = true;
                                            }
                                        }
                                        else
                                        {
                                            int vers = (int)(Convert.ToDouble(lineParts[0].Replace('.', ',')) * 100);
                                            if (hfVersionCurrent == vers)
                                            {
                                                match = true;
                                            }
                                        }
                                    }
                                    else if (lineParts.Length == 4 && lineParts[1] == "-")
                                    {
                                        int ver1 = (int)(Convert.ToDouble(lineParts[0].Replace('.', ',')) * 100);
                                        int ver2 = (int)(Convert.ToDouble(lineParts[2].Replace('.', ',')) * 100);

                                        if (hfVersionCurrent >= ver1 && hfVersionCurrent <= ver2)
                                        {
                                            match = true;
                                        }
                                    }

                                    // Only the first matching line counts. An unknown action still
                                    // stops the search and leaves the checkbox in its default
                                    // state.
                                    if (match)
                                    {
                                        string result = lineParts[lineParts.Length -1].ToLower();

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
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                cbUpdateHFFirmware.IsEnabled = false;
                cbUpdateHFFirmware.IsChecked = false;
            }

            lblTargetFirmware.Content = version;
            lblResult.Content = "";
            gridProgress.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The options are copied into fields here because the worker thread must not read WPF
        /// controls.
        /// </summary>
        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            btnInstall.IsEnabled = false;
            firmwareLanguage = (cmbFirmwareLanguage.SelectedIndex == 0) ? "DE" : "FR";
            // The folder is checked again because the package may have changed since the page was
            // built.
            copyAudioGerman = ((bool)cbGerman.IsChecked) && (Directory.Exists(Path.Combine(diskPath, "DE"))) ? true : false;
            copyAudioEnglish = ((bool)cbEnglish.IsChecked) && (Directory.Exists(Path.Combine(diskPath, "EN"))) ? true : false;
            copyAudioFrench = ((bool)cbFrench.IsChecked) && (Directory.Exists(Path.Combine(diskPath, "FR"))) ? true : false;
            copyHFFirmware = ((bool)cbUpdateHFFirmware.IsChecked) ? true : false;
            makeBackup = (cbBackup.IsChecked == true);

            gridProgress.Visibility = Visibility.Visible;

            // The copy runs off the UI thread. All later UI updates go through
            // Dispatcher.BeginInvoke in setProgress and setAction.
            Thread t = new Thread(new ThreadStart(firmwareUpdate));
            t.Start();
        }

        private void firmwareUpdate()
        {
            // Returns without re-enabling btnInstall, so the page stays locked until it is
            // reloaded.
            if (!Directory.Exists(profiPath))
            {
                setAction((string)this.FindResource("FIRMWAREUPDATE_ERROR_DRIVE_NOT_FOUND"));
                return;
            }

            try
            {
                // backup all files from the profi tx root dir
                if (makeBackup == true)
                {
                    string backupDir = Path.Combine(ProfiTXInterface.userDataPath, "Backup");
                    Directory.CreateDirectory(backupDir);

                    // Timestamp down to the minute. Two backups in the same minute use the same
                    // name.
                    string backupFile = "ProfiTX_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".ptxb";

                    if (ProfiTXInterface.serialNumber != "")
                    {
                        backupFile = "ProfiTX_" + ProfiTXInterface.serialNumber + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".ptxb";
                    }

                    ProfiTXBackup backup = new ProfiTXBackup(Path.Combine(backupDir, backupFile), ProfiTXInterface.rootDrive);

                    if (backup.start() == false)
                    {
                        throw new Exception("Error making profitx backup");
                    }
                }
                try
                {
                    DeviceUnlock.unlockDir(ProfiTXInterface.rootDrive);
                }
                catch { }

                // Closing the window is blocked from here on. Every exit after this point must
                // call allowClose, which the success path and the catch block both do.
                ProfiTXInterface.launcher.preventClose((string)this.FindResource("FIRMWAREUPDATE_RUNNING_NOCLOSE"));
                ProfiTXInterface.noclose = (string)this.FindResource("FIRMWAREUPDATE_RUNNING_NOCLOSE");

                // copy new firmware
                setAction((string)this.FindResource("FIRMWAREUPDATE_ACTION_COPY_FIRMWARE"));

                string updateDir = Path.Combine(profiPath, "UPDATE");
                Directory.CreateDirectory(updateDir);

                // Example: version "1.23" with language "FR" gives "PTX123FR.BIN".
                string sourceFile = "PTX" + version.Replace(".", "") + firmwareLanguage + ".BIN";
                string origin = Path.Combine(diskPath, sourceFile);
                string target = Path.Combine(updateDir, sourceFile);

                setProgress(25);

                File.Copy(origin, target, true);

                // HF-Firmware Update
                if (copyHFFirmware)
                {
                    if (searchHFFirmware() != "")
                    {
                        String hfFirmware = searchHFFirmware();
                        origin = Path.Combine(diskPath, hfFirmware);
                        target = Path.Combine(updateDir, hfFirmware);

                        File.Copy(origin, target, true);
                    }
                }

                // copy audio files
                setProgress(50);

                // The second half of the bar, 50 to 100, is split evenly among the selected
                // languages. With three languages each gets 50/3 = 16, so the bar can stop at 98
                // before the final setProgress(100).
                int copyTotal = ((copyAudioGerman) ? 1 : 0) + ((copyAudioEnglish) ? 1 : 0) + ((copyAudioFrench) ? 1 : 0);

                int progressAll = 50;

                if (copyTotal > 0)
                {
                    progressAll = 50 / copyTotal;
                }

                // copy german audio
                if (copyAudioGerman == true)
                {
                    int startProgress = getProgress();

                    setAction((string)this.FindResource("FIRMWAREUPDATE_ACTION_COPY_GERMAN"));

                    origin = Path.Combine(diskPath, "DE");
                    target = Path.Combine(profiPath, "AUDIO\\DE");

                    DirectoryCopy dc = new DirectoryCopy(origin, target, true);

                    dc.fileExtensionOK.Add(".wav");
                    dc.fileExtensionOK.Add(".ndx");

                    int fileCountAll = dc.getFileCount();
                    int fileCount = 0;

                    // Runs once per copied file. The running value is startProgress plus that
                    // language's share, scaled by files done over total files.
                    dc.FileCopied += delegate(object obj, EventArgs args)
                    {
                        fileCount++;
                        this.setProgress(startProgress + (int)(((double)fileCount / (double)fileCountAll) * progressAll));
                        this.setAction((string)this.FindResource("FIRMWAREUPDATE_ACTION_COPY_GERMAN") + " (" + fileCount + "/" + fileCountAll + ")");
                    };

                    dc.copy();

                    // Snaps to the end of this language's share in case no FileCopied events
                    // fired.
                    setProgress(startProgress + progressAll);
                }

                // copy english audio
                if (copyAudioEnglish == true)
                {
                    int startProgress = getProgress();

                    setAction((string)this.FindResource("FIRMWAREUPDATE_ACTION_COPY_ENGLISH"));

                    origin = Path.Combine(diskPath, "EN");
                    target = Path.Combine(profiPath, "AUDIO\\EN");

                    DirectoryCopy dc = new DirectoryCopy(origin, target, true);

                    dc.fileExtensionOK.Add(".wav");
                    dc.fileExtensionOK.Add(".ndx");

                    int fileCountAll = dc.getFileCount();
                    int fileCount = 0;

                    dc.FileCopied += delegate(object obj, EventArgs args)
                    {
                        fileCount++;
                        this.setProgress(startProgress + (int)(((double)fileCount / (double)fileCountAll) * progressAll));
                        this.setAction((string)this.FindResource("FIRMWAREUPDATE_ACTION_COPY_ENGLISH") + " (" + fileCount + "/" + fileCountAll + ")");
                    };

                    dc.copy();

                    setProgress(startProgress + progressAll);
                }

                // copy french audio
                if (copyAudioFrench == true)
                {
                    int startProgress = getProgress();

                    setAction((string)this.FindResource("FIRMWAREUPDATE_ACTION_COPY_FRENCH"));

                    origin = Path.Combine(diskPath, "FR");
                    target = Path.Combine(profiPath, "AUDIO\\FR");

                    DirectoryCopy dc = new DirectoryCopy(origin, target, true);

                    dc.fileExtensionOK.Add(".wav");
                    dc.fileExtensionOK.Add(".ndx");

                    int fileCountAll = dc.getFileCount();
                    int fileCount = 0;

                    dc.FileCopied += delegate(object obj, EventArgs args)
                    {
                        fileCount++;
                        this.setProgress(startProgress + (int)(((double)fileCount / (double)fileCountAll) * progressAll));
                        this.setAction((string)this.FindResource("FIRMWAREUPDATE_ACTION_COPY_FRENCH") + " (" + fileCount + "/" + fileCountAll + ")");
                    };

                    dc.copy();

                    setProgress(startProgress + progressAll);
                }

                // PROFI-TX to user screen
                if(File.Exists(Path.Combine(ProfiTXInterface.rootDrive, "Device.ini")) == true)
                {
                    File.Delete(Path.Combine(ProfiTXInterface.rootDrive, "Device.ini"));
                }

                setProgress(100);
                setAction((string)this.FindResource("FIRMWAREUPDATE_SUCCESS"));

                ProfiTXInterface.launcher.allowClose();
                ProfiTXInterface.noclose = null;

                // Page navigation has to run on the UI thread.
                this.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        FirmwareUpdateFinished finished = new FirmwareUpdateFinished(version, diskPath);
                        ProfiTXInterface.mainFrame.switchTo(finished);
                    })
                );
            }
            catch (Exception e)
            {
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

        /// <summary>
        /// Returns the upper-cased name of the first file matching PTX*RF.HEX in the package, or ""
        /// if none is found. The order of GetFiles is not guaranteed, so with several matches any
        /// one of them may be picked.
        /// </summary>
        private String searchHFFirmware()
        {
            String hf = "";

            String[] files = Directory.GetFiles(diskPath);
            foreach (String item in files)
            {
                String file = Path.GetFileName(item).ToUpper();

                if (file.StartsWith("PTX") && file.EndsWith("RF.HEX"))
                {
                    hf = file;
                    break;
                }
            }

            return hf;
        }

        private void setProgress(int progress)
        {
            this.progress = progress;
            // The parameter shadows the field, and the lambda uses the parameter value passed in.
            this.Dispatcher.BeginInvoke((System.Action)(() => { pgProgress.Value = progress; }));
        }

        private int getProgress()
        {
            return progress;
        }

        private void setAction(string text)
        {
            this.Dispatcher.BeginInvoke((System.Action)(() => { lblResult.Content = text; }));
        }
    }
}
