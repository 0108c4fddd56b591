/*
 * Static helpers for WPF and Win32 work: building tooltips, walking the logical tree, converting
 * device pixels to WPF units, loading pack resources from an assembly, and declaring user32 window
 * functions with their flag and command values. The resource helpers all build the same pack URI
 * form and default the assembly to ASSEMBLYNAME. LegacyProgramStarter uses FindWindowByCaption and
 * SetWindowPos to place a started program's window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Net.NetworkInformation;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Collections;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.IO;

namespace Legacy
{
    class UITool
    {
        /// <summary>
        /// Default assembly for the one-argument resource helpers; those resources must be compiled
        /// into that assembly.
        /// </summary>
        public static String ASSEMBLYNAME = "WelsaRio";


        public static ToolTip createTooltip(string text)
        {
            // Stays null for null or empty text, so a caller can assign the result straight to a
            // ToolTip property and get no tooltip.
            ToolTip t = null;

            if (text != null && text != "")
            {
                t = new ToolTip();
                TextBlock tx = new TextBlock(new Run(text));
                tx.TextWrapping = TextWrapping.Wrap;
                tx.FontSize = 14.4;
                t.Content = tx;
                // Text wraps at 200 units instead of stretching the tooltip into one long line.
                t.MaxWidth = 200;
            }

            return t;
        }


        /// <summary>
        /// Lazy depth-first walk in pre-order: each matching child is yielded before its own
        /// descendants. depObj itself is never yielded, and a null depObj yields nothing.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj != null)
            {
                foreach (object rawChild in LogicalTreeHelper.GetChildren(depObj))
                {
                    // Logical children can be plain objects such as strings; these are skipped and
                    // not descended into.
                    if (rawChild is DependencyObject)
                    {
                        DependencyObject child = (DependencyObject)rawChild;
                        if (child is T)
                        {
                            T childType = (T)child;
                            yield return childType;
                        }

                        // Descends into every DependencyObject child, whether or not that child
                        // matched T.
                        foreach (T childOfChild in FindLogicalChildren<T>(child))
                        {
                            T childType = childOfChild;
                            yield return childType;
                        }
                    }
                }
            }
        }

        // See http://support.microsoft.com/kb/942848 for more info
        public enum SetWindowPosFlags : uint
        {
            /// <summary>
            /// These are Win32 bit values, combined with bitwise OR; some names share a value, such
            /// as SWP_DRAWFRAME and SWP_FRAMECHANGED, or SWP_NOOWNERZORDER and SWP_NOREPOSITION.
            /// </summary>
            SWP_ASYNCWINDOWPOS = 0x4000,
            SWP_DEFERERASE = 0x2000,
            SWP_DRAWFRAME = 0x0020,
            SWP_FRAMECHANGED = 0x0020,
            SWP_HIDEWINDOW = 0x0080,
            SWP_NOACTIVATE = 0x0010,
            SWP_NOCOPYBITS = 0x0100,
            SWP_NOMOVE = 0x0002,
            SWP_NOOWNERZORDER = 0x0200,
            SWP_NOREDRAW = 0x0008,
            SWP_NOREPOSITION = 0x0200,
            SWP_NOSENDCHANGING = 0x0400,
            SWP_NOSIZE = 0x0001,
            SWP_NOZORDER = 0x0004,
            SWP_SHOWWINDOW = 0x0040
        }

        public enum SpecialWindowHandles
        {
            /// <summary>
            /// Cast to IntPtr for SetWindowPos's hWndInsertAfter; HWND_TOP is 0, which is why
            /// passing IntPtr.Zero there raises the window.
            /// </summary>
            HWND_TOP = 0,
            HWND_BOTTOM = 1,
            HWND_TOPMOST = -1,
            HWND_NOTOPMOST = -2
        }


        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        /// <summary>
        /// Bound to FindWindow. The first argument fills the class-name slot, and IntPtr.Zero there
        /// matches any class, so only the exact caption decides; the result is IntPtr.Zero when no
        /// top-level window matches.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        public static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);    // requires using System.Runtime.InteropServices;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

        /// <summary>
        /// Bound to GetWindow; wCmd takes a GETWINDOW_CMD value cast to uint.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindow", SetLastError = true)]
        public static extern IntPtr GetNextWindow(IntPtr hWnd, uint wCmd);

        public enum GETWINDOW_CMD : uint
        {
            GW_HWNDFIRST = 0,
            GW_HWNDLAST = 1,
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5,
            GW_ENABLEDPOPUP = 6
        }

        /// <summary>
        /// Fields follow the Win32 RECT order, so GetWindowRect fills them through the struct's
        /// sequential layout.
        /// </summary>
        public struct RECT
        {
            public int Left;        // x position of upper-left corner
            public int Top;         // y position of upper-left corner
            public int Right;       // x position of lower-right corner
            public int Bottom;      // y position of lower-right corner
        }



        /// <summary>
        /// Converts device pixels to WPF device-independent units with the window's
        /// TransformFromDevice matrix. At 144 DPI the scale is 1/1.5, so (300,150) becomes
        /// (200,100). The window needs a presentation source, meaning it must already be shown.
        /// </summary>
        public static Point realPixelsToWpf(Window w, Point p)
        {
            Matrix toDevice;
            var source = PresentationSource.FromVisual(w);
            toDevice = source.CompositionTarget.TransformFromDevice;

            return toDevice.Transform(p);
        }

        public static ImageSource getImageResource(string psResourceName)
        {
            return getImageResource(ASSEMBLYNAME, psResourceName);
        }

        public static ImageSource getImageResource(string assemblyname, string psResourceName)
        {
            // The resource name is appended after the assembly name and ";component/", so
            // img/a.png with WelsaRio names that image compiled into WelsaRio.
            Uri resourceUri = new Uri("pack://application:,,,/" + assemblyname + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);
            BitmapFrame bmap = BitmapFrame.Create(resourceUri);

            // The decoded frame is handed out typed as ImageSource.
            return bmap;
        }

        public static BitmapSource getBitmapResource(string psResourceName)
        {
            // Builds the same URI as getImageResource, but always in ASSEMBLYNAME and typed as
            // BitmapSource, which exposes pixel size.
            Uri resourceUri = new Uri("pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);
            BitmapFrame img = BitmapFrame.Create(resourceUri);
            return img;
        }

        public static string getStringResource(string psResourceName)
        {
            return getStringResource(ASSEMBLYNAME, psResourceName);
        }

        public static string getStringResource(string assemblyname, string psResourceName)
        {
            Uri resourceUri = new Uri("pack://application:,,,/" + assemblyname + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);
            // Reads the whole resource as text; StreamReader detects a byte order mark and
            // otherwise assumes UTF-8.
            StreamReader reader = new StreamReader(Application.GetResourceStream(resourceUri).Stream);
            return reader.ReadToEnd();
        }


        public static Uri getResourceURI(string psResourceName)
        {
            return getResourceURI(ASSEMBLYNAME, psResourceName);
        }

        public static Uri getResourceURI(string assemblyname, string psResourceName)
        {
            // Only builds the URI; nothing here checks that the resource exists.
            Uri resourceUri = new Uri("pack://application:,,,/" + assemblyname + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);
            return resourceUri;
        }
    }
}
