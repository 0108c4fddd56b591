/*
 * Plugs the COCKPIT SX tool into the launcher and holds the state its pages share. After
 * construction, registerTool loads localized strings, the XAML resource dictionary, the audio
 * language and the UI scale. When the tool's menu item is chosen, handle resets the per-session
 * static fields and returns this object, and getWindow then builds the MainFrame on first use.
 * Pages read and write the static fields directly. fireFinishEvent ends a session by notifying
 * Finished subscribers and dropping the frame, so the next session starts fresh.
 */
namespace CockpitSX
{
    using Launcher;
    using Launcher.Tool;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Linq;
    using System.Windows.Controls;
    using CockpitSX.util;
    using CockpitSX.util.audio;
    using System.Windows;

    public class CockpitSXInterface : Launcher.Tool.ToolInterface, Launcher.Tool.ToolResultInterface
    {
        public static Launcher.Tool.LauncherToolInterface launcher;
        /// <summary>
        /// Set by the constructor; fireFinishEvent dereferences it, so it may be called only after
        /// an instance exists.
        /// </summary>
        public static CockpitSXInterface instance;
        private EventHandler finish;
        public static ResourceDictionary dict = null;
        public static string deviceName = "";
        public static string rootDrive = "";
        public static string serialNumber = "";
        /// <summary>
        /// Language code for audio: registerTool picks EN for english, FR for french and DE for
        /// every other locale.
        /// </summary>
        public static string audioSelection = "DE";
        public static MainFrame mainFrame = null;
        public static bool closeWhenDisconnect = false;
        public static string noclose = null;
        public static string userDataPath;
        /// <summary>
        /// UI scale factor taken from the launcher's percentage; a "scale" value of 150 becomes
        /// 1.5.
        /// </summary>
        public static double scale = 1;

        public CockpitSXInterface()
        {
            instance = this;
            AppDomain app = AppDomain.CurrentDomain;
            // Resolves assemblies the runtime cannot find by loading a DLL embedded as a manifest
            // resource whose name ends with the requested simple name plus .dll. Returning null
            // lets the load fail as it would without this handler.
            app.AssemblyResolve += (object sender, ResolveEventArgs args) => {

                Assembly requestedAssembly = null;

                string name = new AssemblyName(args.Name).Name + ".dll";
                string resourceName = GetType().Assembly.GetManifestResourceNames().
                    FirstOrDefault(element => element.EndsWith(name));

                if (resourceName != null)
                {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        Byte[] assemblyData = new Byte[stream.Length];
                        stream.Read(assemblyData, 0, assemblyData.Length);
                        requestedAssembly = System.Reflection.Assembly.Load(assemblyData);
                    }
                }

                return requestedAssembly;
            };
        }

        /// <summary>
        /// Loads text from app_dir\cockpit_sx\&lt;locale&gt;.xml and falls back to the embedded
        /// resource. The XAML dictionary is loaded the same way from &lt;locale&gt;.xaml. The
        /// dictionary must be set before any page control is built, because those constructors
        /// merge it.
        /// </summary>
        public void registerTool(LauncherToolInterface launcher) {
            CockpitSXInterface.launcher = launcher;
            UITool.setAssemblyName();
            // info.ini is ANSI text (code page 1252), which .NET offers only through this provider.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            String basePath = System.IO.Path.Combine(launcher.getData()["app_dir"], "cockpit_sx\\");

            String locale = launcher.getData()["locale"];

            String localeFile = Path.Combine(basePath, locale + ".xml");
            if (File.Exists(localeFile))
            {
                StringResource.loadFromString(File.ReadAllText(localeFile));
            }
            else
            {
                StringResource.loadFromResource(locale);
            }
            dict = new ResourceDictionary();
            String addonLanguagePath = Path.Combine(basePath, locale + ".xaml");
            if (File.Exists(addonLanguagePath))
            {
                dict.Source = new Uri(addonLanguagePath);
            }
            else
            {
                dict.Source = UITool.getResourceURI("res\\lang\\" + locale + ".xaml");
            }

            audioSelection = "DE";
            if (launcher.getData()["locale"] == "english")
            {
                audioSelection = "EN";
            }
            if (launcher.getData()["locale"] == "french")
            {
                audioSelection = "FR";
            }
            // Dividing by 100 turns the launcher's percent into a factor; Convert throws if the
            // entry is not numeric.
            scale = Convert.ToDouble(launcher.getData()["scale"])/100;
            launcher.addToolMenuItem("cockpit_sx", StringResource.getResourceString("NAME"));
        }

        /// <summary>
        /// Handles only the cockpit_sx item. It makes sure the user data folder exists and clears
        /// the device and window state of any earlier session. It then returns this object as the
        /// result; any other item yields null.
        /// </summary>
        public ToolResultInterface handle(string menuitem)
        {
            if (menuitem == "cockpit_sx")
            {
                launcher.getData();
                userDataPath = Path.Combine(launcher.getData()["user_data_dir"], "COCKPIT SX\\");
                Directory.CreateDirectory(userDataPath);

                deviceName = "";
                rootDrive = "";
                serialNumber="";
                mainFrame = null;
                closeWhenDisconnect = false;
                noclose = null;
                return this;
            }
            return null;
        }

        /// <summary>
        /// Builds the MainFrame on first use and returns that same instance until fireFinishEvent
        /// clears it.
        /// </summary>
        public UserControl getWindow()
        {
            if (mainFrame == null)
            {
                mainFrame = new MainFrame();
            }
            return mainFrame;
        }

        public string getName()
        {
            return "COCKPIT SX Manager";
        }

        /// <summary>
        /// Notifies Finished subscribers, then drops the frame and all handlers, so a later session
        /// gets a new MainFrame and must subscribe again.
        /// </summary>
        public static void fireFinishEvent()
        {
            if (instance.finish != null)
            {
                instance.finish(instance, System.EventArgs.Empty);
            }
            mainFrame = null;
            instance.finish = null;
        }

        /// <summary>
        /// These explicit accessors store handlers in the private finish delegate, which
        /// fireFinishEvent invokes and then clears.
        /// </summary>
        public event EventHandler Finished
        {
            add
            {
                finish = (EventHandler)Delegate.Combine(finish, value);
            }
            remove
            {
                finish = (EventHandler)Delegate.Remove(finish, value);
            }
        }
    }
}
