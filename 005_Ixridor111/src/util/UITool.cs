/*
 * Collects window and UI helpers: Win32 window-management imports from user32, tooltip
 * construction, a logical-tree search, and loaders for embedded resources. Every resource loader
 * builds a pack URI from the static ASSEMBLYNAME. For that reason, setAssemblyName has to run
 * before resources are loaded if the executing assembly is not named "Ixridor". ResourceManager
 * reaches these loaders through thin wrappers, and StringResource reaches them through
 * ResourceManager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;

namespace Ixridor_1_1_1.util
{
    [Serializable]
    public class UITool
    {
        /// <summary>
        /// Assembly segment of every pack URI built below; it keeps this default until
        /// setAssemblyName replaces it with the executing assembly's name.
        /// </summary>
        public static string ASSEMBLYNAME = "Ixridor";
        #region Windows API

        /// <summary>
        /// Command values for GetWindow, passed as the wCmd argument of GetNextWindow.
        /// </summary>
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
        /// Insert-after values for SetWindowPos; they must be converted to IntPtr to be passed as
        /// hWndInsertAfter.
        /// </summary>
        public enum SpecialWindowHandles
        {
            HWND_TOP = 0,
            HWND_BOTTOM = 1,
            HWND_TOPMOST = -1,
            HWND_NOTOPMOST = -2
        }

        /// <summary>
        /// Flag bits combined with bitwise OR. SWP_DRAWFRAME and SWP_FRAMECHANGED share one value,
        /// as do SWP_NOOWNERZORDER and SWP_NOREPOSITION, so each pair acts as one flag.
        /// </summary>
        public enum SetWindowPosFlags : uint
        {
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

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("user32.dll", EntryPoint = "GetWindowText", SetLastError = true)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        /// <summary>
        /// Maps to FindWindow with the class argument typed as IntPtr, so passing IntPtr.Zero
        /// matches by window title alone.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        public static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", SetLastError = true)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "BringWindowToTop", SetLastError = true)]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        /// <summary>
        /// The GetWindow entry point under another name; wCmd takes a GETWINDOW_CMD value such as
        /// GW_HWNDNEXT.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindow", SetLastError = true)]
        public static extern IntPtr GetNextWindow(IntPtr hWnd, UInt32 wCmd);

        #endregion
        //
        // Zusammenfassung:
        //     Returns the Name of the current Assembly
        //
        // Rückgabewerte:
        //     string
        public static string getAssemblyName()
        {
            // GetExecutingAssembly is the assembly that contains UITool, which is where the pack
            // URIs below look for resources.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
        }
        //
        // Zusammenfassung:
        //     Sets the assemblyname for later use
        public static void setAssemblyName()
        {
            ASSEMBLYNAME = getAssemblyName();
        }

        /// <summary>
        /// Returns null when text is null or empty. Header and footer are added only when
        /// non-empty, and each line gets font size 0.9 × 16 × IxridorInterface.scale, e.g. 14.4 at
        /// scale 1. MaxWidth 220 makes longer text wrap.
        /// </summary>
        public static ToolTip createTooltip(string text, string header = "", string footer = "")
        {
            ToolTip tooltip = null;
            if (text != null && text != "")
            {
                tooltip = new ToolTip();
                StackPanel tipPanel = new StackPanel();
                if (header != "")
                {
                    TextBlock tipTitle = new TextBlock(new Bold(new Run(header + "\r")));
                    tipTitle.TextWrapping = TextWrapping.Wrap;
                    tipTitle.FontSize = 0.9 * 16 * IxridorInterface.scale;
                    tipPanel.Children.Add(tipTitle);
                }
                TextBlock tipText = new TextBlock(new Run(text));
                tipText.TextWrapping = TextWrapping.Wrap;
                tipText.FontSize = 0.9 * 16 * IxridorInterface.scale;
                tipPanel.Children.Add(tipText);
                if (footer != "")
                {
                    TextBlock tipFooter = new TextBlock(new Bold(new Run("\r" + footer)));
                    tipFooter.TextWrapping = TextWrapping.Wrap;
                    tipFooter.FontSize = 0.9 * 16 * IxridorInterface.scale;
                    tipFooter.FontStyle = FontStyles.Italic;
                    tipFooter.Foreground = new SolidColorBrush(Colors.Gray);
                    tipPanel.Children.Add(tipFooter);
                }
                tooltip.Content = tipPanel;
                tooltip.MaxWidth = 220;
            }
            return tooltip;
        }

        /// <summary>
        /// Searches depth-first and lazily, yielding each match before its own descendants.
        /// Children that are not DependencyObjects, such as plain text content, are skipped, and a
        /// null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                foreach (object rawChild in LogicalTreeHelper.GetChildren(depObj))
                {
                    if (rawChild is DependencyObject)
                    {
                        DependencyObject child = (DependencyObject)rawChild;
                        if (child is T)
                        {
                            yield return (T)child;
                        }

                        foreach (T childOfChild in FindLogicalChildren<T>(child))
                        {
                            yield return childOfChild;
                        }
                    }
                }
            }
        }

        //
        // Zusammenfassung:
        //     Returns the ImageSource of an internal resource specified by its path
        //
        // Parameter:
        //   psResourceName:
        //     The path (string) to the image.
        //
        // Rückgabewerte:
        //     ImageSource
        public static ImageSource getImageResource(string psResourceName)
        {
            return BitmapFrame.Create(new Uri("pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute));
        }
        //
        // Zusammenfassung:
        //     Returns the BitmapSource of an internal resource specified by its path
        //
        // Parameter:
        //   psResourceName:
        //     The path (string) to the image.
        //
        // Rückgabewerte:
        //     BitmapSource
        public static BitmapSource getBitmapResource(string psResourceName)
        {
            // Builds the same URI as getImageResource; BitmapFrame derives from BitmapSource, so
            // only the declared return type differs.
            return BitmapFrame.Create(new Uri("pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute));
        }
        //
        // Zusammenfassung:
        //     Returns the String of a textfiles of an internal resource specified by its path
        //
        // Parameter:
        //   psResourceName:
        //     The path (string) to the textfile.
        //
        // Rückgabewerte:
        //     string
        public static string getStringResource(string psResourceName)
        {
            // Opens the embedded resource through Application.GetResourceStream and reads it
            // completely into one string.
            return new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute)).Stream).ReadToEnd();
        }
        //
        // Zusammenfassung:
        //     Returns the Uri of an resource specified by its path
        //
        // Parameter:
        //   psResourceName:
        //     The path (string) to the resource.
        //
        // Rückgabewerte:
        //     Uri
		public static Uri getResourceURI( string psResourceName )
		{
			// Builds the same pack URI as the loaders above without opening the resource.
			return new Uri( "pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute );
		}
    }
}
