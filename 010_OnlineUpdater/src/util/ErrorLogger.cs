/*
 * Appends an exception report to a text log in the user's Documents folder, with one file per
 * local day, and creates the folders as needed. The first call in a process also writes a header
 * with the product version, the executable folder, the Windows product name and the runtime
 * version. Every call then writes the time, the optional hint, the message, source, target site
 * and stack trace, followed by a separator line.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.InteropServices;


namespace OnlineUpdater.util
{    
    /// <summary>
    /// Appends exception details to a daily text file under Documents\WelsaRio\Logfiles.
    /// </summary>
    public class ErrorLogger
    {
        /// <summary>
        /// The flag is static, so the header is written at most once per process, into the file of
        /// the first logged error. Later errors carry no header, even when they go to a new day's
        /// file.
        /// </summary>
        private static bool addProgramInfoHeader = true;

        public static void write(Exception exception, string hint = "")
        {
            //build folders
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "WelsaRio\\Logfiles\\");

            // Does nothing when the folders already exist.
            Directory.CreateDirectory(path);

            //build filename
            string filename = Path.Combine(path, "ErrorLog_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                      
            //get app dir            
            string appDir = Path.GetFullPath(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
                        

            //write application exception to file
            using (System.IO.StreamWriter w = new System.IO.StreamWriter(filename, true))
            {

                if (addProgramInfoHeader)
                {
                    //get program version
                    string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;

                    //get windows version
                    string osVersion = "";
                    try
                    {
                        // A missing key makes this call throw, and the catch swallows it. A
                        // missing key or a missing value both leave the Windows version field
                        // blank.
                        osVersion = (string)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion").GetValue("ProductName");
                    }
                    catch { }
                    
                    w.WriteLine("------------------------------------------------------------------------------------------");
                    w.WriteLine("-  OnlineUpdater");
                    w.WriteLine("-");
                    w.WriteLine("-  App version:       " + version);                    
                    w.WriteLine("-  App dir:           " + appDir);
                    w.WriteLine("-  Windows version:   " + osVersion);
                    w.WriteLine("-  Framework version: " + RuntimeEnvironment.GetSystemVersion());
                    w.WriteLine("------------------------------------------------------------------------------------------");
                    w.WriteLine();

                    addProgramInfoHeader = false;
                }

                //write log                
                w.WriteLine("Date:       " + DateTime.Now.ToString());
                // An empty hint leaves out the Text line; MainWindow passes "update".
                if (hint != "")
                {
                    w.WriteLine("Text:       " + hint);
                }
                w.WriteLine("Message:    " + exception.Message);
                w.WriteLine("Source:     " + exception.Source);
                w.WriteLine("TargetSite: " + exception.TargetSite);
                // TrimStart drops the leading spaces the runtime puts before each frame, so the
                // first frame lines up after the label.
                w.WriteLine("StackTrace: " + exception.StackTrace.TrimStart());
                w.WriteLine();

                w.WriteLine("------------------------------------------------------------------------------------------");
                
                //close stream
                w.Close();
            }
        }
    }
}
