/*
 * Lists the firmware packages found as folders under the launcher's app directory, newest first,
 * with the first entry preselected. Selection events keep only one entry selected. Clicking an
 * item opens the options page for that folder, with the device root drive as its target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using ProfiTX.util;
using ProfiTX.component;

namespace ProfiTX.pages
{
    public partial class FirmwareUpdate : UserControl
    {
        /// <summary>
        /// Lists each subfolder of app_dir\profi_tx as one firmware entry. Names are sorted
        /// descending by their dot-separated numeric parts, so "10" comes before "9".
        /// </summary>
        public FirmwareUpdate()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

            Dictionary<string, string> launcherData = ProfiTXInterface.launcher.getData();

            // A missing app_dir key or profi_tx folder throws, and the exception is swallowed,
            // which leaves the list empty.
            try
            {
                List<string> versions = new List<string>(Directory.EnumerateDirectories(Path.Combine(launcherData["app_dir"], "profi_tx")));
                // Sorting ascending and then reversing gives the descending order. For example,
                // "1.10" and "1.9" tie on the first part, and then 10 beats 9 numerically.
                versions.Sort(CompareVersions);
                versions.Reverse();

                foreach (string version in versions)
                {
                    FirmwareItem fi = new FirmwareItem();
                    // The shown version is the folder name after the last backslash, e.g. "2.1"
                    // for ...\profi_tx\2.1.
                    fi.Version = version.Substring(version.LastIndexOf("\\") + 1);
                    fi.Path = version;
                    fi.Changelog = (string)this.FindResource("FIRMWAREUPDATE_INFO") + " " + fi.Version;
                    fi.SelectionChanged += new EventHandler(OnFirmwareItemSelection);
                    fi.Clicked += new EventHandler(OnFirmwareUpdateClicked);
                    firmwareList.Children.Add(fi);
                }

                if (firmwareList.Children.Count > 0)
                {
                    ((FirmwareItem)firmwareList.Children[0]).Selected = true;
                }
            }
            catch { }
        }

        private static int CompareVersions(string a, string b)
        {
            string[] pa = Path.GetFileName(a).Split('.');
            string[] pb = Path.GetFileName(b).Split('.');
            for (int i = 0; i < Math.Min(pa.Length, pb.Length); i++)
            {
                int na, nb;
                // Parts compare as numbers only when both parse as integers; otherwise they
                // compare as strings, so "1.b" against "1.a" is ordered by text.
                int c = (int.TryParse(pa[i], out na) && int.TryParse(pb[i], out nb)) ? na.CompareTo(nb) : string.Compare(pa[i], pb[i]);
                if (c != 0) return c;
            }
            // If every shared part matches, the name with fewer parts sorts first: "1.2" comes
            // before "1.2.1".
            return pa.Length.CompareTo(pb.Length);
        }

        private void OnFirmwareUpdateClicked(object sender, EventArgs e)
        {
            FirmwareItem fi = (FirmwareItem)sender;

            // The item's folder becomes the disk path of the options page, and the device root
            // drive becomes its target.
            FirmwareUpdateOptions fo = new FirmwareUpdateOptions(fi.Version, fi.Path, ProfiTXInterface.rootDrive);
            ProfiTXInterface.mainFrame.switchTo(fo);
        }

        private void OnFirmwareItemSelection(object sender, EventArgs e)
        {
            // Deselects every other item so that only the sender stays selected.
            foreach (UIElement item in firmwareList.Children)
            {
                if (item != sender)
                {
                    ((FirmwareItem)item).Selected = false;
                }
            }
        }
    }
}
