/*
 * Hosts the device configuration pages and ties them to the IxridorDevice singleton. connect runs
 * init to build the pages, subscribe to toolbar, device and launcher events and register menu
 * entries, and then opens the device and reads its data. A 100 ms timer polls status, and device
 * events update the mode display, start the setup assistant or make the save icon blink. The
 * expert flag, the poll counter and the blink flags are shared between the handlers. Close stops
 * both timers, removes the frame from its parent grid and closes the device.
 */
using Launcher;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;
using Microsoft.Win32;
using Ixridor_1_1_1.pages;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.pages.mode;
using Ixridor_1_1_1.pages.receiver;
using Ixridor_1_1_1.pages.modelsetup;
using Ixridor_1_1_1.pages.servo;
using Ixridor_1_1_1.pages.sensor;
using Ixridor_1_1_1.pages.tools;
using Ixridor_1_1_1.pages.setupassistant;
using Ixridor_1_1_1.pages.information;
using ContextMenu = Ixridor_1_1_1.component.ContextMenu;

namespace Ixridor_1_1_1
{
    /// <summary>
    /// Interaction logic for IxridorFrame.xaml
    /// </summary>
    public partial class IxridorFrame : UserControl, PageSwitchInterface
    {
        /// <summary>
        /// Order matters: the list index equals the toolbar tab index, so
        /// pages[toolbar.selectedIndex] is the page for the selected tab.
        /// </summary>
        private List<PageInterface> pages = new List<PageInterface>();
        /// <summary>
        /// Only showExpertSwitch writes this flag. switchTo reads it to decide between the easy and
        /// the expert view.
        /// </summary>
        bool expertActive;
        /// <summary>
        /// Created here but configured and started only once connect succeeds.
        /// </summary>
        DispatcherTimer statusTimer = new DispatcherTimer();
        /// <summary>
        /// connect sets its interval, but it runs only while OnSystemConfigurationChanged reports
        /// unsaved changes.
        /// </summary>
        DispatcherTimer blinkTimer = new DispatcherTimer();
        public event EventHandler<PageSwitchEventArgs> PageChanged;

        /// <summary>
        /// Non-null while a setup assistant exists. This stops a second one from being created
        /// until setupAssistandEnded clears it.
        /// </summary>
        public SetupAssistantFrame startupAssistant = null;
        bool blinkState = false;
        /// <summary>
        /// Set while the mouse is over the save icon, so that blink ticks do not overwrite the
        /// highlight image.
        /// </summary>
        bool blinkHighlightActive = false;
        /// <summary>
        /// Tick counter shared by both polling branches in statusUpdateTimer. Its value carries
        /// over when the RC input setting changes.
        /// </summary>
        public int statusDataCount = 0;

        public IxridorFrame()
        {
            InitializeComponent();

            // OverrideMetadata can be applied only once per type, so a second frame instance would
            // throw. The empty catch lets that pass. The value is 30000 ms, so tooltips stay open
            // for 30 s.
            try
            {
                // extend tooltip display time
                ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(30000));
            }
            catch { }

            // apply style
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        private void init()
        {
            // Called only from connect, before the device is opened, so the pages exist before any
            // device event reaches a handler.
            toolbar.SelectionChanged += onToolbarSelectionChanged;
            toolbar.SpecialSelectionChanged += onToolbarSpecialSelectionChanged;
            toolbar.SelectionHighlighted += onToolbarHighlightChanged;

            // collapse sidebar
            splitGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);

            // load pages
            pages.Add(new InformationPage(this));
            pages.Add(new ReceiverPage(this));
            pages.Add(new ModelSetupPage(this));
            pages.Add(new ServoPage(this));
            // SensorPage is the only page built without a reference to this frame.
            pages.Add(new SensorPage());
            // The four mode pages hold toolbar tab positions 5 to 8, which the toolbar's mode
            // images and its drag and drop copy (tab - 4) rely on.
            pages.Add(new ModeSettingsPage(this, 1));
            pages.Add(new ModeSettingsPage(this, 2));
            pages.Add(new ModeSettingsPage(this, 3));
            pages.Add(new ModeSettingsPage(this, 4));
            pages.Add(new ToolsPage(this));
            // 1.1.1 has no page for the toolbar's last slot.
            toolbar.buttonPanel.Children[pages.Count].Visibility = Visibility.Collapsed;

            // fill tooltips
            List<String> texts = new List<string>();
            // One tooltip per page plus an empty entry for the hidden last slot, so the array has
            // pages.Count + 1 items.
            foreach (PageInterface page in pages)
            {
                texts.Add(page.getName());
            }
            texts.Add("");
            toolbar.setToolTip(texts.ToArray());
            // Null arguments are used to show the page for the toolbar's current selection
            // straight away.
            onToolbarSelectionChanged(null, null);

            IxridorDevice.getInstance().ConnectionStateChanged += OnConnectionStateChanged;
            IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfigurationChanged;
            IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfigurationAvailable;
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;

            save.ToolTip = UITool.createTooltip((String)FindResource("TOOLTIP_SAVESETTINGS"), "", "");

            // Each registered key starts with "device_", which is the prefix OnMainMenuSelection
            // filters on.
            IxridorInterface.launcher.addMainMenuItem("device_restart", (String)FindResource("MENU_RESTART"));
            IxridorInterface.launcher.addMainMenuItem("device_reset_config", (String)FindResource("MENU_RESET_DEFAULT"));
            IxridorInterface.launcher.addMainMenuItem("device_import", (String)FindResource("MENU_IMPORT"));
            IxridorInterface.launcher.addMainMenuItem("device_export", (String)FindResource("MENU_EXPORT"));
            IxridorInterface.launcher.MainMenuSelection += OnMainMenuSelection;
        }

        public void connect()
        {
            try
            {
                // init is inside the try, so a failure while building the pages also ends in the
                // transfer error dialog.
                init();
                
                // open device
                IxridorDevice.getInstance().open(IxridorInterface.device.port);

                // read device version info
                IxridorDevice.getInstance().readVersion();

                // read device state
                IxridorDevice.getInstance().readStatusData();
                // read device error log
                IxridorDevice.getInstance().readErrorLog();

                // read configuration
                IxridorDevice.getInstance().readConfiguration();

                // The timers are configured only if every read above succeeds. After a failure
                // nothing polls the closed device.
                statusTimer.Tick += statusUpdateTimer;
                // TimeSpan counts in 100 ns ticks.
                statusTimer.Interval = new TimeSpan(1000000); // 100 ms
                statusTimer.Start();

                blinkTimer.Tick += OnBlinkTimer;
                blinkTimer.Interval = new TimeSpan(5000000); // 500 ms
            }
            catch (Exception)
            {
                QuestionWindow win = new QuestionWindow();
                // The dialog sits 160 px right of and below the top left corner of the launcher's
                // main window.
                Point wndPos = Window.GetWindow(IxridorInterface.launcher.getMainWindow()).PointToScreen(new Point(0, 0));
                win.Left = wndPos.X + 160;
                win.Top = wndPos.Y + 160;
                win.Header = (String)FindResource("TRANSFER_ERROR_TITLE");
                win.Content = (String)FindResource("TRANSFER_ERROR_TEXT");
                win.Owner = Window.GetWindow(this);
                // When this frame is not yet inside a window, the launcher's main window is used
                // as owner.
                if (win.Owner == null)
                {
                    win.Owner = Window.GetWindow(IxridorInterface.launcher.getMainWindow());
                }
                win.ShowDialog();

                // Confirming asks the device to start its bootloader. Either way the device is
                // closed afterwards.
                if (win.WasOK)
                {
                    IxridorDevice.getInstance().sendMessage(DeviceModeMessage.START_BOOTLOADER, null);
                }
                IxridorDevice.getInstance().close();
            }
        }

        /// <summary>
        /// Runs on each 100 ms tick. With RC input enabled the counter runs 1 to 8, so status is
        /// read every 8th tick (800 ms) and RC input on every tick. Without it, status is read
        /// every tick and the error log every 11th tick (1.1 s).
        /// </summary>
        private void statusUpdateTimer(object sender, EventArgs e)
        {
            try
            {
                {
                    if (IxridorInterface.rcInputEnabled)
                    {
                        // read RC input
                        IxridorDevice.getInstance().readRCInput();

                        // read device status on low frequency 
                        statusDataCount++;
                        if (statusDataCount > 7)
                        {
                            // read device state
                            IxridorDevice.getInstance().readStatusData();

                            statusDataCount = 0;
                        }
                    }
                    else
                    {
                        // read device state
                        IxridorDevice.getInstance().readStatusData();

                        // read device error log on even lower frequency
                        statusDataCount++;
                        if (statusDataCount > 10)
                        {
                            IxridorDevice.getInstance().readErrorLog();

                            statusDataCount = 0;
                        }
                    }
                }
            }
            catch
            {
                // Any failure while reading closes the device connection.
                IxridorDevice.getInstance().close();
            }
        }

        private void OnConnectionStateChanged(object sender, EventArgs e)
        {
            // The check runs on this control's dispatcher, so the timer and Close run on the UI
            // thread whatever thread raised the event.
            Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    if (!IxridorDevice.getInstance().connected())
                    {
                        statusTimer.Stop();
                        Close();
                    }
                }
                ));
        }

        private void OnMainMenuSelection(object sender, Launcher.MenuEventArgs e)
        {
            // Keys without the "device_" prefix are ignored here.
            if (e.selectedKey.StartsWith("device_"))
            {
                // This key is not among the four that init registers, but it is handled if it
                // arrives.
                if (e.selectedKey == "device_restart_bootloader")
                {
                    IxridorDevice.getInstance().sendMessage(DeviceModeMessage.START_BOOTLOADER, null);
                    Close();
                }
                else if (e.selectedKey == "device_restart")
                {
                    IxridorDevice.getInstance().sendMessage(DeviceModeMessage.RESTART_APPLICATION, null);
                    Close();
                }
                else if (e.selectedKey == "device_reset_config")
                {
                    QuestionWindow win = new QuestionWindow();
                    win.Header = (String)FindResource("RESETDEFAULT_TITLE");
                    win.Content = (String)FindResource("RESETDEFAULT_TEXT");
                    Point result = this.PointToScreen(new Point(0, 0));
                    win.Left = result.X + 160;
                    win.Top = result.Y + 160;
                    win.Owner = Window.GetWindow(this);
                    win.ShowDialog();

                    if (win.WasOK)
                    {
                        // The configuration is reset first and then sent, so the device receives
                        // the reset values.
                        IxridorDevice.getInstance().resetConfiguration(true);
                        IxridorDevice.getInstance().sendConfiguration(false);
                    }
                }
                else if (e.selectedKey == "device_import")
                {
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Title = (String)FindResource("IMPORT_TITLE");
                    dialog.InitialDirectory = IxridorInterface.userDataPath;
                    dialog.Filter = (String)FindResource("IXRIDOR_CONFIGFILE") + " (*.wcf)|*.wcf";
                    // A failed load is reported as a toast. The exception does not propagate.
                    if (dialog.ShowDialog() == true)
                    {
                        try
                        {
                            String filename = dialog.FileName;
                            IxridorDevice.getInstance().loadSystemConfigFromFile(filename);

                            MessageToast toast = new MessageToast((String)FindResource("IMPORT_CONFIG_SUCCESSFUL"),Window.GetWindow(this),false);
                            toast.Show();
                        }
                        catch (Exception)
                        {
                            MessageToast toast = new MessageToast((String)FindResource("IMPORT_CONFIG_FAILED"), Window.GetWindow(this), true);
                            toast.Show();
                        }
                    }
                }
                else if (e.selectedKey == "device_export")
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Title = (String)FindResource("EXPORT_TITLE");
                    dialog.InitialDirectory = IxridorInterface.userDataPath;
                    dialog.Filter = (String)FindResource("IXRIDOR_CONFIGFILE") + " (*.wcf)|*.wcf|" + (String)FindResource("PDF_FILENAME") + " (*.pdf)|*.pdf";
                    if (dialog.ShowDialog() == true)
                    {
                        try
                        {
                            String filename = dialog.FileName;
                            // The extension is compared in lower case, so ".PDF" also writes a
                            // PDF. Any other name is saved as a configuration file.
                            if (filename.ToLower().EndsWith(".pdf"))
                            {
                                PDFWriter pdf = new PDFWriter();
                                pdf.write(filename);
                            }
                            else
                            {
                                IxridorDevice.getInstance().saveSystemConfigToFile(filename);
                            }

                            MessageToast toast = new MessageToast((String)FindResource("EXPORT_CONFIG_SUCCESSFUL"), Window.GetWindow(this), false);
                            toast.Show();
                        }
                        catch (Exception ex)
                        {
                            // The failure is shown as a toast and then rethrown to the caller of
                            // this handler.
                            MessageToast toast = new MessageToast((String)FindResource("EXPORT_CONFIG_FAILED"), Window.GetWindow(this), true);
                            toast.Show();

                            throw ex;
                        }
                    }
                }
                else
                {
                    // A "device_" key with no branch above gets a "not supported" toast.
                    MessageToast toast = new MessageToast((String)FindResource("FUNCTION_NOT_SUPPORTED"), Window.GetWindow(this), true);
                    toast.Show();
                }
            }
        }

        private void OnStatusDataAvailable(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // update mode
                    StatusMessage stat = IxridorDevice.getInstance().statusData;
                    // No mode is shown until status data has been read at least once.
                    if (stat != null)
                    {
                        toolbar.selectMode(stat.mode);
                    }
                }
            ));
        }

        public void addToRootGrid(UIElement element)
        {
            rootgrid.Children.Add(element);
        }
        private void OnStartupAssistantClosing(object sender, EventArgs e)
        {
            // When the assistant closes, the launcher is told it may close.
            if (IxridorInterface.launcher != null)
            {
                IxridorInterface.launcher.allowClose();
            }
        }

        /// <summary>
        /// Runs whenever a configuration has been read. A device still on factory defaults with no
        /// assistant open gets the setup assistant.
        /// </summary>
        private void OnSystemConfigurationAvailable(object sender, EventArgs e)
        {
            Configuration sys = IxridorDevice.getInstance().systemConfig;
            // Requires both flags: a configuration marked default (is_default == 1) and no
            // existing assistant.
            if (sys != null && sys.system.is_default == 1 && startupAssistant == null)
            {
                Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        // The assistant is an overlay on the root grid. NaN width and height mean
                        // Auto, so with Stretch alignment it fills the grid.
                        startupAssistant = new SetupAssistantFrame();
                        startupAssistant.addPage(new Welcome(startupAssistant));
                        startupAssistant.showPage(0);
                        startupAssistant.VerticalAlignment = VerticalAlignment.Stretch;
                        startupAssistant.HorizontalAlignment = HorizontalAlignment.Stretch;
                        startupAssistant.Margin = new Thickness(0);
                        startupAssistant.Width = double.NaN;
                        startupAssistant.Height = double.NaN;
                        startupAssistant.Closing += OnStartupAssistantClosing;

                        addToRootGrid(startupAssistant);
                    }
                ));
            }
        }

        private void OnSystemConfigurationChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // Calling OnBlinkTimer once before starting the timer makes the changed icon
                    // show at once instead of after 500 ms. The IsEnabled check keeps a repeated
                    // change event from resetting the phase.
                    if (IxridorDevice.getInstance().isSystemConfigChanged())
                    {
                        if (!blinkTimer.IsEnabled)
                        {
                            blinkState = true;
                            OnBlinkTimer(null, null);
                            blinkTimer.Start();
                        }
                    }
                    else
                    {
                        // With no pending changes the blinking stops and the plain icon returns.
                        blinkTimer.Stop();
                        save.Source = ResourceManager.getImageResource("/res/send.png");
                    }
                }
                ));
        }

        /// <summary>
        /// Alternates images: with blinkState true it shows send_changed.png and flips to false,
        /// then send.png on the next tick. While the mouse hovers, the state does not advance.
        /// </summary>
        private void OnBlinkTimer(object sender, EventArgs e)
        {
            if (!blinkHighlightActive)
            {
                save.Source = ResourceManager.getImageResource(blinkState ? "/res/send_changed.png" : "/res/send.png");
                blinkState = !blinkState;
            }
        }

        private void OnSaveMouseEnter(object sender, MouseEventArgs e)
        {
            blinkHighlightActive = true;
            save.Source = ResourceManager.getImageResource("/res/send_highlighted.png");
        }

        private void OnSaveMouseLeave(object sender, MouseEventArgs e)
        {
            // The running blink timer takes over again on its next tick.
            save.Source = ResourceManager.getImageResource("/res/send.png");
            blinkHighlightActive = false;
        }

        /// <summary>
        /// Before sending, is_default is cleared, so on the next connect the device no longer counts
        /// as unconfigured.
        /// </summary>
        private void OnSaveMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The device call is made after the save icon receives focus.
            save.Focus();
            try
            {
                // The flag is set before sending, so the cleared value goes out in the same
                // transfer.
                IxridorDevice.getInstance().setConfigValue("system.is_default", 0);
                IxridorDevice.getInstance().sendConfiguration(false);
                
                MessageToast toast = new MessageToast((String)FindResource("SEND_CONFIG_SUCCESSFUL"), Window.GetWindow(this), false);
                toast.Show();
            }
            catch
            {
                MessageToast toast = new MessageToast((String)FindResource("SEND_CONFIG_FAILED"), Window.GetWindow(this), true);
                toast.Show();
            }
        }

        private void OnSaveTooltipOpening(object sender, ToolTipEventArgs e)
        {

        }

        public void setupAssistandEnded()
        {
            // Clearing the reference lets a later default configuration open a new assistant. The
            // current page is then shown again.
            startupAssistant = null;
            onToolbarSelectionChanged(null, null);
        }

        /// <summary>
        /// A right click on a mode image (IDs 5 to 8, modes 1 to 4) offers the mode presets.
        /// </summary>
        private void onToolbarSpecialSelectionChanged(object sender, Toolbar.SpecialEventArgs e)
        {
            if (e.selectedID > 4 && e.selectedID < 9)
            {
                // Example: ID 7 gives mode 3.
                int mode = e.selectedID - 4;
                ContextMenu apMenu = new ContextMenu();
                // The mode travels in the menu's Tag to OnModeMenuSelection.
                apMenu.Tag = mode;
                apMenu.Clicked += OnModeMenuSelection;
                apMenu.addSeparator((String)FindResource("PAGE_MODESETTINGS") + " " + mode);
                // The preset matching this mode comes first. Under the "alternate" heading come
                // the other three, plus HALFMODE_NO_INTEGRAL for every mode. For mode 2: HALFMODE,
                // then OFFMODE, HALFMODE_NO_INTEGRAL, FULLMODE, TORQUEMODE.
                if (mode == 1)
                {
                    apMenu.addItem("MODE_INIT_OFFMODE", (String)FindResource("MODE_INIT_OFFMODE"));
                }
                if (mode == 2)
                {
                    apMenu.addItem("MODE_INIT_HALFMODE", (String)FindResource("MODE_INIT_HALFMODE"));
                }
                if (mode == 3)
                {
                    apMenu.addItem("MODE_INIT_FULLMODE", (String)FindResource("MODE_INIT_FULLMODE"));
                }
                if (mode == 4)
                {
                    apMenu.addItem("MODE_INIT_TORQUEMODE", (String)FindResource("MODE_INIT_TORQUEMODE"));
                }
                apMenu.addSeparator((String)FindResource("MODE_INIT_ALTERNATE"));
                if (mode != 1)
                {
                    apMenu.addItem("MODE_INIT_OFFMODE", (String)FindResource("MODE_INIT_OFFMODE"));
                }
                if (mode != 2)
                {
                    apMenu.addItem("MODE_INIT_HALFMODE", (String)FindResource("MODE_INIT_HALFMODE"));
                }
                apMenu.addItem("MODE_INIT_HALFMODE_NO_INTEGRAL", (String)FindResource("MODE_INIT_HALFMODE_NO_INTEGRAL"));
                if (mode != 3)
                {
                    apMenu.addItem("MODE_INIT_FULLMODE", (String)FindResource("MODE_INIT_FULLMODE"));
                }
                if (mode != 4)
                {
                    apMenu.addItem("MODE_INIT_TORQUEMODE", (String)FindResource("MODE_INIT_TORQUEMODE"));
                }

                // The menu opens 10 px right of and below the image's top left corner, in screen
                // coordinates.
                Point p = new Point(10, 10);
                Point result = e.selectedImage.PointToScreen(p);

                apMenu.Left = result.X;
                apMenu.Top = result.Y;
                apMenu.Show();
            }
        }

        private void OnModeMenuSelection(object sender, ContextMenu.MainMenuEventArgs e)
        {
            int mode = (int)((ContextMenu)sender).Tag;

            QuestionWindow win = new QuestionWindow();
            Point wndPos = Window.GetWindow(this).PointToScreen(new Point(0, 0));
            win.Left = wndPos.X + 160;
            win.Top = wndPos.Y + 160;
            win.Header = (String)FindResource("MODE_INIT_TITLE");
            // The question text comes from the item key plus "_QUERY", with $PHASE$ replaced by
            // the mode number.
            win.Content = ((String)FindResource(e.menuitem + "_QUERY")).Replace("$PHASE$", "" + mode);
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
            if (win.WasOK)
            {
                Dictionary<String, long> vals = null;
                // The menu item keys map to preset tables. An unknown key leaves vals null and
                // nothing is changed.
                switch(e.menuitem)
                {
                    case "MODE_INIT_OFFMODE": vals = ConfigurationDefaultValues.init_mode_safemode(); break;
                    case "MODE_INIT_HALFMODE_NO_INTEGRAL": vals = ConfigurationDefaultValues.init_mode_halfmode_no_integral(); break;
                    case "MODE_INIT_HALFMODE": vals = ConfigurationDefaultValues.init_mode_halfmode(); break;
                    case "MODE_INIT_FULLMODE": vals = ConfigurationDefaultValues.init_mode_fullmode(); break;
                    case "MODE_INIT_TORQUEMODE": vals = ConfigurationDefaultValues.init_mode_torquemode(); break;
                }
                if (vals != null)
                {
                    foreach (KeyValuePair<String, long> pair in vals)
                    {
                        // Preset keys get a mode prefix: key "x" for mode 3 becomes "mode3.x".
                        // This method does not call sendConfiguration itself.
                        IxridorDevice.getInstance().setConfigValue("mode" + mode + "." + pair.Key, pair.Value);
                    }
                    IxridorDevice.getInstance().fireSystemConfigAvailable();
                }
            }
        }

        private void onToolbarSelectionChanged(object sender, EventArgs e)
        {
            // Relies on the order in init. The hidden last slot has no page.
            switchTo(pages[toolbar.selectedIndex]);
        }

        private void onToolbarHighlightChanged(object sender, EventArgs e)
        {
            int index = toolbar.highlightedIndex;
            // -1 means no tab is hovered, so the label falls back to the selected page's name.
            if (index == -1)
            {
                index = toolbar.selectedIndex;
            }
            lblContent.Content = pages[index].getName();
        }

        private void onExpertClick(object sender, MouseButtonEventArgs e)
        {
            // Toggles the current tab's page between its easy and expert view. The tab selection
            // stays the same.
            if (expertActive)
            {
                showExpertSwitch(false);
                switchTo(pages[toolbar.selectedIndex].getEasyPage());
            }
            else
            {
                showExpertSwitch(true);
                switchTo(pages[toolbar.selectedIndex].getExpertPage());
            }
        }

        public void showSidebar(UserControl sidebar)
        {
            if (sidebar != null)
            {
                // The sidebar column takes the sidebar's own Width. With null, the column shrinks
                // to 0 and the old content stays in the panel, hidden.
                splitGrid.ColumnDefinitions[0].Width = new GridLength(sidebar.Width, GridUnitType.Pixel);
                switchScrollPanel.Content = sidebar;
            }
            else
            {
                splitGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
            }
        }

        public UserControl getContent()
        {
            return (UserControl)scrollPanel.Content;
        }

        public void switchTo(UserControl page)
        {
            scrollPanel.Content = page;
            // PageChanged is raised on every content change, including a switch between easy and
            // expert.
            if (PageChanged != null)
            {
                PageSwitchEventArgs e = new PageSwitchEventArgs();
                e.page = page;
                PageChanged(this, e);
            }
        }

        /// <summary>
        /// Expert view is kept only if the panel already shows an object of the same type as the
        /// new page's expert page. Example: while a page's expert view is shown, choosing another
        /// tab compares two different types, so that tab opens in easy view. A page without an
        /// expert page hides the switch.
        /// </summary>
        public void switchTo(PageInterface page)
        {
            lblContent.Content = page.getName();
            String current = "";
            if(scrollPanel.Content != null)
            {
                current = scrollPanel.Content.GetType().FullName;
            }
            if (page != null)
            {
                showSidebar(page.getSidebar());
            }
            else
            {
                showSidebar(null);
            }
            if (page.getExpertPage() == null)
            {
                showExpertSwitch(null);
                switchTo(page.getEasyPage());
            }
            else if (expertActive)
            {
                UserControl e = page.getExpertPage();
                if (e.GetType().FullName == current)
                {
                    showExpertSwitch(true);
                    switchTo(e);
                }
                else
                {
                    showExpertSwitch(false);
                    switchTo(page.getEasyPage());
                }
            }
            else
            {
                showExpertSwitch(false);
                switchTo(page.getEasyPage());
            }
        }

        public void showExpertSwitch(Boolean? state)
        {
            // null hides all the switch controls. true shows the expert label and btnExpert. false
            // shows the basic label and btnEasy. Every branch sets a white background.
            if (state == null)
            {
                lblExpert.Visibility = System.Windows.Visibility.Collapsed;
                btnEasy.Visibility = System.Windows.Visibility.Collapsed;
                btnExpert.Visibility = System.Windows.Visibility.Collapsed;
                expertActive = false;
                Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                scrollPanel.Background = Background;
            }
            else if ((bool)state)
            {
                lblExpert.Content = (String)FindResource("MODE_EXPERT");
                lblExpert.Visibility = System.Windows.Visibility.Visible;
                btnEasy.Visibility = System.Windows.Visibility.Collapsed;
                btnExpert.Visibility = System.Windows.Visibility.Visible;
                expertActive = true;
                Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                scrollPanel.Background = Background;

            }
            else
            {
                lblExpert.Content = (String)FindResource("MODE_BASIC");
                lblExpert.Visibility = System.Windows.Visibility.Visible;
                btnEasy.Visibility = System.Windows.Visibility.Visible;
                btnExpert.Visibility = System.Windows.Visibility.Collapsed;
                expertActive = false;
                Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                scrollPanel.Background = Background;
            }
        }

        public void Close()
        {
            // The work is queued on the dispatcher. The timers stop, the frame leaves its parent
            // grid if it has one, and the device is closed. This path also runs after a
            // disconnect, through OnConnectionStateChanged.
            Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    statusTimer.Stop();
                    blinkTimer.Stop();
                    
                    if (Parent is Grid)
                    {
                        ((Grid)Parent).Children.Remove(this);
                    }
                    IxridorDevice.getInstance().close();
                }
            ));
        }
    }
}
