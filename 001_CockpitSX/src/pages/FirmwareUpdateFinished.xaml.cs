using System;
using System.Text;
using CockpitSX.util;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateFinished.xaml
    /// </summary>
    public partial class FirmwareUpdateFinished : UserControl
    {
        public FirmwareUpdateFinished(String version, String device, String firmwarePath)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            // The $VERSION$ placeholder in the resource text is replaced with the installed
            // firmware version.
            this.FinishText.Text = ((String)this.FindResource("FIRMWAREUPDATE_FINISHED")).Replace("$VERSION$", version);

            this.messageText.Visibility = Visibility.Collapsed;
            this.messageIcon.Visibility = Visibility.Collapsed;

            String info_file = Path.Combine(firmwarePath, "info.ini");
            String language = CockpitSXInterface.launcher.getData()["locale"];
            if (System.IO.File.Exists(info_file))
            {
                // info.ini is read as sections headed by [lang]. Only lines under the section that
                // matches the app locale, ignoring case, are shown.
                String[] lines = File.ReadAllLines(info_file, Encoding.Default);
                String text = "\n";
                // Lines that come before any [section] header count as visible.
                bool show = true;

                foreach (String line in lines)
                {
                    String val = line.Trim();

                    if (val.StartsWith("["))
                    {
                        String lang = val.Trim(new char[] { '[', ']' });
                        show = (lang.ToUpper() != language.ToUpper()) ? false : true;
                    }
                    else if (val != "" && (show == true))
                    {
                        text = text + val + "\n";
                    }
                }
                // The leading newline and any trailing one are trimmed, so a section with no lines
                // leaves the text empty and the message stays hidden.
                this.messageContent.Text = text.Trim();
                if (this.messageContent.Text != "")
                {
                    this.messageText.Visibility = Visibility.Visible;
                    this.messageIcon.Visibility = Visibility.Visible;
                }
            }

            // Device.ini is overwritten with two CRLF-separated lines: the device name, then the
            // version.
            System.IO.File.WriteAllText(Path.Combine(CockpitSXInterface.rootDrive, "Device.ini"), device + "\r\n" + version);
            CockpitSXInterface.closeWhenDisconnect = true;
        }
    }
}
