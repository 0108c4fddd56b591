/*
 * Appends diagnostics to a per-day text log under the user's Documents folder. write records an
 * exception with an optional hint, while writeInfo records a plain line only when enableInfo is
 * true, which it is not in this class. Both open the file in append mode and first call
 * addHeaderToLog, which writes an application and system header once per process at the first log
 * entry.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Ixridor_1_3_6.util
{
    public class ErrorLogger
    {
        /// <summary>
        /// The flag is static, so the header appears once per process, even if entries go to
        /// several daily files.
        /// </summary>
        static bool addProgramInfoHeader = true;
        /// <summary>
        /// While this is false, writeInfo does nothing.
        /// </summary>
        static bool enableInfo = false;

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

        public static void write(Exception exception, string hint = "")
        {
            // The file is opened with append set to true, so earlier entries of the same day are
            // kept. Each entry ends with a blank line and a dashed separator.
            using (StreamWriter writer = new StreamWriter(getLogfile(), true))
            {
                addHeaderToLog(writer);

                writer.WriteLine("Date:       " + DateTime.Now.ToString());

                // With the default empty hint, no Text line is written.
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

        static void addHeaderToLog(StreamWriter writer)
        {

            if (addProgramInfoHeader)
            {
                string pathToDirOfExeFile = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                string appVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion; ;
                string windowsVersion = "";
                try
                {
                    // If the registry key or value cannot be read, the Windows version stays empty
                    // and logging goes on.
                    windowsVersion = (string)Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion").GetValue("ProductName");
                }
                catch { }

                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.WriteLine("-  IXRIDOR");
                writer.WriteLine("-");
                writer.WriteLine("-  App version:       " + appVersion);
                writer.WriteLine("-  App dir:           " + pathToDirOfExeFile);
                writer.WriteLine("-  Windows version:   " + windowsVersion);
                writer.WriteLine("-  Framework version: " + System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion());
                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.WriteLine();

                // The flag is cleared only after the header has been written, so a failure while
                // gathering header data means the header is tried again on the next entry.
                addProgramInfoHeader = false;
            }
        }




        /// <summary>
        /// Creates the log folder if needed. The file name includes the software version and
        /// today's date, so a new file starts each day and each software version writes its own
        /// file.
        /// </summary>
        private static string getLogfile()
        {
            string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"WelsaRio\Logfiles\");
            Directory.CreateDirectory(filename);
            return Path.Combine(filename, "IXRIDOR_ErrorLog_" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "." + DateTime.Now.ToString("yyyyMMdd") + ".txt");
        }



    }
}
