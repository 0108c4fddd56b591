/*
 * Appends exceptions, and optional info lines, to a per-day text log in the user's documents
 * folder. Both writers open the file for appending through getLogfile and then call
 * addHeaderToLog. That call writes the program and system header only once per process, because it
 * clears a static flag after writing. Info lines are written only while enableInfo is true.
 */
using System;
using System.IO;
using System.Reflection;

using System.Windows;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace Speedsensor.util
{
    public class ErrorLogger
    {

        /// <summary>
        /// Cleared after the first header is written, so a run writes one header, into whichever
        /// day's file it touches first.
        /// </summary>
        private static bool addProgramInfoHeader = true;
        private static bool enableInfo = false;


        public static void writeInfo(string info)
        {
            if (enableInfo)
            {
                using (StreamWriter writer = new StreamWriter(getLogfile(), true))
                {
                    addHeaderToLog(writer);
                    writer.WriteLine("Info:       " + info);
                }
            }
        }


        /// <summary>
        /// The empty default for hint leaves out the Text line. Each entry ends with a blank line
        /// and a dashed separator, so entries stay apart in the appended file.
        /// </summary>
        public static void write(Exception exception,string hint = "")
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

                // The running assembly's folder, made absolute, so the header shows where the
                // logged program was started from.
                string path = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));

                System.Reflection.Assembly assemblyFile = Assembly.GetExecutingAssembly();
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assemblyFile.Location);

                string appVersion = fvi.ProductVersion;

                string osVersion = "";

                // A failed registry read, including a missing key that leaves rk null, is
                // swallowed. The Windows version then stays blank and the log entry is still
                // written.
                try
                {
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
                    osVersion = (string)rk.GetValue("ProductName");
                }
                catch 
                {
                }



                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.WriteLine("-  Speedsensor");
                writer.WriteLine("-");
                writer.WriteLine("-  App version:       " + appVersion);
                writer.WriteLine("-  App dir:           " + path);
                writer.WriteLine("-  Windows version:   " + osVersion);
                // The runtime version string of the running framework, for example v4.0.30319.
                writer.WriteLine("-  Framework version: " + RuntimeEnvironment.GetSystemVersion());
                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.WriteLine();
                addProgramInfoHeader = false;
            }
        }

        private static string getLogfile()
        {
            // This runs on every call. CreateDirectory does nothing when the folder already
            // exists, so the first write of a fresh install still finds its folder.
            string logDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "WelsaRio\\Logfiles\\");
            Directory.CreateDirectory(logDir);
            // One file per day, e.g. Speedsensor_ErrorLog_20240131.txt; entries from the same
            // day are appended.
            return Path.Combine(logDir, "Speedsensor_ErrorLog_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
        }


    }

}
