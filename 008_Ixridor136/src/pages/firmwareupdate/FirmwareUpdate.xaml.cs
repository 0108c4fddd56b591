/*
 * Builds the firmware update page from the firmware folders on disk and starts a device update.
 * The constructor reads the launcher's environment data and lists the version folders under the
 * app directory's "ixridor" folder. It keeps only folders holding both a firmware.info file and
 * the firmware file named for the connected device, and adds one FirmwareItem per folder. The
 * items' events feed back into this page, which keeps a single item selected. Confirming an
 * install backs up the device configuration, stores the chosen version in launcher data, switches
 * the device to its bootloader and closes the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.firmwareupdate
{
    /// <summary>
    /// Interaction logic for FirmwareUpdate.xaml
    /// </summary>
    public partial class FirmwareUpdate : UserControl
    {		

        public FirmwareUpdate()
        {

            InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // The "app_dir" and "locale" keys are read without checks, so the launcher data must
            // contain both or the indexer throws.
            Dictionary<string, string> envSettings = IxridorInterface.launcher.getData();
            IxridorFirmwareTypes.load(envSettings["app_dir"], envSettings["locale"]);

            // Check for alternative firmwares
            bool altFW = false;

            // The scan stops at the first non-"ixridor" firmware type whose folder exists, because
            // one match is enough to show the switch button.
            foreach(var item in IxridorFirmwareTypes.getList())
            {
                // The button to switch firmware type appears only if some type other than
                // ixridor has a folder under app_dir.
                if (item.path != "ixridor" && Directory.Exists(Path.Combine(envSettings["app_dir"], item.path)))
                {
                        altFW = true;
                        break;
                }
            }

            btnSwitchFirmwareType.Visibility = (altFW) ? Visibility.Visible : Visibility.Collapsed;


            // look at filesystem and list existing and selectable firmware directories (sorted by VersionHelper)
            // get device version info and filter compatible firmwares
            List<string> existingFirmwares = new List<string>(Directory.EnumerateDirectories(Path.Combine(envSettings["app_dir"], "ixridor")));
            // The folders are sorted by VersionHelper.DirectorySort before items are created, so
            // that sort order is the display order.
            existingFirmwares.Sort(new VersionHelper.DirectorySort());

            // This is the file name for the connected device's firmware. A version folder that
            // lacks this file is not offered.
            string deviceFirmwareString = VersionHelper.getDeviceFirmwareFileString(IxridorDevice.getInstance().versionInfo);

            foreach (var dir in existingFirmwares)
            {
                if (File.Exists(Path.Combine(dir, "firmware.info")) &&
                    File.Exists(Path.Combine(dir, deviceFirmwareString)))
                {
                    FirmwareInfoFile info = new FirmwareInfoFile(Path.Combine(dir, "firmware.info"));
                    FirmwareItem item = new FirmwareItem();
                    // The version label is the last path segment after the final backslash, i.e.
                    // the folder name.
                    item.Version = dir.Substring(dir.LastIndexOf("\\")+1);
                    item.Date = info.get("date", "---");
                    // The changelog comes from the firmware.info entry keyed by the current
                    // locale. The UPDATE_NO_INFO resource text is used when that entry is absent.
                    item.Changelog = info.get(IxridorInterface.launcher.getData()["locale"], (string)FindResource("UPDATE_NO_INFO"));
                    item.SelectionChanged += new EventHandler(OnFirmwareItemSelection);
                    item.Clicked += new EventHandler(OnFirmwareUpdateClicked);
                    firmwareList.Children.Add(item);
                }
            }

            // The first item is selected through the property, which raises no SelectionChanged,
            // so the others stay unselected only because they start that way.
            if (firmwareList.Children.Count > 0)
            {
                ((FirmwareItem)firmwareList.Children[0]).Selected = true;
            }
        }

        /// <summary>
        /// This handles the Clicked event of a FirmwareItem. The sender is cast to FirmwareItem to
        /// read the version to install.
        /// </summary>
        void OnFirmwareUpdateClicked(object sender, EventArgs e)
        {
            QuestionWindow window = new QuestionWindow();
            // Both dialogs are placed 160 pixels right of and below the host window's top-left
            // corner, converted to screen coordinates.
            Point pt = Window.GetWindow(this).PointToScreen(new Point(0, 0));
            window.Left = pt.X + 160;
            window.Top = pt.Y + 160;

            string version = ((FirmwareItem)sender).Version;
            // Unsaved configuration changes block the update: the hint is shown modally and
            // nothing further happens.
            if (IxridorDevice.getInstance().isSystemConfigChanged())
            {
                new HintWindow() { Header = (String)FindResource("UPDATE_CONFIRM_UNSAVED_TITLE"), Content = (String)FindResource("UPDATE_CONFIRM_UNSAVED_TEXT"), Owner = Window.GetWindow(this) }.ShowDialog();
                return;
            }

            window.Header = (String)FindResource("UPDATE_CONFIRM_TITLE");
            window.Content = ((string)FindResource("UPDATE_CONFIRM_TEXT")).Replace("$VERSION$",version);
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();

            if (window.WasOK)
            {
                // create backup file
                VersionMessage ver = IxridorDevice.getInstance().versionInfo;
                Configuration sysConfig = IxridorDevice.getInstance().systemConfig;
                // The backup is skipped when either the version info or the system configuration
                // is missing, but the update still goes ahead.
                if (ver != null && sysConfig != null)
                {
                    string backupDir = Path.Combine(IxridorInterface.userDataPath, "Backup");
                    Directory.CreateDirectory(backupDir);

                    // The file name is device ID, serial number, local time to the minute and
                    // software version, joined by underscores. The dots in the version become
                    // underscores, so the only dot left is the one before ".wcf".
                    string filename = Path.Combine(backupDir, VersionHelper.getDeviceIDString(ver) + "_" + VersionHelper.getDeviceSerialString(ver) + "_"
                        + DateTime.Now.ToString("yyyyMMddHHmm") + "_" + VersionHelper.getSoftwareVersionString(ver).Replace('.', '_') + ".wcf");

                    IxridorDevice.getInstance().saveSystemConfigToFile(filename);
                }

                // save selected firmware for next launch
                IxridorInterface.launcher.setData("ixridor_firmwareupdate", version);
                // this is not a firmware type update
                IxridorInterface.launcher.setData("ixridor_firmwaretype", "ixridor");

                // Send update start command to ixridor
                IxridorDevice.getInstance().sendMessage(DeviceModeMessage.START_BOOTLOADER, null);
                // The connection is closed right after the bootloader command. The page does
                // nothing more with the device after that.
                IxridorDevice.getInstance().close();
            }
        }

        /// <summary>
        /// The sender has already marked itself selected in FirmwareItem.OnMouseDown, so this only
        /// clears every other item.
        /// </summary>
        void OnFirmwareItemSelection(object sender, EventArgs e)
        {
            foreach (UIElement e2 in firmwareList.Children)
            {
                if (e2 != sender)
                {
                    ((FirmwareItem)e2).Selected = false;
                }
            }
        }

        /// <summary>
        /// Unlike an install, this writes no launcher data before sending the bootloader command.
        /// It closes the main window instead of only the device connection.
        /// </summary>
        private void btnSwitchFirmwareType_Click(object sender, RoutedEventArgs e)
        {
            IxridorDevice.getInstance().sendMessage(DeviceModeMessage.START_BOOTLOADER, null);
            IxridorInterface.window.Close();
        }
    }
}
