/*
 * Entry point of the updater. It hooks a logger for unhandled exceptions and builds an
 * UpdateManager on the folder that holds the executable. If elevation is needed and the process
 * isn't elevated, it relaunches itself with the "runas" verb and exits. Otherwise "-setfeed" only
 * stores a feed name. Without it, the main window is shown modally, and after it closes
 * "-startupdate" launches WelsaRio.exe from the same folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using OnlineUpdate;
using OnlineUpdater.util;

namespace OnlineUpdater
{
    public class Program
    {
        /// <summary>
        /// Starts as true and is cleared only when the UpdateManager reports that no admin rights
        /// are needed.
        /// </summary>
        private static bool needAdminRights = true;
        
        [STAThread]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionEvent;

            // Uses the folder of the running assembly rather than the working directory, so the
            // feed settings and both launched executables resolve next to the updater however it
            // was started.
            string dir = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            UpdateManager updateManager = new UpdateManager(dir);

            if (updateManager.needAdmin() == false)
            {
                needAdminRights = false;
            }
            
            // if we need admin rights and are not administrator we start again with admin rights
            if (needAdminRights && !isAdministrator())
            {
                try
                {
                    Process p = new Process();
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.FileName = System.IO.Path.Combine(dir, "OnlineUpdater.exe");
                    // With shell execute, "runas" brings up the elevation prompt. If the prompt is
                    // declined, Start throws, and the empty catch swallows it.
                    p.StartInfo.Verb = "runas";
                    // The elevated copy gets the same arguments (-setfeed, -startupdate).
                    p.StartInfo.Arguments = string.Join(" ", args.Select(a => "\"" + a + "\""));
                    p.StartInfo.WorkingDirectory = dir;
                    p.Start();
                }
                catch (Exception e)
                {
                }

                // This instance always stops here, whether or not the elevated copy started, so
                // only the elevated copy does the work.
                return;
            }

            // The check searches the raw command line text, not args, so the flag counts wherever
            // it appears.
            if (Environment.CommandLine.Contains("-setfeed"))
            {
                if (args.Count() >= 1)
                {
                    // With "-setfeed beta", args is ["-setfeed", "beta"] and the feed becomes
                    // "beta". With no second argument it is set to the empty string.
                    updateManager.setFeedName(args.Count() >= 2 ? args[1] : "");
                    MessageBox.Show("Feed name changed. Please use onlineupdate now");
                }
            }
            else
            {
                MainWindow MainAppWindow = new MainWindow();

                // ShowDialog blocks until the window closes, so WelsaRio.exe is only started after
                // the update UI has finished.
                MainAppWindow.ShowDialog();

                if (Environment.CommandLine.Contains("-startupdate"))
                {
                    try
                    {
                        Process p = new Process();
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.FileName = System.IO.Path.Combine(dir, "WelsaRio.exe");
                        p.StartInfo.WorkingDirectory = dir;
                        p.Start();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        private static void UnhandledExceptionEvent(object sender, UnhandledExceptionEventArgs args)
        {
            ErrorLogger.write((Exception)args.ExceptionObject, "");
        }

        /// <summary>
        /// Checks the current process token for membership in the built-in Administrators role.
        /// </summary>
        public static bool isAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
