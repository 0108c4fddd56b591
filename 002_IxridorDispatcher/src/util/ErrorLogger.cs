/*
 * Appends diagnostic entries to a text log file named per day. The file sits under the user's
 * documents folder in a Flight Tools\Logfiles subfolder, created on demand. write records an
 * exception with an optional hint. writeInfo records a line only when enableInfo is set, which the
 * shown code never changes. The first entry written in a process is preceded by a program info
 * header, tracked by a static flag.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography;


namespace Ixridor_Dispatcher.util
{
    public class ErrorLogger
    {
        /// <summary>
        /// Cleared after the header is written once, so later entries in the same process get no
        /// header, even in a new day's file.
        /// </summary>
        private static bool addProgramInfoHeader = true;

        private static bool enableInfo = false;

        public static void writeInfo(string info)
        {
            if (enableInfo == false) return;
            using (StreamWriter writer = new StreamWriter(getLogfile(), true))
            {
                addHeaderToLog(writer);
                writer.WriteLine("Info:       " + info);
            }
        }

        /// <summary>
        /// hint is written only when it is not empty. Each call opens the file in append mode and
        /// closes it again.
        /// </summary>
        public static void write(Exception exception, string hint = "")
        {
            using (StreamWriter writer = new StreamWriter(getLogfile(), true))
            {
                addHeaderToLog(writer);
                writer.WriteLine("Date:       " + DateTime.Now.ToString());

                if (hint != "")
                {
                    writer.WriteLine("Text:       " + hint);
                }
                writer.WriteLine("Message:    " + exception.Message);
                writer.WriteLine("Source:     " + exception.Source);
                writer.WriteLine("TargetSite: " + exception.TargetSite);
                // TrimStart drops the leading whitespace before the first stack frame.
                writer.WriteLine("StackTrace: " + exception.StackTrace.TrimStart());
                writer.WriteLine();
                
                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.Close();
            }
        }



        private static void addHeaderToLog(StreamWriter writer)
        {
            if (addProgramInfoHeader)
            {
                string dir = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                string appVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
                string windowsVersion = "";
                // A failed registry read, including a missing key that makes OpenSubKey return
                // null, is swallowed and leaves the Windows version blank.
                try
                {
                    windowsVersion = (string)Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion").GetValue("ProductName");
                }
                catch (Exception) { }

               
                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.WriteLine("-  Ixridor dispatcher");
                writer.WriteLine("-");
                writer.WriteLine("-  App version:       " + appVersion + "");
                writer.WriteLine("-  App dir:           " + dir + "");
                writer.WriteLine("-  Windows version:   " + windowsVersion + "");
                writer.WriteLine("-  Framework version: " + RuntimeEnvironment.GetSystemVersion() + "");
                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.WriteLine();

                addProgramInfoHeader = false;
            }
        }

        private static String getLogfile()
        {
            // Personal maps to the user's documents folder. CreateDirectory does nothing when the
            // folder already exists.
            String dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Flight Tools\\Logfiles\\");
            Directory.CreateDirectory(dir);

            // The date stamp has yyyyMMdd form, so each day gets a new file.
            return Path.Combine(dir, "IXRIDOR_Dispatcher_ErrorLog_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
        }
    }
}
