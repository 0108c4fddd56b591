/*
 * Decides whether a connected device is handled here and, if so, which code handles it.
 * handleDevice accepts only devices whose name starts with "WS", loads locale resources into the
 * shared dict, opens the device and asks for its mode. In firmware mode this object becomes the
 * handler. In bootloader mode the reported version picks an external assembly, and that assembly's
 * IxridorInterface type gets the device instead. When no such handler exists or it declines, a
 * dialog offers a firmware update; accepting puts the device into bootloader mode with this object
 * as handler. The static launcher and device are set only when this object takes the device, and
 * OnConnectionChanged clears them and raises Finished.
 */
using System;
using System.Windows.Controls;
using Launcher.Device;
using System.Collections.Generic;
using Ixridor_Dispatcher.Communication;
using Ixridor_Dispatcher.Communication.messages;
using Ixridor_Dispatcher.pages;
using Ixridor_Dispatcher.util;
using System.Windows;
using System.IO;

namespace Ixridor_Dispatcher
{
    [Serializable]
    class IxridorDispatcher : HandlerInterface, HandlerResultInterface
    {
       /// <summary>
       /// Shared with the rest of the dispatcher. It is set only when this object takes a device
       /// and reset to null when the connection state changes.
       /// </summary>
       public static LauncherInterface launcher;
        /// <summary>
        /// Language strings for the chosen locale, built in handleDevice and merged into each
        /// QuestionWindow. It stays null until a WS device is seen.
        /// </summary>
        public static ResourceDictionary dict = null;
        /// <summary>
        /// A percent value from the launcher data turned into a factor, e.g. "125" gives 1.25.
        /// </summary>
        public  static double scale = 1.0;
        public static DeviceInterface device;
        /// <summary>
        /// Raised from OnConnectionChanged. The subscribers are dropped right after, so each
        /// subscription fires at most once.
        /// </summary>
        public  event EventHandler Finished;

        /// <summary>
        /// Returns this object, a handler from the version-specific assembly, or null when the
        /// device is not taken. It reads the launcher keys "scale", "app_dir" and "locale"; a
        /// missing key throws from the dictionary indexer.
        /// </summary>
        public HandlerResultInterface handleDevice(LauncherInterface launcher, DeviceInterface device)
        {
            // Computed for every device, before the name check.
            scale = Convert.ToDouble(launcher.getData()["scale"])/100.0;
           
          if(device.name.StartsWith("WS"))
            {

                Dictionary<string, string> settings = launcher.getData();
                IxridorFirmwareTypes.load(settings["app_dir"], settings["locale"]); 

                dict = new ResourceDictionary();
                dict.Source = new Uri("pack://application:,,,/Ixridor Dispatcher;component/res/lang/" + settings["locale"] + ".xaml", UriKind.RelativeOrAbsolute);

                // Each request below is followed by exactly one readMessage call. A null reply or
                // a reply with another message ID ends at the dispose below, with a null result.
                IxridorDevice.getInstance().open(device.port);
                // Query the device mode
                IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.GETDEVICEMODE);
                Message message = IxridorDevice.getInstance().readMessage();
                if (message != null)
                {
                    if (message.messageID == BootloaderDeviceModeMessage.GETDEVICEMODE)
                    {
                        BootloaderDeviceModeMessage modeMessage = new BootloaderDeviceModeMessage(message.data);
                        // Mode 0 is treated as firmware mode; any other value goes on to the
                        // version query.
                        if (modeMessage.mode == 0)
                        {   // in firmware mode
                            IxridorDevice.getInstance().ConnectionStateChanged += OnConnectionChanged;
                            IxridorDispatcher.launcher = launcher;
                            IxridorDispatcher.device = device;
                            return this;
                        }

                        // device is in bootloader mode
                        IxridorDevice.getInstance().sendMessage(BootloaderVersionMessage.GETVERSION);
                        message = IxridorDevice.getInstance().readMessage();
                        if (message != null)
                        {
                            if (message.messageID == BootloaderVersionMessage.GETVERSION)
                            {
                                BootloaderVersionMessage versionMessage = new BootloaderVersionMessage(message.data);
                                String versionName;
                                // versionName is filled for the dialog text even when the assembly
                                // file turns out not to exist.
                                String assemblyFile = VersionHelper.getAssemblyFile(settings["app_dir"], versionMessage, out versionName);
                                if (!File.Exists(assemblyFile))
                                {
                                    //if the file does not exist make a window with expleining to update the firmware
                                    QuestionWindow questionWindow = new QuestionWindow(); ;
                                    questionWindow.Resources.MergedDictionaries.Add(dict);
                                    questionWindow.Title = (String)questionWindow.FindResource("NOT_SUPPORTED_UPDATEFIRMWARE_TITLE");
                                    // $VERSION$ in the localized text is replaced by the version
                                    // name from VersionHelper.
                                    questionWindow.Content = ((String)questionWindow.FindResource("NOT_SUPPORTED_UPDATEFIRMWARE_TEXT")).Replace("$VERSION$", versionName);
                                    questionWindow.Owner = launcher.getMainWindow();
                                    questionWindow.ShowDialog();

                                    // Only when the user accepts does the device get put into
                                    // bootloader mode and this object stay the handler. Cancel
                                    // closes the device and returns null.
                                    if (questionWindow.WasOK == true)
                                    {
                                        IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_BOOTLOADER);
                                        IxridorDevice.getInstance().ConnectionStateChanged += OnConnectionChanged;
                                        IxridorDispatcher.launcher = launcher;
                                        IxridorDispatcher.device = device;
                                        return this;
                                    }
                                    IxridorDevice.dispose(true);
                                    return null;
                                }

                                
                                // LoadFile takes an absolute path; the file is known to exist at
                                // this point.
                                System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(assemblyFile);
                                HandlerInterface handler = null;

                                foreach (Type type in assembly.GetTypes())
                                {
                                    // If several types are named IxridorInterface, the last one
                                    // found wins. If none is found, the update prompt below is
                                    // shown.
                                    if (type.Name == "IxridorInterface")
                                    {
                                        handler = (HandlerInterface)Activator.CreateInstance(type);
                                    }
                                }

                                // The device is closed before the loaded handler gets it. It is
                                // reopened below only if the user accepts the update prompt.
                                IxridorDevice.dispose(false);

                                HandlerResultInterface resultHandler = null;

                                if (handler != null)
                                {
                                    // The loaded handler decides on its own. A null result here,
                                    // like a missing handler type, leads to the update prompt.
                                    resultHandler = handler.handleDevice(launcher, device);
                                }
                                if (resultHandler == null)
                                {
                                    QuestionWindow questionWindow = new QuestionWindow();
                                    questionWindow.Resources.MergedDictionaries.Add(dict);
                                    questionWindow.Title = (String)questionWindow.FindResource("NOT_SUPPORTED_UPDATEFIRMWARE_TITLE");
                                    questionWindow.Content = ((String)questionWindow.FindResource("NOT_SUPPORTED_UPDATEFIRMWARE_TEXT")).Replace("$VERSION$", versionName);
                                    questionWindow.Owner = launcher.getMainWindow();
                                    questionWindow.ShowDialog();
                                    if (questionWindow.WasOK == true)
                                    {
                                        // Reopens the port that was closed before delegation, so
                                        // the bootloader command can be sent.
                                        IxridorDevice.getInstance().open(device.port);
                                        IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_BOOTLOADER);
                                        IxridorDevice.getInstance().ConnectionStateChanged += OnConnectionChanged;
                                        IxridorDispatcher.launcher = launcher;
                                        IxridorDispatcher.device = device;
                                        resultHandler = this;
                                    }

                                }
                                return resultHandler;
                            }
                        }
                    }
                }
                // we do not know the mode... close the device...
                IxridorDevice.dispose(true);
            }
            // Non-WS devices and every unanswered or unexpected reply end here with null.
            return null;
        }


        public bool showMainMenuItems()
        {
            return true;
        }

        /// <summary>
        /// Chooses the page. When the launcher data holds "ixridor_firmwareupdate", it builds a
        /// FirmwareUpdate page for that value, taking the firmware type from "ixridor_firmwaretype"
        /// or "ixridor" by default. Otherwise it builds the selection page.
        /// </summary>
        public UserControl getWindow()
        {
            UserControl window = null;
            if (launcher.getData().ContainsKey("ixridor_firmwareupdate") == true)
            {
                string firmware = launcher.getData()["ixridor_firmwareupdate"];
                string firmwareType = "ixridor";

                if (launcher.getData().ContainsKey("ixridor_firmwaretype") == true)
                {
                    firmwareType = launcher.getData()["ixridor_firmwaretype"];
                }

                // Both keys are overwritten with empty strings, not removed, after their values
                // are read.
                launcher.setData("ixridor_firmwareupdate", "");
                launcher.setData("ixridor_firmwaretype", "");
                window = new FirmwareUpdate(firmwareType, firmware);
            }
            else
            {
                window = new FirmwareUpdateSelection();               
            }

            return window;
        }

        public string getDeviceName()
        {
            return "IXRIDOR";
        }
        /// <summary>
        /// Runs on any ConnectionStateChanged from the device, which is subscribed only when this
        /// object took the device. It clears the shared state, closes the device and notifies
        /// Finished listeners.
        /// </summary>
        private void OnConnectionChanged(Object sender, EventArgs args)
        {
            device = null;
            launcher = null;
            IxridorDevice.dispose(true);
            

            if (this.Finished != null)
            {
                this.Finished(this, EventArgs.Empty);
            }
            this.Finished = null;

        }
    }
}
