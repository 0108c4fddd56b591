/*
 * Starts an external program in its own folder, after writing a language file name and COM port
 * into a current-user registry key. start runs worker on a new thread. The worker launches the
 * process, may wait for a window with a given caption and move it, then blocks until the process
 * exits and raises exitEvent on that thread. setMainWindowMove must be called before start for the
 * move to happen.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace Legacy
{
    public class LegacyProgramStarter
    {
        /// <summary>
        /// Created in the constructor and started by worker; forceStop and isRunning also read it.
        /// </summary>
        public Process processInfo;
        private string windowName;
        private int windowPositionX;
        private int windowPositionY;
        private IntPtr mainWindow;
        /// <summary>
        /// Key under HKEY_CURRENT_USER; the constructor creates it if absent and overwrites its two
        /// values.
        /// </summary>
        private string GALRAREN_REGPATH = @"Software\VB and VBA Program Settings\PRIBEVO\MLAUNCH";


        public class LegacyProgramStarterEventArgs : EventArgs
        {
            /// <summary>
            /// Left null when the executable could not be started; otherwise it is the exited
            /// process.
            /// </summary>
            public Process processInfo;
        }

        public event EventHandler<LegacyProgramStarterEventArgs> exitEvent;

        /// <summary>
        /// The COM port number for the program, from the host's "com_port" entry.
        /// </summary>
        public static int getComPortNumber(System.Collections.Generic.Dictionary<string, string> data)
        {
            // Port 1 is used when the data has no "com_port" entry.
            int comPortNumber = 1;
            if (data.ContainsKey("com_port")) {
                string comPortString = data["com_port"];
                // Upper-cases the value, then strips any leading run of C, O and M letters, so
                // "com5" becomes "5" and gives port 5; values above 32767 do not fit Int16 and
                // throw.
                comPortString = comPortString.ToUpper().TrimStart(new char[] { 'C', 'O', 'M' });
                // A value that is not a whole number throws here.
                comPortNumber = Convert.ToInt16(comPortString);
            }
            return comPortNumber;
        }

        /// <summary>
        /// The language file for the host's locale: only "deutsch" and "english" are passed on; any
        /// other locale, including "french", falls back to English, giving "english.ln".
        /// </summary>
        public static string getLanguageFile(string locale)
        {
            if (locale != "deutsch" && locale != "english")
            {
                locale = "english";
            }
            return locale + ".ln";
        }

        public LegacyProgramStarter(string exeName, string exePath, int comPort, string language)
        {
            processInfo = new Process();
            processInfo.StartInfo.UseShellExecute = false;
            processInfo.StartInfo.RedirectStandardOutput = true;
            processInfo.StartInfo.RedirectStandardError = true;
            processInfo.StartInfo.CreateNoWindow = true;

            processInfo.StartInfo.FileName = exePath + @"\" + exeName;
            processInfo.StartInfo.WorkingDirectory = exePath;

            // Written at construction, so the registry values change even if start is never
            // called.
            RegistryKey mkey = Registry.CurrentUser.CreateSubKey(GALRAREN_REGPATH);
            mkey.SetValue("Language", language, RegistryValueKind.String);
            mkey.SetValue("Comport", comPort.ToString(), RegistryValueKind.String);
            mkey.Close();
        }


        public void start()
        {
            ThreadStart ts = worker;
            Thread t = new Thread(ts);
            t.Start();
        }

        public void forceStop()
        {
            if (processInfo != null && !processInfo.HasExited)
            {
                processInfo.Kill();
            }
        }

        public bool isRunning()
        {
            try
            {
                // HasExited throws when the process was never started; the catch turns that into
                // false.
                if (processInfo != null && !processInfo.HasExited)
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        public void setMainWindowMove(string windowName, int windowPositionX, int windowPositionY, IntPtr mainWindow)
        {
            this.windowName = windowName;
            this.windowPositionX = windowPositionX;
            this.windowPositionY = windowPositionY;
            this.mainWindow = mainWindow;
        }


        public void worker()
        {
            try
            {
                processInfo.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                fireEvent(new LegacyProgramStarterEventArgs());
                return;
            }

            // With no caption set, the program's window is left where it opens.
            if (windowName != null && windowName != "")
            {
                // Polls without pause until a top-level window with the caption exists; if the
                // process exits first, the loop ends without moving anything.
                while (!processInfo.HasExited)
                {
                    // Move window to the requested position
                    IntPtr mWindow = UITool.FindWindowByCaption(IntPtr.Zero, windowName);
                    if (mWindow.ToInt64() != 0)
                    {
                        // A zero insert-after handle is HWND_TOP, so the window is also raised;
                        // SWP_NOSIZE keeps its size, so the 0,0 width and height are ignored.
                        UITool.SetWindowPos(mWindow, IntPtr.Zero, windowPositionX, windowPositionY, 0, 0,
                    UITool.SetWindowPosFlags.SWP_NOSIZE);
                        break;
                    }
                }
            }

            // Blocks this worker thread, not the caller of start, until the program ends.
            processInfo.WaitForExit();

            LegacyProgramStarterEventArgs args = new LegacyProgramStarterEventArgs();
            args.processInfo = processInfo;
            fireEvent(args);
        }

        /// <summary>
        /// Handlers run on the worker thread, so any UI work in them has to go through a
        /// dispatcher.
        /// </summary>
        private void fireEvent(LegacyProgramStarterEventArgs args)
        {
            if (exitEvent != null)
            {
                exitEvent(this, args);
            }
        }

        public IntPtr MainWindowHandle
        {
            get { return mainWindow; }
        }
    }
}
