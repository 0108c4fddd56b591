/*
 * UI helpers for the WPF application: user32 window functions with their flag and command enums, a
 * tooltip builder, a recursive search of the logical tree, and loaders that build pack URIs into
 * this application's assembly. Every resource method uses ASSEMBLYNAME, which starts as "ProfiTX"
 * and can be replaced with the real executing assembly name by setAssemblyName; call that first
 * whenever the two differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ProfiTX.util
{
    [Serializable()]
    public class UITool
    {
        public static String ASSEMBLYNAME = "ProfiTX";
        
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        /// <summary>
        /// Values passed, cast to IntPtr, as hWndInsertAfter to SetWindowPos.
        /// </summary>
        public enum SpecialWindowHandles : int
        {
            // ReSharper disable InconsistentNaming
            HWND_TOP = 0,
            HWND_BOTTOM = 1,
            HWND_TOPMOST = -1,
            HWND_NOTOPMOST = -2
            // ReSharper restore InconsistentNaming
        }

        /// <summary>
        /// Bit flags that may be OR-combined for SetWindowPos; SWP_DRAWFRAME and SWP_FRAMECHANGED
        /// share 0x0020, and SWP_NOOWNERZORDER and SWP_NOREPOSITION share 0x0200, so each pair has
        /// the same effect.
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
            SWP_SHOWWINDOW = 0x0040,

            // ReSharper restore InconsistentNaming
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, int count);

        /// <summary>
        /// Maps to FindWindow; passing IntPtr.Zero as the first argument leaves the class name out,
        /// so the window is matched by its title alone.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        public static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern Boolean SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern Boolean BringWindowToTop(IntPtr hWnd);

        /// <summary>
        /// Commands passed, cast to uint, as the second argument of GetNextWindow.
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

        [DllImport("user32.dll", EntryPoint = "GetWindow", SetLastError = true)]
        public static extern IntPtr GetNextWindow(IntPtr hWnd, uint wCmd);

        /// <summary>
        /// Replaces the default with the name of the assembly containing this code, so pack URIs
        /// point at it.
        /// </summary>
        public static void setAssemblyName()
        {
            ASSEMBLYNAME = Assembly.GetExecutingAssembly().GetName().Name;
        }

        
        /// <summary>
        /// Null or empty text yields null, i.e. no tooltip. An empty header or footer is left out;
        /// otherwise a carriage return separates it from the body.
        /// </summary>
        public static ToolTip createTooltip(string text, string header = "", string footer = "")
        {
            ToolTip toolTip = null;
            if (text != null && text != "")
            {
                toolTip = new ToolTip();
                var stack = new StackPanel();
                if (header != "")
                {
                    var headerText = new TextBlock(new Bold(new Run(header+"\r")));
                    headerText.TextWrapping = TextWrapping.Wrap;
                    // With ProfiTXInterface.scale = 1 the font size is 12 * 1.2 = 14.4.
                    headerText.FontSize = 12 * 1.2 * ProfiTXInterface.scale;
                    stack.Children.Add(headerText);
                }
                var textText = new TextBlock(new Run(text));
                textText.TextWrapping = TextWrapping.Wrap;
                textText.FontSize = 12 * 1.2 * ProfiTXInterface.scale;
                stack.Children.Add(textText);
                if (footer != "")
                {
                    var footerText = new TextBlock(new Bold(new Run("\r" + footer)));
                    footerText.TextWrapping = TextWrapping.Wrap;
                    footerText.FontSize = 12 * 1.2 * ProfiTXInterface.scale;
                    footerText.FontStyle = FontStyles.Italic;
                    footerText.Foreground = new SolidColorBrush(Colors.Gray);
                    stack.Children.Add(footerText);
                }
                toolTip.Content = stack;
                toolTip.MaxWidth = 400;
            }
            return toolTip;
        }
        
        /// <summary>
        /// Lazy depth-first search: each matching child is yielded before its own descendants, and
        /// matches nested inside matches are returned too. Children that are not DependencyObjects,
        /// such as plain strings, are skipped along with anything beneath them.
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
        
        public static ImageSource getImageResource(string psResourceName)
        {
            Uri oUri = new Uri("pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);
            return BitmapFrame.Create(oUri);
        }

        public static string getStringResource(string psResourceName)
        {
            Uri oUri = new Uri("pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);
            // Reads the entire embedded resource as one string; StringResource.load parses this
            // text as XML.
            var reader = new StreamReader(Application.GetResourceStream(oUri).Stream);
            return reader.ReadToEnd();
        }

        public static Uri getResourceURI(string psResourceName)
        {
            Uri oUri = new Uri("pack://application:,,,/" + ASSEMBLYNAME + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);
            return oUri;
        }
    }
}
