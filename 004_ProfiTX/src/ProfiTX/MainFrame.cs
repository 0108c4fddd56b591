/*
 * Hosts the device tool's page area and keeps it tied to a removable drive that has the expected
 * folder layout. The constructor builds the toolbar's page list, lists the drives, and starts a
 * polling timer. While no root drive is set, each tick rescans the drives and reselects a matching
 * one. Once a root drive is set, each tick checks that it still exists; when it disappears, the
 * shared state in ProfiTXInterface is reset and the connect hint comes back. The Export and Import
 * menu entries are added when a valid drive is chosen and removed on disconnect, and the toolbar
 * selection decides which page fills scrollPanel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using ProfiTX.pages;
using ProfiTX.component;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ProfiTX.util;
using Launcher;
using System.Windows.Threading;

namespace ProfiTX
{
    /// <summary>
    /// Interaction logic for MainFrame.xaml
    /// </summary>
    public partial class MainFrame : System.Windows.Controls.UserControl, PageSwitchInterface
    {
        /// <summary>
        /// Indexed by the toolbar's selectedIndex and highlightedIndex, so the insertion order
        /// below is the tab order: 0 information, 1 model editor, 2 audio convert, 3 firmware
        /// update.
        /// </summary>
        private List<PageInterface> pages = new List<PageInterface>();
        /// <summary>
        /// Raised by switchTo(UserControl) with the control that was just placed in scrollPanel.
        /// </summary>
        public event EventHandler<PageSwitchEventArgs> PageChanged;
        /// <summary>
        /// Picks between a page's expert and easy view in onToolbarSelectionChanged; nothing shown
        /// here assigns it.
        /// </summary>
        private bool expertActive = false;
        /// <summary>
        /// TimeSpan(1000000) counts 100 ns ticks, so OnCheckProfiAvailable runs every 0.1 s.
        /// </summary>
        public DispatcherTimer checkProfiAvailableTimer = new DispatcherTimer();

        /// <summary>
        /// One instance is reused each time no drive is connected, so the same control comes back
        /// rather than a new one.
        /// </summary>
        private InformationConnectProfiTX connectHint = new InformationConnectProfiTX();

        public MainFrame()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(ProfiTXInterface.dict);

            // Tabs
            toolbar.SelectionChanged += new System.EventHandler(onToolbarSelectionChanged);
            // Hovering a tab changes only the title label; the shown page changes only on
            // selection.
            toolbar.SelectionHighlighted += new System.EventHandler(onToolbarHighlightChanged);

            // Informationpage
            pages.Add(new InformationPage(this));

            // AudioEditor
            pages.Add(new ModelEditorPage(this));

            // Audio Convert
            pages.Add(new AudioConvertPage(this));

            // Firmware Update
            pages.Add(new FirmwareUpdatePage());

            // set Tooltip on Toolbar
            List<String> headers = new List<String>();
            // The tooltips are built in the same order as pages, so tooltip i belongs to tab i.
            foreach (PageInterface page in pages)
            { headers.Add(page.getName()); }
            toolbar.setToolTip(headers.ToArray());

            // This runs with the current rootDrive. The next line then forces the connect hint
            // regardless of what it showed.
            onToolbarSelectionChanged(null, null);

            switchTo(connectHint);

            // The drive box is read-only for the user; the code fills and selects it.
            cbRootDrives.IsEnabled = false;
            lblContent.Content = "";

            // Get Drives
            String name, tmp;
            int unitToSelect = -1;
            foreach (DriveInfo item in DriveInfo.GetDrives())
            {
                name = item.Name;
                // VolumeLabel can throw, for example on a drive with no media. The entry then
                // stays as the bare root, such as "E:\", with no label in parentheses.
                try { tmp = item.VolumeLabel; name = name + " (" + tmp + ")"; }
                catch { };
                // Count before Add is the index the new item will get. If several drives match,
                // the last one wins. Unlike the timer scan, readiness is not checked here.
                if (isDriveProfiTX(item.Name)) unitToSelect = cbRootDrives.Items.Count;
                cbRootDrives.Items.Add(name);
            }
            // Setting SelectedIndex raises SelectionChanged, which is how rootDrive gets set at
            // startup.
            if (unitToSelect != -1) cbRootDrives.SelectedIndex = unitToSelect;

            // open up
            cbRootDrives.DropDownOpened += new System.EventHandler(OnDropDownOpened);

            // setup Check Timer
            checkProfiAvailableTimer.Tick += new System.EventHandler(OnCheckProfiAvailable);
            checkProfiAvailableTimer.Interval = new System.TimeSpan(1000000);
            checkProfiAvailableTimer.Start();

            // Menu
            ProfiTXInterface.launcher.MainMenuSelection += new System.EventHandler<MenuEventArgs>(OnMainMenuSelection);
        }

        private void OnMainMenuSelection(object sender, MenuEventArgs e)
        {
            // These keys match the menu items added in OnProfiDriveChanged, so the entries only
            // appear while a device drive is selected.
            if (e.selectedKey == "EXPORT")
            {
                Export ep = new Export();
                switchTo(ep);
            }
            if (e.selectedKey == "IMPORT")
            {
                Import ep = new Import();
                switchTo(ep);
            }
        }

        private void OnCheckProfiAvailable(object sender, EventArgs e)
        {
            // An empty string means no device is connected. Here the whole list is rebuilt on
            // every tick until a ready drive with the device layout shows up.
            if (ProfiTXInterface.rootDrive == "")
            {
                int rootDriveNumber = -1;
                String name, tmp;
                cbRootDrives.Items.Clear();
                foreach (DriveInfo item in DriveInfo.GetDrives())
                {
                    name = item.Name;
                    try { tmp = item.VolumeLabel; name = name + " (" + tmp + ")"; }
                    catch { };
                    // IsReady keeps a matching drive letter from being picked before its media can
                    // be read.
                    if (isDriveProfiTX(item.Name) && item.IsReady) rootDriveNumber = cbRootDrives.Items.Count;
                    cbRootDrives.Items.Add(name);
                }
                if (rootDriveNumber != -1)
                {
                    // reselect Profitx Device
                    cbRootDrives.SelectedIndex = rootDriveNumber;
                }
            }
            else
            {
                // lost Connection
                if (!Directory.Exists(ProfiTXInterface.rootDrive))
                {
                    // The shared state is reset at once. The next tick then takes the rescan
                    // branch, even before the queued UI work runs.
                    ProfiTXInterface.rootDrive = "";
                    ProfiTXInterface.serialNumber = "";
                    ProfiTXInterface.noclose = null;

                    // The UI cleanup is queued on the dispatcher instead of being done inline.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        cbRootDrives.Items.Clear();
                        cbRootDrives.SelectedIndex = -1;

                        // This is a one-shot flag. It is cleared before Close, so a later
                        // disconnect shows the hint instead.
                        if (ProfiTXInterface.closeWhenDisconnect)
                        {
                            ProfiTXInterface.closeWhenDisconnect = false;
                            Close();
                        }
                        else
                        {
                            switchTo(connectHint);
                            ProfiTXInterface.launcher.removeMainMenuItem("EXPORT");
                            ProfiTXInterface.launcher.removeMainMenuItem("IMPORT");
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// The list is rebuilt fresh on each open, with labels, but nothing is preselected.
        /// Clearing it drops the selection, and OnProfiDriveChanged ignores a null item.
        /// </summary>
        private void OnDropDownOpened(object sender, EventArgs e)
        {
            cbRootDrives.Items.Clear();
            String name, tmp;
            foreach (DriveInfo item in DriveInfo.GetDrives())
            {
                name = item.Name;
                try { tmp = item.VolumeLabel; name = name + " (" + tmp + ")"; }
                catch { };
                cbRootDrives.Items.Add(name);
            }
        }

        private void OnCloseMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A non-null noclose blocks closing: its content is shown in a hint window owned by
            // the launcher's main window instead. The disconnect path sets it back to null.
            if (ProfiTXInterface.noclose != null)
            {
                HintWindow hw = new HintWindow()
                {
                    Owner = ProfiTXInterface.launcher.getMainWindow(),
                    Content = ProfiTXInterface.noclose,
                    Header = ProfiTXInterface.launcher.getMainWindow().Title,
                };
                hw.Show();
            }
            else
            {
                this.Close();
            }
        }

        private void OnProfiDriveChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cbRootDrives.SelectedItem != null)
            {
                // Items look like "E:\ (LABEL)". The text before '(' is trimmed, giving "E:\",
                // which becomes the root drive.
                ProfiTXInterface.rootDrive = ((String)cbRootDrives.SelectedItem);
                if (ProfiTXInterface.rootDrive.Contains('('))
                {
                    ProfiTXInterface.rootDrive = ProfiTXInterface.rootDrive.Substring(0, ProfiTXInterface.rootDrive.IndexOf('(')).Trim();

                    // A drive without the device folders leaves rootDrive empty, so the toolbar
                    // refresh below shows the connect hint.
                    if (!isDriveProfiTX(ProfiTXInterface.rootDrive))
                    {
                        ProfiTXInterface.rootDrive = "";
                    }
                    else
                    {
                        ProfiTXInterface.launcher.addMainMenuItem("EXPORT", (string)FindResource("MENU_EXPORT"));
                        ProfiTXInterface.launcher.addMainMenuItem("IMPORT", (string)FindResource("MENU_IMPORT"));
                    }

                    // reload tabselection;
                    toolbar.selectedIndex = 0;
                    // Resetting to the first tab and refreshing makes a newly connected device
                    // always open on the information page.
                    onToolbarSelectionChanged(null, null);
                }
            }
        }

        /// <summary>
        /// A drive counts as the device only if all three folders exist under its root, for example
        /// "E:\AUDIO", "E:\DATA" and "E:\UPDATE". Missing any one of them returns false.
        /// </summary>
        private static bool isDriveProfiTX(string drive)
        {
            bool res = true;

            if ((!Directory.Exists(System.IO.Path.Combine(drive, "AUDIO"))) ||
                (!Directory.Exists(System.IO.Path.Combine(drive, "DATA"))) ||
                (!Directory.Exists(System.IO.Path.Combine(drive, "UPDATE"))))
            {
                res = false;
            }
            return res;
        }

        private void onToolbarHighlightChanged(object sender, EventArgs e)
        {
            int selection = toolbar.highlightedIndex;
            // An index of -1 means no tab is hovered, so the label falls back to the selected
            // tab's name.
            if (selection == -1) selection = toolbar.selectedIndex;
            lblContent.Content = pages[selection].getName();
        }

        private void onToolbarSelectionChanged(object sender, EventArgs e)
        {
            // While no device is connected, every tab selection shows only the connect hint.
            if (ProfiTXInterface.rootDrive == "") 
            {
                switchTo(connectHint);
            }
            else
            {
                lblContent.Content = pages[toolbar.selectedIndex].getName();

                // The type of the control shown before this switch is captured here. It is used to
                // tell whether the expert view is already displayed.
                String type = "";
                if (scrollPanel.Content != null)
                    type = scrollPanel.Content.GetType().FullName;

                // Display Sidebar
                if (pages[toolbar.selectedIndex]!=null)
                    showSidebar(pages[toolbar.selectedIndex].getSidebar());
                else
                    showSidebar(null);

                // How many UI Modes exists?
                if (pages[toolbar.selectedIndex].getExpertPage() == null)
                {
                    // only default Mode exists, no switch
                    showExpertSwitch(null);
                    switchTo(pages[toolbar.selectedIndex].getEasyPage());
                }
                else
                {
                    // two modes exists, switch available
                    if (expertActive)
                    {
                        // Expertmode should be active
                        UserControl page2 = pages[toolbar.selectedIndex].getExpertPage();
                        // The expert view is kept only when the control already shown has the same
                        // full type name as the expert page. Otherwise the easy page is shown,
                        // with the switch set to false.
                        if (page2.GetType().FullName == type)
                        {
                            // but we are already on correct page?
                            showExpertSwitch(true);
                            switchTo(page2);
                        }
                        else
                        {
                            showExpertSwitch(false);
                            switchTo(pages[toolbar.selectedIndex].getEasyPage());
                        }
                    }
                    else
                    {
                        // Standardmode else
                        showExpertSwitch(false);
                        switchTo(pages[toolbar.selectedIndex].getEasyPage());
                    }
                }
            }
        }

        public void showSidebar(UserControl sidebar)
        {
        }

        public void switchTo(UserControl page)
        {
            // The content is replaced first, so PageChanged handlers see the new page already in
            // place.
            scrollPanel.Content = page;
            if (PageChanged != null)
            {
                PageSwitchEventArgs ea = new PageSwitchEventArgs();
                ea.page = page;
                PageChanged(this, ea);
            }
        }

        public void switchTo(PageInterface page)
        {}

        public void switchTo(int page)
        {
            // Page switching by index goes through the toolbar, so the normal selection handling
            // picks the view.
            toolbar.select(page);
        }

        public void switchToCurrent()
        {
            // This re-runs the selection logic for the current tab, for example after rootDrive or
            // the expert flag changes.
            onToolbarSelectionChanged(null, null);
        }

        public void showExpertSwitch(bool? state)
        { }

        public void Close()
        {
            // The cleanup is queued on the dispatcher. The timer stops in any case, but the finish
            // event fires only when the control sits in a Grid and is removed from it.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                checkProfiAvailableTimer.Stop();
                if (this.Parent is Grid)
                {
                    ((Grid)Parent).Children.Remove(this);
                    ProfiTXInterface.fireFinishEvent();
                }
            }));
        }
    }
}
