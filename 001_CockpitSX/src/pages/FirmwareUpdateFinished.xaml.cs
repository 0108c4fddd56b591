/*
 * Shows the completion message for a firmware update and records the installed version. It puts
 * the version into the finish text and shows any locale info text from the firmware folder. It
 * then writes the device and version through FirmwarePackage.writeDeviceIni and flags the app to
 * close when the device disconnects.
 */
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

            // The resource text holds a $VERSION$ placeholder, which is replaced with the
            // installed version.
            this.FinishText.Text = ((String)this.FindResource("FIRMWAREUPDATE_FINISHED")).Replace("$VERSION$", version);

            this.messageText.Visibility = Visibility.Collapsed;
            this.messageIcon.Visibility = Visibility.Collapsed;

            // Only the info.ini section of the app locale is shown; with none the message stays
            // hidden.
            this.messageContent.Text = FirmwarePackage.readInfo(firmwarePath, CockpitSXInterface.launcher.getData()["locale"]);
            if (this.messageContent.Text != "")
            {
                this.messageText.Visibility = Visibility.Visible;
                this.messageIcon.Visibility = Visibility.Visible;
            }

            FirmwarePackage.writeDeviceIni(CockpitSXInterface.rootDrive, device, version);
            CockpitSXInterface.closeWhenDisconnect = true;
        }
    }
}
