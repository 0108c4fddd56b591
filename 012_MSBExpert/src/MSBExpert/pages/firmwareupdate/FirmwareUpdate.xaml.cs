/*
 * Builds the firmware list from the .smc files in the speedsensor folder under the launcher's
 * app_dir, adding one FirmwareItem per matching file in descending name order. The list keeps a
 * single selection: each item's SelectionChanged clears the others, and the first item starts
 * selected. Pressing an item's install button opens a modal confirmation window that names that
 * version.
 */
using MSBExpert.component;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MSBExpert.pages.firmwareupdate
{
    public partial class FirmwareUpdate : UserControl
    {
        public FirmwareUpdate()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(MSBExpertInterface.dict);

            var data = MSBExpertInterface.launcher.getData();
            // Any exception while listing the folder or building items, such as a missing
            // speedsensor folder, is swallowed and leaves the list with the items added so far.
            try
            {
                var files = new List<string>(Directory.EnumerateFiles(Path.Combine(data["app_dir"], "speedsensor")));
                // Sorted by string comparison and then reversed, so the order is descending by
                // name, not by numeric version.
                files.Sort();
                files.Reverse();

                foreach (var file in files)
                {
                    var fileName = Path.GetFileName(file);
                    // The prefix and suffix are checked case-insensitively, but only a lowercase
                    // 'v' is turned into a dot below.
                    if (fileName.ToLower().StartsWith("smartmlink") && fileName.ToLower().EndsWith(".smc"))
                    {
                        var item = new FirmwareItem();

                        // Wert aus dem Dateinamen rausschneiden (z.B. "SMARTmlink2v30.smc" -> 2.30)
                        var version = fileName.Substring("SMARTmlink".Length).Replace('v', '.');
                        version = version.Substring(0, version.Length - ".smc".Length);
                        item.Version = version;
                        item.Filename = fileName;
                        item.SelectionChanged += OnFirmwareItemSelection;
                        item.Clicked += OnFirmwareUpdateClicked;
                        firmwareList.Children.Add(item);
                    }
                }

                // The first item in descending order starts selected, which shows its install
                // button.
                if (firmwareList.Children.Count > 0)
                {
                    ((FirmwareItem)firmwareList.Children[0]).Selected = true;
                }
            }
            catch
            {

            }
        }

        private void OnFirmwareUpdateClicked(object sender, EventArgs e)
        {
            var window = new QuestionWindow();
            // The dialog is placed 160 units right of and below the owning window's top-left
            // corner on screen.
            var absPos = Window.GetWindow(this).PointToScreen(new Point(0.0, 0.0));
            window.Left = absPos.X + 160;
            window.Top = absPos.Y + 160;

            var version = ((FirmwareItem)sender).Version;
            window.Header = (string)FindResource("UPDATE_CONFIRM_TITLE");
            window.Content = ((string)FindResource("UPDATE_CONFIRM_TEXT")).Replace("$VERSION$", version);
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        private void OnFirmwareItemSelection(object sender, EventArgs e)
        {
            // Keeps at most one item selected; every child is cast to FirmwareItem.
            foreach (UIElement child in firmwareList.Children)
            {
                if (child != sender)
                {
                    ((FirmwareItem)child).Selected = false;
                }
            }
        }
    }
}
