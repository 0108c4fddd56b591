/*
 * Side panel with two clickable entries that open PDF manuals from the application's install
 * folder. Hovering swaps each entry's background between two brushes. A click builds a
 * version-specific path under the launcher's app_dir and opens it through PDFUtil.openPDF, and any
 * exception's message is shown in a HintWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.component;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for ManualSidebar.xaml
    /// </summary>
    public partial class ManualSidebar : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// An alpha of 0x00 makes this brush fully transparent, so an entry that is not hovered
        /// shows whatever lies behind it.
        /// </summary>
        private System.Windows.Media.SolidColorBrush opaque = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00));
        /// <summary>
        /// A fully opaque light grey (0xF0 on each colour channel), used as the hover background.
        /// </summary>
        private System.Windows.Media.SolidColorBrush highlighted = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)0xFF, (byte)0xF0, (byte)0xF0, (byte)0xF0));
        
        public ManualSidebar()
        {
            this.InitializeComponent();
            // Merged so the FindResource calls in the click handlers can also resolve entries from
            // IxridorInterface.dict.
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        private void OnManualMouseEnter(object sender, MouseEventArgs e)
        {
            manual.Background = highlighted;
        }

        private void OnManualMouseLeave(object sender, MouseEventArgs e)
        {
            manual.Background = opaque;
        }

        private void OnManualMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The launcher data is fetched outside the try, but the app_dir lookup happens inside
            // it. A missing key is therefore reported through the HintWindow, the same way as a
            // failure in openPDF.
            Dictionary<string, string> data = IxridorInterface.launcher.getData();
            try
            {
                // The manual sits in a folder named after the full software version, e.g.
                // "ixridor\1.3.6\manual.pdf" under app_dir.
                PDFUtil.openPDF(Path.Combine(data["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\manual.pdf"));
            }
            catch (Exception ex)
            {
                new HintWindow
                {
                    Header = (string)this.FindResource("MANUAL_OPEN_FAILED_TITLE"),
                    Content = ex.Message,
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            }
        }

        private void OnExtendedManualEnter(object sender, MouseEventArgs e)
        {
            extendedManual.Background = highlighted;
        }

        private void OnExtendedManualLeave(object sender, MouseEventArgs e)
        {
            extendedManual.Background = opaque;
        }

        private void OnExtendedManualDown(object sender, MouseButtonEventArgs e)
        {
            Dictionary<string, string> data = IxridorInterface.launcher.getData();
            try
            {
                // The German-named file is the default. Only the locale values "english" and
                // "french" pick another file name, and any other locale keeps the German path. A
                // missing locale key throws into the catch.
                String path = Path.Combine(data["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\Ixridor erweiterte Anleitung.pdf");
                if (data["locale"] == "english")
                {
                    path = Path.Combine(data["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\Ixridor advanced manual.pdf");
                }
                else if (data["locale"] == "french")
                {
                    path = Path.Combine(data["app_dir"], "ixridor\\" + Version.VERSION_INFO_SOFTWARE_MAJOR + "." + Version.VERSION_INFO_SOFTWARE_MINOR + "." + Version.VERSION_INFO_SOFTWARE_PATCH + "\\Ixridor instructions avancees.pdf");
                }
                // The path is only built, not checked; whether the file exists is left to openPDF,
                // and any exception it throws ends up in the dialog.
                PDFUtil.openPDF(path);
            }
            catch (Exception ex)
            {
                new HintWindow
                {
                    Header = (string)this.FindResource("MANUAL_OPEN_FAILED_TITLE"),
                    Content = ex.Message,
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            }
        }
    }
}
