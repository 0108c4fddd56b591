/*
 * Connects this tool to the launcher. registerTool reads locale, folders and scale from the
 * launcher's data, loads strings and a XAML dictionary, and adds a menu item whose key handle
 * later matches. handle prepares the user data folder and returns this instance. getWindow builds
 * the main frame on first request, and fireFinishEvent notifies the Finished listeners. The
 * launcher must construct the class before fireFinishEvent is called, because that method reaches
 * the listeners through the static instance.
 */
namespace ProfiTX
{
    using Launcher.Tool;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using ProfiTX.util;

    /// <summary>
    /// Plug-in entry point (after COCKPIT SX's): state is static so pages reach it without a
    /// reference, and handle resets it on each launch.
    /// </summary>
    public class ProfiTXInterface : Launcher.Tool.ToolInterface, Launcher.Tool.ToolResultInterface
    {
        /// <summary>
        /// Set by registerTool and null until then.
        /// </summary>
        public static Launcher.Tool.LauncherToolInterface launcher;
        public static ProfiTXInterface instance;
        private EventHandler finish;
        public static ResourceDictionary dict = null;
        public static string rootDrive = "";
        public static string serialNumber = "";
        /// <summary>
        /// Transmitter and RF module versions ("x.yy"), read from DEVICE.INI by the information
        /// page; "" while unknown, hfVersion "-" when the transmitter reports no RF module.
        /// </summary>
        public static string firmwareVersion = "";
        public static string hfVersion = "";
        /// <summary>
        /// Two-letter audio language picked from the locale in registerTool.
        /// </summary>
        public static string audioSelection = "DE";
        public static MainFrame mainFrame = null;
        public static bool closeWhenDisconnect = false;
        public static string noclose = null;
        public static string userDataPath;
        /// <summary>
        /// Display scale as a factor, derived from the launcher's percentage.
        /// </summary>
        public static double scale = 1;

        public ProfiTXInterface()
        {
            instance = this;
        }

        public void registerTool(LauncherToolInterface launcher)
        {
            ProfiTXInterface.launcher = launcher;
            UITool.setAssemblyName();

            // getData() is read by key in this class: locale, app_dir, scale and user_data_dir.
            String locale = launcher.getData()["locale"];
            StringResource.load(locale);

            // A dictionary in the app's profi_tx folder takes precedence over the built-in one.
            dict = new ResourceDictionary();
            String addonLanguagePath = Path.Combine(launcher.getData()["app_dir"], "profi_tx", locale + ".xaml");
            if (File.Exists(addonLanguagePath))
            {
                dict.Source = new Uri(addonLanguagePath);
            }
            else
            {
                dict.Source = UITool.getResourceURI("res/lang/" + locale + ".xaml");
            }

            // Any locale other than english or french keeps DE.
            audioSelection = "DE";
            if (locale == "english")
            {
                audioSelection = "EN";
            }
            if (locale == "french")
            {
                audioSelection = "FR";
            }
            scale = Convert.ToDouble(launcher.getData()["scale"]) / 100;
            // The "profi_tx" key must match the menu item that handle accepts.
            launcher.addToolMenuItem("profi_tx", StringResource.getResourceString("NAME"));
        }

        public ToolResultInterface handle(string menuitem)
        {
            if (menuitem == "profi_tx")
            {
                userDataPath = Path.Combine(launcher.getData()["user_data_dir"], "PROFI TX");
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(userDataPath);

                // Nothing from a previous session carries over.
                rootDrive = "";
                serialNumber = "";
                firmwareVersion = "";
                hfVersion = "";
                mainFrame = null;
                closeWhenDisconnect = false;
                noclose = null;
                return this;
            }
            // Any other menu item gets null.
            return null;
        }

        public UserControl getWindow()
        {
            // The frame is kept between calls, so getWindow returns the same control until handle
            // or fireFinishEvent clears it.
            if (mainFrame == null)
            {
                mainFrame = new MainFrame();
            }
            return mainFrame;
        }

        public string getName()
        {
            return "PROFI TX Manager";
        }

        public static void fireFinishEvent()
        {
            if (instance.finish != null)
            {
                // Listeners run first. Then the frame is dropped and every subscription is
                // cleared, so Finished must be subscribed again for the next session.
                instance.finish(instance, System.EventArgs.Empty);
            }
            mainFrame = null;
            instance.finish = null;
        }

        public event EventHandler Finished
        {
            add
            {
                // Kept in the private field so fireFinishEvent can invoke it and reset it.
                finish = (EventHandler)Delegate.Combine(finish, value);
            }
            remove
            {
                finish = (EventHandler)Delegate.Remove(finish, value);
            }
        }
    }
}
