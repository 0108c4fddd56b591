/*
 * Starts the TabTip program to bring up the touch keyboard and later closes its window with a
 * posted Win32 message. HasTouchInput reports whether any tablet device of type Touch is attached.
 * ShowTouchKeyboard and HideTouchKeyboard keep no state between calls; the hide step finds the
 * keyboard window by its class name each time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace WelsaRio
{
    /// <summary>
    /// Shows and hides the system's touch keyboard (TabTip, which follows the text box's
    /// InputScope) for the fullscreen touch mode.
    /// </summary>
    public class SoftKeyboard
    {
        /// <summary>
        /// Window class that HideTouchKeyboard looks up; the lookup ignores the window title.
        /// </summary>
        private const string KEYBOARD_WINDOW_CLASS = "IPTip_Main_Window";
        /// <summary>
        /// Posting WM_SYSCOMMAND with SC_CLOSE asks the window to close as if its close command had
        /// been chosen.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// True when a touch digitizer is attached.
        /// </summary>
        public static bool HasTouchInput()
        {
            foreach (TabletDevice device in Tablet.TabletDevices)
            {
                if (device.Type == TabletDeviceType.Touch)
                {
                    return true;
                }
            }
            return false;
        }

        public void ShowTouchKeyboard()
        {
            try
            {
                string tabTip = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");
                // UseShellExecute lets the shell start the executable; a missing file or failed
                // start ends in the catch below, and no keyboard appears.
                Process.Start(new ProcessStartInfo(tabTip) { UseShellExecute = true });
            }
            catch (Exception)
            {
                // no touch keyboard installed
            }
        }

        public void HideTouchKeyboard()
        {
            // A null window name matches any title, so only the class selects the window.
            IntPtr keyboard = FindWindow(KEYBOARD_WINDOW_CLASS, null);
            if (keyboard != IntPtr.Zero)
            {
                // PostMessage queues the close request and returns without waiting, so the
                // keyboard can remain visible briefly after this call.
                PostMessage(keyboard, WM_SYSCOMMAND, new IntPtr(SC_CLOSE), IntPtr.Zero);
            }
        }
    }
}
