/*
 * Connects the airspeed sensor plugin to the launcher. handleDevice accepts a device only when its
 * name starts with "SNAS". It then loads the locale strings, the language resource dictionary and
 * the message definitions, and keeps the launcher and device in static fields that the pages read.
 * getWindow builds one PluginFrame and connects it. When the device reports it is disconnected,
 * OnConnectionChanged clears those statics, disposes the Device and MessageFactory singletons and
 * raises Finished. The static flags below are shared with PluginFrame's status thread and with
 * SetupEasy.
 */
using System;
using Launcher.Device;
using System.Windows;
using System.Windows.Controls;

using Speedsensor.communication;
using Speedsensor.util;
using Speedsensor.pages;

namespace Speedsensor
{
    [Serializable]
    public class SpeedsensorInterface : HandlerInterface, HandlerResultInterface
    {
        #region HandlerInterface Members

        /// <summary>
        /// Set by handleDevice and read by PluginFrame's constructor and connect, so handleDevice
        /// must run before getWindow.
        /// </summary>
        public static LauncherInterface launcher;
        public static DeviceInterface device;

        /// <summary>
        /// Cached frame. While it is null, the next getWindow builds and connects a new one.
        /// OnConnectionChanged sets it back to null on disconnect.
        /// </summary>
        public static PluginFrame window;
        /// <summary>
        /// Language dictionary that each page merges into its resources. It stays null until a
        /// matching device is handled.
        /// </summary>
        public static ResourceDictionary dict = null;
        /// <summary>
        /// Loop condition of PluginFrame's status polling thread. PluginFrame.Close sets it to
        /// false.
        /// </summary>
        public static Boolean statusUpdateRunning = true;
        /// <summary>
        /// Becomes true when the status thread exits, or at once when connect finds the loader
        /// version and starts no thread.
        /// </summary>
        public static Boolean statusUpdateEnded = false;

        /// <summary>
        /// SetupEasy sets this when two telemetry selectors share an address. While it is true, the
        /// save button shows a hint instead of sending.
        /// </summary>
        public static Boolean msbClashDetected = false;

        public HandlerResultInterface handleDevice(LauncherInterface launcher, DeviceInterface device)
        {
            // Any other device name gets null back, and nothing is loaded or stored for it.
            if (device.name.StartsWith("SNAS"))
            {

                UITool.setAssemblyName();
                StringResource.clear();
                StringResource.load(launcher.getData()["locale"]);

                dict = new ResourceDictionary();
                // The path is built from the locale, so locale "en" gives res\lang\en.xaml.
                dict.Source = UITool.getResourceURI(@"res\lang\" + launcher.getData()["locale"] + ".xaml");

                MessageFactory.getInstance().load(ResourceManager.getStringResource("res/messages.xml"));

                SpeedsensorInterface.launcher = launcher;
                SpeedsensorInterface.device = device;
                return this;
            }
            return null;
        }

        public UserControl getWindow()
        {
            if (window == null)
            {
                Device.getInstance().ConnectionStateChanged += new EventHandler(OnConnectionChanged);
                // These flags are reset so that a frame built after an earlier Close starts
                // polling again and does not inherit a stale clash.
                statusUpdateRunning = true;
                statusUpdateEnded = false;
                msbClashDetected = false;

                window = new PluginFrame();
                // connect opens the port, reads the device and starts the status thread.
                window.connect();
            }
            return window;
        }

        public String getDeviceName()
        {
            return "True Airspeed Sensor";
        }

        public Boolean showMainMenuItems()
        {
            return true;
        }
        #endregion



        /// <summary>
        /// The class is Serializable, so the handlers attached to this event are excluded from
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Finished;


        private void OnConnectionChanged(Object sender, EventArgs args)
        {
            if (!Device.getInstance().connected())
            {
                device = null;
                launcher = null;
                window = null;

                Device.dispose();
                MessageFactory.dispose();

                if (Finished != null)
                {
                    Finished(this, EventArgs.Empty);
                }
                // Clearing the event after raising it drops every subscriber, so each subscription
                // fires at most once.
                Finished = null;
            }
        }
    }
}
