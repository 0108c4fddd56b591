/*
 * Launches an external program on a background thread and reports its end through exitEvent. The
 * constructor prepares the process and writes the language and COM port into a per-user registry
 * key. start runs worker on a new thread, and worker starts the process, optionally moves its
 * window to a set position, waits for exit and raises the event. Calling setMainWindowMove before
 * start is what makes worker move the window.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;

namespace WelsaRio.util
{
    public class LegacyProgramStarter
    {
        public Process processInfo;

        /// <summary>
        /// Per-user key that receives the Language and Comport values as strings before the program
        /// is started.
        /// </summary>
        private String MPX_REGPATH = "Software\\VB and VBA Program Settings\\PRIBEVO\\MLAUNCH";

        private string windowName;
        private int windowPositionX;
        private int windowPositionY;
        private IntPtr mainWindow;

        public LegacyProgramStarter(string exeName, string exePath, int comPort, string language)
        {
            processInfo = new Process();
            // Shell execute is off, as redirecting output requires. The file name is built from
            // the folder and exe name, and the same folder serves as the working directory.
            processInfo.StartInfo.UseShellExecute = false;
            processInfo.StartInfo.RedirectStandardOutput = true;
            processInfo.StartInfo.RedirectStandardError = true;
            processInfo.StartInfo.CreateNoWindow = true;
            processInfo.StartInfo.FileName = exePath + "\\" + exeName;
            processInfo.StartInfo.WorkingDirectory = exePath;

            //set registry
            RegistryKey newKey = Registry.CurrentUser.CreateSubKey(MPX_REGPATH);
            newKey.SetValue("Language", language, RegistryValueKind.String);
            newKey.SetValue("Comport", comPort.ToString(), RegistryValueKind.String);
            newKey.Close();
        }

        public void start()
        {
            // worker blocks until the process exits, so it runs on its own thread, and exitEvent
            // is therefore raised on that thread, not the caller's.
            Thread myThread = new Thread(worker);
            myThread.Start();
        }

        public void forceStop()
        {
            if (processInfo != null)
            {
                if (!processInfo.HasExited)
                {
                    processInfo.Kill();
                }
            }
        }

        public bool isRunning()
        {
            // HasExited throws when no process has been started yet; the exception is swallowed
            // and the method reports false.
            try
            {
                if (processInfo != null)
                {
                    if (!processInfo.HasExited)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            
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
                // A start failure raises exitEvent with processInfo left null, which lets
                // listeners tell it apart from a normal exit.
                fireEvent(new LegacyProgramStarterEventArgs());
                return;
            }

            //move app
            if (windowName != null && windowName != "")
            {
                // Polls for a top-level window with exactly this caption until it appears or the
                // process exits, then moves it to the stored position; SWP_NOSIZE keeps its size.
                while (!processInfo.HasExited)
                {
                    IntPtr ptrWindow = UITool.FindWindowByCaption(IntPtr.Zero, windowName);
                    if (ptrWindow.ToInt64() != 0)
                    {
                        UITool.SetWindowPos(ptrWindow, IntPtr.Zero, windowPositionX, windowPositionY, 0, 0, UITool.SetWindowPosFlags.SWP_NOSIZE);
                        break;
                    }
                }
            }

            processInfo.WaitForExit();

            // The event carries the exited process, so listeners can read its exit code.
            LegacyProgramStarterEventArgs args = new LegacyProgramStarterEventArgs();
            args.processInfo = this.processInfo;
            fireEvent(args);
        }

        private void fireEvent(LegacyProgramStarterEventArgs args)
        {
            if (this.exitEvent != null)
            {
                this.exitEvent(this, args);
            }
        }

        /// <summary>
        /// Returns the handle stored by setMainWindowMove; worker does not use it.
        /// </summary>
        public IntPtr MainWindowHandle
        {
            get
            {
                return mainWindow;
            }
        }

        public event EventHandler<LegacyProgramStarterEventArgs> exitEvent;

        public class LegacyProgramStarterEventArgs : EventArgs
        {
            public Process processInfo;
        }
    }
}
