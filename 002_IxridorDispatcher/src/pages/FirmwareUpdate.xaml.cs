/*
 * Runs a firmware update on a device that is in bootloader mode. The constructor asks the device
 * for its bootloader version and rejects any bootloader other than 1.1. Otherwise it fills the
 * info labels and starts a worker thread that calls FirmwareUpdater.updateFromFile, passing this
 * page as the progress sink. The updater reports back through the three FirmwareUpdateProgress
 * callbacks, and each one queues its change on the UI dispatcher. When the update ends, the
 * connection changes or the restart menu entry is chosen, Close takes the page off its Grid,
 * removes its event handlers and disposes the device.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Ixridor_Dispatcher.component;
using Ixridor_Dispatcher.Communication;
using Ixridor_Dispatcher.Communication.messages;
using Ixridor_Dispatcher.util;

namespace Ixridor_Dispatcher.pages
{
    public partial class FirmwareUpdate : UserControl, FirmwareUpdater.FirmwareUpdateProgress
    {
        /// <summary>
        /// Close stops this timer and sets it to null, so a second Close call skips that step.
        /// </summary>
        DispatcherTimer statusTimer = new DispatcherTimer();

        public FirmwareUpdate(string directory, string targetVersion)
        {
            InitializeComponent();
            // The shared dictionary must be merged before any FindResource call, because every
            // label and toast text below is looked up by resource key.
            this.Resources.MergedDictionaries.Add(IxridorDispatcher.dict);
            // The restart entry and its handler stay registered until Close removes the handler.
            IxridorDispatcher.launcher.addMainMenuItem("device_restart", (string)FindResource("MENU_RESTART_IXRIDOR"));
            IxridorDispatcher.launcher.MainMenuSelection += OnMainMenuSelection;

            // Any change of connection state closes the page, and Close removes this subscription
            // again.
            IxridorDevice.getInstance().ConnectionStateChanged += new EventHandler(OnConnectionStateChange);
            // Request and reply are read in sequence: the next message must carry the GETVERSION
            // id, and on null or any other id the labels stay empty and no update is started.
            IxridorDevice.getInstance().sendMessage(BootloaderVersionMessage.GETVERSION);
            Message versionMessage = IxridorDevice.getInstance().readMessage();
            if (versionMessage != null && versionMessage.messageID == BootloaderVersionMessage.GETVERSION)
            {
                BootloaderVersionMessage deviceVersion = new BootloaderVersionMessage(versionMessage.data);

                // check bootloader version
                if (VersionHelper.getBootloaderVersionString(deviceVersion) != "1.1")
                {
                    // not supported
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // This is queued with BeginInvoke, so it runs after the constructor has
                        // returned; the page stays open with only the bar reset and a toast shown.
                        progress.Value = 0;
                        MessageToast toast = new MessageToast((string)FindResource("FIRMWAREUPDATE_DEVICE_UNSUPPORTED"), Window.GetWindow(this), true);
                        toast.Show();
                        System.Threading.Thread.Sleep(1500);
                    }));
                    // Returning here skips both the label setup and the update thread.
                    return;
                }

                device.Content = VersionHelper.getDeviceNameString(deviceVersion);
                hardware.Content = VersionHelper.getHardwareVersionString(deviceVersion);
                TextBlock sw = new TextBlock();
                // The version is shown in bold, followed by the date, for example "1.2.3,   " and
                // then "dd.MM.yyyy, HH:mm".
                sw.Inlines.Add(new Bold(new Run(VersionHelper.getSoftwareVersionString(deviceVersion) + ",   ")));
                sw.Inlines.Add(new Run(VersionHelper.getSoftwareDateString(deviceVersion)));
                software.Content = sw;
                serial.Content = VersionHelper.getDeviceSerialString(deviceVersion);
                // The $VERSION$ placeholder in the localized text is replaced by targetVersion.
                newsoftware.Content = ((string)FindResource("FIRMWAREUPDATE_UPDATE_TO")).Replace("$VERSION$", targetVersion);

                // The update runs off the UI thread so that the dispatcher can still process the
                // progress updates it queues. preventClose and allowClose wrap the update so the
                // application can't be closed while it runs.
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    // update firmware
                    IxridorDispatcher.launcher.preventClose((string)FindResource("FIRMWAREUPDATE_RUNNING_NOCLOSE"));
                    // PAGESIZE is static on FirmwareUpdater and must be set before updateFromFile
                    // is called. It is 256 when hardware major is 1 or less and 1024 otherwise.
                    FirmwareUpdater.PAGESIZE = VersionHelper.getDeviceFirmwarePageSize(deviceVersion);
                    // For example, directory "ixridor", target "1.2.0" and device 4 on hardware
                    // 1.0 give app_dir\ixridor\1.2.0\firmware_ws_9_mlink.upd.
                    bool success = FirmwareUpdater.updateFromFile(this, System.IO.Path.Combine(IxridorDispatcher.launcher.getData()["app_dir"], directory + "\\" + targetVersion + "\\" + VersionHelper.getDeviceFirmwareFileString(deviceVersion)));
                    // Closing is allowed again whether the update succeeded or failed, before the
                    // result is handed to the UI thread.
                    IxridorDispatcher.launcher.allowClose();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The serial of the updated device is stored in the launcher data
                            // before the device is told to start its application.
                            IxridorDispatcher.launcher.setData("ixridor_firmwareupdated", VersionHelper.getDeviceSerialString(deviceVersion));
                            IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_APPLICATION);
                            MessageToast toast = new MessageToast((string)FindResource("FIRMWAREUPDATE_FINISHED"), Window.GetWindow(this), false);
                            toast.Show();
                            System.Threading.Thread.Sleep(1500);
                            Close();
                        }
                        else
                        {
                            // On failure the device is sent START_BOOTLOADER instead of
                            // START_APPLICATION.
                            IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_BOOTLOADER);
                            MessageToast toast = new MessageToast((string)FindResource("FIRMWAREUPDATE_FAILED"), Window.GetWindow(this), true);
                            toast.Show();
                            System.Threading.Thread.Sleep(1500);
                            Close();
                        }
                    }));
                });
                thread.Start();
            }
        }

        private void OnConnectionStateChange(object sender, EventArgs e)
        {
            Close();
        }

        private void OnMainMenuSelection(object sender, Launcher.MenuEventArgs e)
        {
            // Only keys with the device_ prefix are handled. device_restart starts the application
            // and closes the page, and any other device_ key shows a toast and leaves the page
            // open.
            if (e.selectedKey.StartsWith("device_") == true)
            {
                if (e.selectedKey == "device_restart") {
                    IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_APPLICATION);
                    Close();
                } else {
                    MessageToast toast = new MessageToast("Diese Funktion ist noch nicht unterstützt", Window.GetWindow(this), true);
                    toast.Show();
                    return;
                }
            }
        }

        /// <summary>
        /// Page close event
        /// </summary>
        public void Close()
        {
            if (statusTimer != null)
            {
                statusTimer.Stop();
                statusTimer = null;
            }
            // The page removes itself only from a Grid parent, and any exception from that removal
            // is swallowed.
            if (this.Parent is Grid)
            {
                try
                {
                    ((Grid)this.Parent).Children.Remove(this);
                }
                catch { }
            }
            if (IxridorDispatcher.launcher != null)
            {
                IxridorDispatcher.launcher.MainMenuSelection -= OnMainMenuSelection;
            }
            // A new EventHandler over the same method and instance compares equal to the one added
            // in the constructor, so this removes that subscription.
            IxridorDevice.getInstance().ConnectionStateChanged -= new EventHandler(OnConnectionStateChange);
            // The device is disposed last, after both handlers have been removed.
            IxridorDevice.dispose(true);
        }

        /// <summary>
        /// text is a resource key, and an unknown key leaves the label empty. In the found text,
        /// $DATA$ is replaced by replacement, so a text of "page $DATA$" with "12" shows "page 12".
        /// </summary>
        public void setFirmwareUpdateAction(string text, string replacement = "") {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                string text_val = "";
                try
                {
                    text_val = (string)FindResource(text);
                }
                catch { }
                action.Content = text_val.Replace("$DATA$", replacement);
            }));
        }

        public void setFirmwareUpdateProgress(int progress)
        {
            // This is called from the update thread, and BeginInvoke moves the change onto the UI
            // thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.progress.Value = progress;
            }));
        }
        
        public void setFirmwareUpdateProgressMaximum(int progressMax)
        {
            // The maximum is queued on the same dispatcher as the value, so both reach the bar in
            // the order they were called.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.progress.Maximum = progressMax;
            }));
        }
    }
}
