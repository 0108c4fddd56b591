using System;
using System.Reflection;
using System.IO;

using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;

using Launcher.Device;
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_1_1
{
    [Serializable]
    public class IxridorInterface : HandlerInterface, HandlerResultInterface
    {
        public static bool rcInputEnabled = false;
        public static DeviceInterface device;
        public static LauncherInterface launcher;
        public static IxridorFrame window;
        public static String userDataPath = "";
        public static ResourceDictionary dict = null;
        public static double scale = 1;
        public static bool touchInput = false;

        public IxridorInterface() 
        {
            // Resolves dependency assemblies that are embedded as manifest resources, matched by
            // file name suffix, for example PdfSharp.dll.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                Assembly assembly = null;
                string name = new AssemblyName(args.Name).Name + ".dll";
                string resourceName = Array.Find(GetType().Assembly.GetManifestResourceNames(), element => element.EndsWith(name));
                if (resourceName != null)
                {
                    using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        Byte[] data = new Byte[s.Length];
                        // A single Read is assumed to fill the whole buffer.
                        s.Read(data, 0, data.Length);
                        assembly = Assembly.Load(data);
                    }
                }
                // Null lets normal resolution go on and fail as usual when no embedded match
                // exists.
                return assembly;
            };
        }

        public HandlerResultInterface handleDevice(LauncherInterface launcher, DeviceInterface device)
        {
            // Only devices whose name starts with WS are handled; for any other, null hands the
            // device back to the launcher.
            if (device.name.StartsWith("WS"))
            {
                if (!IxridorDevice.accepts(device))
                    return null;

                // Must run before getResourceURI builds the language dictionary URI.
                UITool.setAssemblyName();

                StringResource.load(launcher.getData()["locale"]);
                dict = new ResourceDictionary();
                dict.Source = UITool.getResourceURI("res\\lang\\" + launcher.getData()["locale"] + ".xaml");

                if (launcher.getData().ContainsKey("touch_input") && launcher.getData()["touch_input"] == "true")
                {
                    touchInput = true;
                }

                // Message definitions are loaded only after both checks pass, so a refused device
                // leaves no shared state set.
                MessageFactory.getInstance().load(ResourceManager.getStringResource("res/ixridormessages.xml"));

                IxridorInterface.launcher = launcher;
                IxridorInterface.device = device;
                userDataPath = Path.Combine(launcher.getData()["user_data_dir"], "Ixridor\\");
                Directory.CreateDirectory(userDataPath);
                // The launcher gives scale as a percentage; 150 gives 1.5.
                scale = Convert.ToDouble(launcher.getData()["scale"]) / 100;

                return this;
            }
            return null;
        }

        public bool showMainMenuItems()
        {
            // Menu items stay hidden while the startup assistant is open or before a window
            // exists.
            return (window != null && window.startupAssistant == null);
        }

        public UserControl getWindow()
        {
            if (window == null)
            {
                // Subscribed once, when the first window is created; the window is recreated only
                // after a disconnect clears it.
                IxridorDevice.getInstance().ConnectionStateChanged += new EventHandler(OnConnectionChanged);
                window = new IxridorFrame();
                window.connect();
            }
            return window;
        }

        public string getDeviceName()
        {
            return "IXRIDOR " + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH;
        }

        public event EventHandler Finished;

        private void OnConnectionChanged(Object sender, EventArgs args)
        {
            // On disconnect all shared state is reset so the next handleDevice starts clean.
            if (!IxridorDevice.getInstance().connected())
            {
                device = null;
                launcher = null;
                window = null;
                IxridorDevice.dispose();
                MessageFactory.dispose();
                StringResource.clear();
                if (Finished != null)
                    Finished(this, EventArgs.Empty);
                // Cleared so that handlers from this session are not called again after a later
                // reconnect.
                Finished = null;
            }
        }
    }
}
