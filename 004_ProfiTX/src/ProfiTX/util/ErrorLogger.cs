/*
 * Appends diagnostic entries to a per-day text file under the user's Documents folder. Each public
 * method opens the file for appending, writes the program header if this process has not yet
 * written one, writes its own block ending in a dashed separator, and closes the file. The header
 * flag is static, so only the first entry of a run carries the app version, folder, Windows
 * product name and runtime version. A file begun later in the same run, such as the next day's,
 * starts without a header.
 */
using System.IO;
using System;
using System.Reflection;
using Microsoft.Win32;

namespace ProfiTX.util
{
    public class ErrorLogger
    {
        private static bool addProgramInfoHeader = true;
        /// <summary>
        /// This flag stays false, so writeInfo returns without opening the log.
        /// </summary>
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

        public static void write(Exception exception, string hint="")
        {
            using (StreamWriter writer = new StreamWriter(getLogfile(), true))
            {
                addHeaderToLog(writer);

                writer.WriteLine("Date:       " + DateTime.Now.ToString());
                // Only a non-empty hint adds a Text line; the default "" omits it.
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

        /// <summary>
        /// Writes the given lines as one error entry, without an exception.
        /// </summary>
        public static void writeError(string[] lines)
        {
            // Unlike write, each line gets its own "Error:" prefix and no exception details are
            // recorded.
            using (StreamWriter writer = new StreamWriter(getLogfile(), true))
            {
                addHeaderToLog(writer);

                writer.WriteLine("Date:       " + DateTime.Now.ToString());
                foreach (string line in lines)
                {
                    writer.WriteLine("Error:      " + line);
                }
                writer.WriteLine();
                writer.WriteLine("------------------------------------------------------------------------------------------");
            }
        }

        private static void addHeaderToLog(StreamWriter writer)
        {
            if (addProgramInfoHeader)
            {
                //App-Version
                String appLocation = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                Assembly assembly = Assembly.GetExecutingAssembly();
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                String version = fvi.ProductVersion;

                //Windows-Version
                String windowsVersion = "";
                // Any failure to open or read the registry key, including a missing key, is
                // swallowed. The Windows version is then left empty and the header is still
                // written.
                try
                {
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
                    windowsVersion = (String)rk.GetValue("ProductName");
                }
                catch (Exception) { }

                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.WriteLine("-  Example Launcher");
                writer.WriteLine("-");
                writer.WriteLine("-  App version:       " + version);
                writer.WriteLine("-  App dir:           " + appLocation);
                writer.WriteLine("-  Windows version:   " + windowsVersion);
                writer.WriteLine("-  Framework version: " + System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion());
                writer.WriteLine("------------------------------------------------------------------------------------------");
                writer.WriteLine();
                // The flag is cleared only after the header lines are written. If building the
                // header throws, the flag stays set and the next entry tries again.
                addProgramInfoHeader = false;
            }
        }

        private static string getLogfile()
        {
            // One file per day in the Documents folder, e.g. PROFI_TX_ErrorLog_20240131.txt for
            // that day.
            string loggingFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Example Launcher\\Logfiles\\");
            // CreateDirectory does nothing when the folder already exists, so calling it on every
            // write is enough to keep the folder ready.
            Directory.CreateDirectory(loggingFilePath);
            return Path.Combine(loggingFilePath,"PROFI_TX_ErrorLog_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
        } 
    }
}
