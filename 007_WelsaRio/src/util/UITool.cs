using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace WelsaRio.util
{
	public class UITool
    {
        /// <summary>
        /// Public and not readonly, so reassigning it redirects every single-argument resource
        /// overload.
        /// </summary>
        public static string ASSEMBLYNAME = "WelsaRio";

       	/// <summary>
       	/// SetLastError lets callers read the Win32 error code through Marshal.GetLastWin32Error
       	/// after a false or zero result.
       	/// </summary>
       	[DllImport("user32.dll", SetLastError=true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("user32.dll", SetLastError=true)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        /// <summary>
        /// The first argument is the window class name; passing IntPtr.Zero matches windows of any
        /// class by caption alone.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="FindWindow", SetLastError=true)]
        public static extern IntPtr FindWindowByCaption( IntPtr ZeroOnly, string lpWindowName);

        [DllImport("user32.dll", SetLastError=true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", SetLastError=true)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError=true)]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError=true)]
        public static extern bool GetWindowRect (IntPtr hwnd, out RECT lpRect);

        /// <summary>
        /// Maps to GetWindow; wCmd takes a GETWINDOW_CMD value cast to uint.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindow", SetLastError = true)]
        public static extern IntPtr GetNextWindow (IntPtr hWnd, uint wCmd);

        /// <summary>
        /// Field order matches the Win32 RECT so GetWindowRect can fill it; width is Right minus
        /// Left.
        /// </summary>
        public struct RECT {
            public int Left;        // x position of upper-left corner
            public int Top;         // y position of upper-left corner
            public int Right;       // x position of lower-right corner
            public int Bottom;      // y position of lower-right corner
        };

        /// <summary>
        /// Z-order values for hWndInsertAfter; they must be converted to IntPtr before the call.
        /// </summary>
        public enum SpecialWindowHandles
        {
            // ReSharper disable InconsistentNaming
            HWND_TOP = 0,
            HWND_BOTTOM = 1,
            HWND_TOPMOST = -1,
            HWND_NOTOPMOST = -2
            // ReSharper restore InconsistentNaming
        }
        /// <summary>
        /// Flags combine with |, e.g. SWP_NOSIZE | SWP_NOMOVE = 0x0003 keeps size and position.
        /// Some names share a value, such as SWP_DRAWFRAME and SWP_FRAMECHANGED.
        /// </summary>
        public enum SetWindowPosFlags : uint
        {
            // ReSharper disable InconsistentNaming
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
            // ReSharper restore InconsistentNaming
        }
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
        /// Returns null for null or empty text, which leaves a control without a tooltip when
        /// assigned; otherwise the text wraps at 200 device-independent pixels.
        /// </summary>
        public static ToolTip createTooltip(string text) {
            ToolTip toolTip = null;
            if (text != null && text != "") {
                toolTip = new ToolTip();
                TextBlock tb = new TextBlock(new Run(text));
                tb.TextWrapping = TextWrapping.Wrap;
                tb.FontSize = 14.4d;
                toolTip.Content = tb;
                toolTip.MaxWidth = 200d;
            }
            return toolTip;
        }

		    /// <summary>
		    /// Lazy depth-first walk: each match is yielded before its own descendants, and
		    /// non-DependencyObject children such as plain strings are skipped. Null input yields
		    /// nothing.
		    /// </summary>
		    public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj) where T : DependencyObject {
			    if (depObj != null) {
				    foreach (object rawChild in LogicalTreeHelper.GetChildren(depObj)) {
					    if (rawChild is DependencyObject) {
						    DependencyObject child = (DependencyObject)rawChild;
						    if (child is T) {
							    yield return (T)child;
						    }
						    foreach (var childOfChild in FindLogicalChildren<T>(child)) {
							    yield return childOfChild;
                            }
					    }
				    }
			    }
		    }

        /// <summary>
        /// transform real screen coordinates (e.g. inserted from mouse) to wpf coordinates
        /// </summary>
        public static Point realPixelsToWpf(Window w, Point p) {
            // Null until the window has been shown, which makes the next line throw
            // NullReferenceException.
            PresentationSource source = PresentationSource.FromVisual(w);

            // Scales by 96/DPI: at 144 DPI, device point (300, 150) becomes (200, 100).
            return source.CompositionTarget.TransformFromDevice.Transform(p);
        }


		public static ImageSource getImageResource(string psResourceName) {
			return getImageResource( ASSEMBLYNAME, psResourceName);
		}
		public static ImageSource getImageResource(string assemblyname, string psResourceName) {
			return BitmapFrame.Create( new Uri( ("pack://application:,,,/"+assemblyname+";component/"+psResourceName), UriKind.RelativeOrAbsolute));
		}

        public static BitmapSource getBitmapResource(string psResourceName) {
			return BitmapFrame.Create( new Uri( ("pack://application:,,,/"+ASSEMBLYNAME+";component/"+psResourceName), UriKind.RelativeOrAbsolute));
        }
		
		public static string getStringResource(string psResourceName) {
			return getStringResource(ASSEMBLYNAME, psResourceName);
		}
		public static string getStringResource(string assemblyname, string psResourceName) {
			// Reads the whole embedded resource as text; StreamReader detects a byte order mark
			// and otherwise decodes as UTF-8.
			StreamReader s = new StreamReader(Application.GetResourceStream(new Uri( ("pack://application:,,,/"+assemblyname+";component/"+psResourceName), UriKind.RelativeOrAbsolute)).Stream);
            return s.ReadToEnd();
        }
        public static Uri getResourceURI(string psResourceName) {
            return getResourceURI(ASSEMBLYNAME, psResourceName);
        }
        /// <summary>
        /// Builds the same URI as the loaders without opening the resource.
        /// </summary>
        public static Uri getResourceURI(string assemblyname, string psResourceName) {
            return new Uri( ("pack://application:,,,/"+assemblyname+";component/"+psResourceName), UriKind.RelativeOrAbsolute);
        }

    }
}
