/*
 * Shows the connected device's name and software version, refreshing them each time the page
 * switch makes this control the current page. The constructor merges the shared resource
 * dictionary and subscribes through InformationPage.pageSwitch, so both must be set beforehand.
 */
namespace CockpitSX.pages
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Launcher.Tool;

    public partial class Information : UserControl
    {
        public Information() {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
            InformationPage.pageSwitch.PageChanged += new System.EventHandler<PageSwitchEventArgs>(this.OnPageSwitch);
        }

        private void OnPageSwitch(object sender, PageSwitchEventArgs args) {
            if (args.page == this)
            {
                this.ShowDeviceInfo();
            }
        }

        /// <summary>
        /// Reads the device ini from the current root drive; element 0 becomes the shared device
        /// name and element 1 the software label. On null the labels keep their earlier text, while
        /// deviceName stays empty.
        /// </summary>
        private void ShowDeviceInfo() {
            CockpitSXInterface.deviceName = "";
            String[] formatVersions = CockpitSX.util.FirmwarePackage.readDeviceIni(CockpitSXInterface.rootDrive);
            if (formatVersions != null)
            {
                CockpitSXInterface.deviceName = formatVersions[0];
                device.Content = CockpitSXInterface.deviceName;
                software.Content = formatVersions[1];
            }
         }
    }
}
