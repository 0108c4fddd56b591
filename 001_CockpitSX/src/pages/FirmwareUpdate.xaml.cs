/*
 * Lists the firmware versions found as subfolders of cockpit_sx under the app directory, newest
 * first, as FirmwareItem rows. The first row is selected, and selecting any row deselects the
 * others. Each folder name serves as its version string. Clicking a row opens
 * FirmwareUpdateOptions with that folder as the firmware source and the device root drive as the
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CockpitSX.component;
using CockpitSX;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using CockpitSX.util;
using System.Windows.Threading;


namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for FirmwareUpdate.xaml
    /// </summary>
    public partial class FirmwareUpdate : UserControl
    {
        public FirmwareUpdate()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
            Dictionary<String, String> data = CockpitSXInterface.launcher.getData();

            // Any exception, such as a missing cockpit_sx folder, ends the listing silently; items
            // added before it remain.
            try
            {
                List<String> list = new List<String>(Directory.EnumerateDirectories(Path.Combine(data["app_dir"], "cockpit_sx")));
                list.Sort(CompareVersions);
                // The sort compares dot-separated numeric parts as numbers, so "9" sorts before "10". After
                // reversing, the first item is treated as the newest.
                list.Reverse(); // Latest first

                foreach (String path in list)
                {
                    FirmwareItem item = new FirmwareItem();
                    // This takes the text after the last backslash, so ...\cockpit_sx\1.10 gives
                    // 1.10.
                    item.Version = path.Substring(path.LastIndexOf("\\")+1);
                    item.Path = path;
                    item.Changelog = ((String)this.FindResource("FIRMWAREUPDATE_INFO")) + " " + item.Version;

                    item.SelectionChanged += OnFirmwareItemSelection;
                    item.Clicked += OnFirmwareUpdateClicked;

                    this.firmwareList.Children.Add(item);
                }

                if (this.firmwareList.Children.Count > 0)
                {
                    FirmwareItem item = (FirmwareItem)this.firmwareList.Children[0];
                    item.Selected = true;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Folder names are split at dots and compared part by part. Parts that both parse as
        /// integers compare as numbers, and all others compare as strings. If all shared parts are
        /// equal, the name with fewer parts sorts first, so 1.2 comes before 1.2.1, and 1.10 comes
        /// after 1.9 because 10 &gt; 9.
        /// </summary>
        private static int CompareVersions(String a, String b)
        {
            String[] pa = Path.GetFileName(a).Split('.');
            String[] pb = Path.GetFileName(b).Split('.');
            for (int i = 0; i < Math.Min(pa.Length, pb.Length); i++)
            {
                int na, nb;
                int c = (int.TryParse(pa[i], out na) && int.TryParse(pb[i], out nb)) ? na.CompareTo(nb) : String.Compare(pa[i], pb[i]);
                if (c != 0) return c;
            }
            return pa.Length.CompareTo(pb.Length);
        }

        private void OnFirmwareUpdateClicked(Object sender, EventArgs e)
        {
            FirmwareItem firmware = (FirmwareItem)sender;

            FirmwareUpdateOptions options = new FirmwareUpdateOptions(firmware.Version, firmware.Path, CockpitSXInterface.rootDrive);
            CockpitSXInterface.mainFrame.switchTo(options);
        }

        private void OnFirmwareItemSelection(Object sender, EventArgs e)
        {
            // Every other item is deselected, so only the one that raised the event stays
            // selected.
            foreach (FirmwareItem item in this.firmwareList.Children)
            {
                if (item != sender)
                    item.Selected = false;
            }
        }
    }
}
