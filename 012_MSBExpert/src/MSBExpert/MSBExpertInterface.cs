/*
 * Hooks the plugin into the launcher for devices whose name starts with "ERSC" and tears it down
 * when the device disconnects. handleDevice runs first: it loads locale strings, the XAML resource
 * dictionary and messages, stores launcher and device in static fields shared with the rest of the
 * plugin, and creates the user data folder, returning itself as the result handler or null for
 * other devices. getWindow then builds the frame once and listens for connection changes, and
 * OnConnectionChanged clears that static state and raises Finished when the link drops.
 */
using System;
using System.IO;
using System.Windows;
using Launcher.Device;
using MSBExpert.communication;
using MSBExpert.util;
using MSBExpert.pages;

namespace MSBExpert {
    [Serializable]
    public class MSBExpertInterface : HandlerInterface, HandlerResultInterface {
        
        public static bool rcInputEnabled = false;
        public static DeviceInterface device;
        public static LauncherInterface launcher;
        public static PluginFrame window;
        public static ResourceDictionary dict = null;
        public static Boolean msbClashDetected = false;
        public static String userDataPath = "";
        public event EventHandler Finished;

        public MSBExpertInterface() {
        }

        public HandlerResultInterface handleDevice(
                        LauncherInterface launcher,
                        DeviceInterface device) {
            if (device.name.StartsWith("ERSC")) {
                // setAssemblyName must come before the loads below, because every pack URI they
                // build embeds UITool.ASSEMBLYNAME; clear comes before load because load adds keys
                // with Dictionary.Add, which throws on keys left from an earlier locale.
                UITool.setAssemblyName();
                StringResource.clear();
                StringResource.load(launcher.getData()["locale"]);
                MSBExpertInterface.dict = new ResourceDictionary();
                MSBExpertInterface.dict.Source = UITool.getResourceURI("res\\lang\\" + launcher.getData()["locale"] + ".xaml");
                MessageFactory.getInstance().load(ResourceManager.getStringResource("res/messages.xml"));
                MSBExpertInterface.launcher = launcher;
                MSBExpertInterface.device = device;
                MSBExpertInterface.userDataPath = Path.Combine(launcher.getData()["user_data_dir"], "MSB Expert\\");
                Directory.CreateDirectory(MSBExpertInterface.userDataPath);
                return this;
            }
            return null;
        }
 
        public System.Windows.Controls.UserControl getWindow() {
            if (window == null) {
                // The handler is added only when no frame exists; a disconnect nulls window, so
                // the next call subscribes again and builds a fresh frame.
                Device.getInstance().ConnectionStateChanged += OnConnectionChanged;
                msbClashDetected = false;
                window = new PluginFrame();
                window.connect();
            }
            return window;
        }

        public String getDeviceName() {
            return "MSB Expert";
        }

        public Boolean showMainMenuItems() {
            return true;
        }

        private void OnConnectionChanged(Object sender, EventArgs args) {
            if (!Device.getInstance().connected()) {
                device = null;
                launcher = null;
                window = null;
                Device.dispose();
	            MessageFactory.dispose();
	            if (Finished != null) {
                    Finished(this,EventArgs.Empty);
                }
	            // Clearing Finished after raising it means each subscriber is notified at most
	            // once, and a later handleDevice cycle starts with no listeners.
	            Finished = null;
            }
        }
    }
}
