using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Launcher.Device;
using CurrentSensor.pages;
using System.Windows;
using CurrentSensor.communication;
using CurrentSensor.util;

namespace CurrentSensor
{
    /**
     * This class implements the Launcher Plugin interface
     */
    [Serializable()]
    public class CurrentSensorInterface : HandlerInterface, HandlerResultInterface
    {
        // Internal switch for controlling the RCInputThread
        public static bool rcInputEnabled = false;
        // Current used ResourceDictionary for styling
        public static ResourceDictionary dict = null;
        // Switch to control the GetData Thread
        public static bool statusUpdateRunning = true;
        // Indicator, if StatusUpdate Thread has ended
        public static bool statusUpdateEnded = false;
        // Indikator, if msb clash has been detected. If so, don't set msg update interval
        public static bool msbClashDetected = false;
        // Path for user data directory
        public static string userDataPath = "";

        // Used for notifying Launcher about quitting
        private EventHandler finish;

        // Always used device and launcher instances
        public static DeviceInterface device = null;
        public static LauncherInterface launcher = null;

        // MainWindow instance
        public static PluginFrame window = null;

        /**
         * Public construtor
         */
        public CurrentSensorInterface()
        {
        }

        /**
         * This Method is invoked from the Launcher.
         * This plugin checks if the device is suitable for its functions, and keeps references for further communication
         */
        public HandlerResultInterface handleDevice(LauncherInterface launcher, DeviceInterface device)
        {
            // Accept only current sensor or cell sensor devices
            if (device.name.StartsWith("SNPS") || device.name.StartsWith("SNCS"))
            {
                // The SNPS prefix selects "current"; every other accepted name, which can only
                // start with SNCS here, selects "cell". getDeviceName builds its resource key from
                // this value.
                if (device.name.StartsWith("SNPS"))
                {
                    Device.getInstance().type = "current";
                }
                else
                {
                    Device.getInstance().type = "cell";
                }
                // Runs before any resource lookup below, since the language and style URIs are
                // built from the assembly name.
                UITool.setAssemblyName();

                // Load Language
                StringResource.clear();
                // The launcher data must contain a "locale" entry; a missing key throws here and
                // the device is not taken.
                StringResource.load(launcher.getData()["locale"]);

                // A fresh dictionary is made for each accepted device, so styles follow the locale
                // given on this call.
                dict = new ResourceDictionary();
                dict.Source = UITool.getResourceURI("res\\lang\\" + launcher.getData()["locale"] + ".xaml");

                MessageFactory.getInstance().load(ResourceManager.getStringResource("res/messages.xml"));

                // The static references are kept only after every load step has succeeded, so a
                // failure above leaves the earlier instances in place.
                CurrentSensorInterface.launcher = launcher;
                CurrentSensorInterface.device = device;

                // The trailing backslash marks this as a directory, so later Combine calls put
                // file names inside it.
                userDataPath = System.IO.Path.Combine(launcher.getData()["user_data_dir"], "Current Sensor\\");

                return this;
               
            }
            // Returning null tells the launcher this plug-in does not handle the device.
            return null;
        }

        /**
         * Returns the MainWindow
         */
        public UserControl getWindow()
        {
            // The window is built once per connection; OnConnectionChanged clears it on disconnect
            // so the next call starts again.
            if(window == null)
            {
                // Subscribed only when a new window is made, which keeps one handler for each
                // connection.
                Device.getInstance().ConnectionStateChanged += OnConnectionChanged;
                statusUpdateRunning = true;             // Set Status-Update flag for Status Thread
                statusUpdateEnded = false;              // Reset status-end flag for Status Thread
                msbClashDetected = false;               // Reset MSB-Clash Flag

                // Create main window
                window = new PluginFrame();

                // Launch datamodell transfer
                window.connect();
            }
            return window;
        }
        public string getDeviceName()
        {
            return StringResource.getResourceString("DEVICETYPE_" + Device.getInstance().type.ToUpper());
        }

        /**
         * Should menu items be shown. Not used yet
         */
        public bool showMainMenuItems()
        {
            return true;
        }

        /// <summary>
        /// Custom accessors combine and remove handlers with a compare-and-swap loop, so concurrent
        /// subscribers do not overwrite each other.
        /// </summary>
        public event EventHandler Finished
        {
            add
            {
                EventHandler handler2;
                EventHandler finished = this.finish;
                do
                {
                    handler2 = finished;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    // If another thread changed finish in the meantime, the loop retries with the
                    // newer delegate.
                    finished = Interlocked.CompareExchange<EventHandler>(ref this.finish, handler3, handler2);
                }
                while (finished != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler finished = this.finish;
                do
                {
                    handler2 = finished;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    finished = Interlocked.CompareExchange<EventHandler>(ref this.finish, handler3, handler2);
                }
                while (finished != handler2);
            }
        }

        private void OnConnectionChanged(object sender, EventArgs args)
        {
            // Only the transition to disconnected is handled; connect notifications are ignored.
            if (!Device.getInstance().connected())
            {
                CurrentSensorInterface.device = null;
                CurrentSensorInterface.launcher = null;
                CurrentSensorInterface.window = null;
                Device.dispose();
                MessageFactory.dispose();
                // Finished is raised after the statics are cleared, so listeners see the plug-in
                // already reset.
                if (this.finish != null)
                {
                    this.finish(this, EventArgs.Empty);
                }
                // Dropping the handlers means a later disconnect does not notify the same
                // listeners twice.
                this.finish = null;
            }
        }
    }


}
