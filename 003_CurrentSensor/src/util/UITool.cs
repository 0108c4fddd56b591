/*
 * Helpers for native windows and embedded resources. It declares user32 imports, with their flag
 * and handle enums, for placing, finding and reparenting windows. It also builds wrapped tooltips,
 * searches the logical tree lazily and reads resources embedded in the assembly. The resource
 * readers build pack URIs from ASSEMBLYNAME, so setAssemblyName must run first whenever the
 * assembly holding this class has a different name from the default.
 */
using System;
using System.IO;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace CurrentSensor.util {
    [Serializable]
    public class UITool {
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the cause when the call returns
        /// false.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd,
           IntPtr hWndInsertAfter, int X, int Y, int cx, int cy,
           SetWindowPosFlags uFlags);

        /// <summary>
        /// These flags combine with bitwise OR into uFlags.
        /// </summary>
        public enum SetWindowPosFlags : uint
        {
            SWP_ASYNCWINDOWPOS = 0x4000,

            SWP_DEFERERASE = 0x2000,

            SWP_DRAWFRAME = 0x0020,

            /// <summary>
            /// Same bit as SWP_DRAWFRAME, so the two names are interchangeable.
            /// </summary>
            SWP_FRAMECHANGED = 0x0020,

            SWP_HIDEWINDOW = 0x0080,

            SWP_NOACTIVATE = 0x0010,

            SWP_NOCOPYBITS = 0x0100,

            SWP_NOMOVE = 0x0002,

            SWP_NOOWNERZORDER = 0x0200,

            SWP_NOREDRAW = 0x0008,

            /// <summary>
            /// Same bit as SWP_NOOWNERZORDER.
            /// </summary>
            SWP_NOREPOSITION = 0x0200,

            SWP_NOSENDCHANGING = 0x0400,

            SWP_NOSIZE = 0x0001,

            SWP_NOZORDER = 0x0004,

            SWP_SHOWWINDOW = 0x0040,
        }

        /// <summary>
        /// Cast to IntPtr when passed as the hWndInsertAfter argument of SetWindowPos.
        /// </summary>
        public enum SpecialWindowHandles
        {
            HWND_TOP = 0,
           
            HWND_BOTTOM = 1,

            HWND_TOPMOST = -1,

            HWND_NOTOPMOST = -2,
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        /// <summary>
        /// Finds a window by title only: pass IntPtr.Zero as the class name.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        public static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        /// <summary>
        /// wCmd takes a GETWINDOW_CMD value cast to uint.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindow", SetLastError = true)]
        public static extern IntPtr GetNextWindow(IntPtr hWnd, UInt32 wCmd);

        public enum GETWINDOW_CMD : uint
        {
            GW_HWNDFIRST = 0,

            GW_HWNDLAST = 1,

            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5,
            GW_ENABLEDPOPUP = 6,
        }

        public static String ASSEMBLYNAME = "CurrentSensor";

        public static void setAssemblyName() {
            // GetExecutingAssembly returns the assembly that contains UITool, so this stores that
            // assembly's name.
            UITool.ASSEMBLYNAME = System.Reflection.
                Assembly.GetExecutingAssembly().GetName().Name;
        }

        public static ToolTip createTooltip(String text, String header="", String footer="") {
            ToolTip tooltip = null;

            // Null or empty text returns null, and a null ToolTip means no tooltip is shown.
            if (text != null && text != "") {               
                tooltip = new ToolTip();

                StackPanel sp = new StackPanel();
                // An empty header or footer adds no block. The "\r" after the header and the one
                // before the footer each start a new line, setting them apart from the text.
                if (header != "") {
                    TextBlock headerblock = new TextBlock(new Bold(new Run(header + "\r")));
                    headerblock.TextWrapping = System.Windows.TextWrapping.Wrap;
                    headerblock.FontSize = 14.4;
                    sp.Children.Add(headerblock);
                }

                TextBlock contentblock = new TextBlock(new Run(text));
                contentblock.TextWrapping = System.Windows.TextWrapping.Wrap;
                contentblock.FontSize = 14.4;
                sp.Children.Add(contentblock);
                                    
                if (footer != "") {
                    TextBlock footerblock = new TextBlock(new Bold(new Run("\r" + footer)));
                    footerblock.TextWrapping = System.Windows.TextWrapping.Wrap;
                    footerblock.FontSize = 14.4;
                    footerblock.FontStyle = FontStyles.Italic;
                    footerblock.Foreground = new SolidColorBrush(Colors.Gray);
                    sp.Children.Add(footerblock);
                }

                tooltip.Content = sp;
                // Capping the width at 200 makes the wrapping blocks break into lines.
                tooltip.MaxWidth = 200;
            }

            return tooltip;
        }

        /// <summary>
        /// Walks the logical tree depth first and yields lazily, each parent before its
        /// descendants. Matches nested inside a match are also returned. Children that are not
        /// DependencyObjects, such as plain strings, are skipped. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj) where T : DependencyObject {            
            if (depObj != null) {                    
                foreach (object rawChild in LogicalTreeHelper.GetChildren(depObj)) {                        
                    if (rawChild is DependencyObject) {
                        DependencyObject child = (DependencyObject)rawChild;

                        if (child is T) {
                            yield return (T)child;
                        }

                        foreach (T childOfChild in FindLogicalChildren<T>(child)) {
                            yield return childOfChild;
                        }
                    }
                }
            }
        }

        public static ImageSource getImageResource(String psResourceName) {
            return BitmapFrame.Create(new Uri(@"pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute));
        }

        public static String getStringResource(String psResourceName) {
            // Reads the whole embedded resource as text. StreamReader detects the encoding from a
            // byte order mark and otherwise uses UTF-8.
            StreamReader stream = new StreamReader(Application.GetResourceStream(new Uri(@"pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute)).Stream);
            return stream.ReadToEnd();
        }

        public static Uri getResourceURI(String psResourceName) {
            return new Uri(@"pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);
        }
    }
}
