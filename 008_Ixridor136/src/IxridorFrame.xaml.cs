/*
 * Runs the device configuration screen: it builds the tabbed pages, opens the device connection,
 * polls the device on a timer and reacts to the device's events. connect runs init first, which
 * subscribes the toolbar, device and launcher-menu handlers and adds the main-menu entries, and
 * then opens the port and issues the first reads. Device event handlers mostly queue their UI work
 * through Dispatcher.BeginInvoke. A factory-default configuration leads to a backup-restore
 * overlay or to the setup assistant, and unsent changes make the save icon blink. Toolbar indexes
 * select entries of the pages list, and Close stops both timers, detaches the frame and closes the
 * device.
 */
using Launcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.util;
using Microsoft.Win32;
using Ixridor_1_3_6.pages.debug;
using Ixridor_1_3_6.pages.phase;
using Ixridor_1_3_6.pages.flaps;
using Ixridor_1_3_6.pages;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.pages.receiver;
using Ixridor_1_3_6.pages.modelsetup;
using Ixridor_1_3_6.pages.servo;
using Ixridor_1_3_6.pages.sensor;
using Ixridor_1_3_6.pages.tools;
using Ixridor_1_3_6.pages.firmwareupdate;
using Ixridor_1_3_6.pages.setupassistant;
using Ixridor_1_3_6.pages.information;
using ContextMenu = Ixridor_1_3_6.component.ContextMenu;

namespace Ixridor_1_3_6
{
    /// <summary>
    /// Interaction logic for IxridorFrame.xaml
    /// </summary>
    public partial class IxridorFrame : UserControl, PageSwitchInterface
    {
        /// <summary>
        /// Tab pages in toolbar order, so toolbar.selectedIndex and highlightedIndex index straight
        /// into this list: 0 information, 3 flaps, 6 to 9 mode settings 1 to 4, and 11 firmware
        /// update.
        /// </summary>
        private List<PageInterface> pages = new List<PageInterface>();
        /// <summary>
        /// Created on first use by the Ctrl-gated toolbar action and then reused, so the debug page
        /// keeps its state between visits.
        /// </summary>
        DebugInformation debugInfo;
        /// <summary>
        /// True while the expert variant of the current page is shown. switchTo and onExpertClick
        /// read it to decide which variant comes next.
        /// </summary>
        bool expertActive;
        /// <summary>
        /// Polling timer, started in connect and stopped in Close or when the connection drops.
        /// </summary>
        DispatcherTimer statusTimer = new DispatcherTimer();
        /// <summary>
        /// Drives the blinking save icon. connect only sets its tick handler and interval;
        /// OnSystemConfigurationChanged starts and stops it.
        /// </summary>
        DispatcherTimer blinkTimer = new DispatcherTimer();
        public event EventHandler<PageSwitchEventArgs> PageChanged;

        /// <summary>
        /// Non-null while a setup assistant has been created. OnSystemConfigurationAvailable checks
        /// it so that a second default-config notice does not open another assistant.
        /// </summary>
        public SetupAssistantFrame startupAssistant = null;
        /// <summary>
        /// Newest usable backup file for this device, or null when none qualifies.
        /// OnRestoreConfigurationClosing reads it after the restore overlay closes.
        /// </summary>
        public string configurationRestoreConfigFile = null;

        /// <summary>
        /// Chooses the image for the next blink tick: true shows the changed icon, false the normal
        /// one.
        /// </summary>
        bool blinkState = false;
        /// <summary>
        /// Set while the mouse is over the save button, so blink ticks do not overwrite the
        /// highlight image.
        /// </summary>
        bool blinkHighlightActive = false;
        /// <summary>
        /// Tick counter shared by both polling cadences in statusUpdateTimer. It is not reset when
        /// rcInputEnabled changes, so a count of 9 reached in normal mode triggers a status read on
        /// the very next RC-mode tick (10 &gt; 7).
        /// </summary>
        public int statusDataCount = 0;

        /// <summary>
        /// Sets up visuals only. Device wiring waits for connect, so creating a frame touches no
        /// hardware.
        /// </summary>
        public IxridorFrame()
        {
            InitializeComponent();

            // OverrideMetadata may be applied only once per type in a process and throws on a
            // second call, so the empty catch lets later frame instances construct.
            try
            {
                // extend tooltip display time
                ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(30000));
            }
            catch { }

            // apply style
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        /// <summary>
        /// Called from connect before the device is opened, so every device and menu handler is
        /// already subscribed when the first reads run. Each call adds the page objects again and
        /// registers the handlers again.
        /// </summary>
        private void init()
        {
            // The toolbar raises three kinds of events: plain tab selection, special selections
            // (debug, mode menus) and hover highlight.
            toolbar.SelectionChanged += onToolbarSelectionChanged;
            toolbar.SpecialSelectionChanged += onToolbarSpecialSelectionChanged;
            toolbar.SelectionHighlighted += onToolbarHighlightChanged;

            // collapse sidebar
            splitGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);

            // load pages
            pages.Add(new InformationPage(this));
            // Most pages get this frame so they can call back into it, for example through
            // switchTo or addToRootGrid; SensorPage and FirmwareUpdatePage are built without it.
            pages.Add(new ReceiverPage(this));
            pages.Add(new ModelSetupPage(this));
            pages.Add(new FlapsPage(this));
            pages.Add(new ServoPage(this));
            pages.Add(new SensorPage());
            // The four mode pages share one class and differ only by the mode number, which
            // matches the "modeN." prefix of the configuration keys written in
            // OnModeMenuSelection.
            pages.Add(new ModeSettingsPage(this, 1));
            pages.Add(new ModeSettingsPage(this, 2));
            pages.Add(new ModeSettingsPage(this, 3));
            pages.Add(new ModeSettingsPage(this, 4));
            pages.Add(new ToolsPage(this));
            pages.Add(new FirmwareUpdatePage());

            // fill tooltips
            List<String> texts = new List<string>();
            // The tooltips are passed as an array in list order, so tooltip i belongs to pages[i].
            foreach (PageInterface page in pages)
            {
                texts.Add(page.getName());
            }
            toolbar.setToolTip(texts.ToArray());
            // Shows the page for the toolbar's current selectedIndex right away, with null
            // arguments because no real event took place.
            onToolbarSelectionChanged(null, null);

            // The same handler serves both system-config and servo-name changes, because both
            // refresh the save-icon blink state and the flaps tab.
            IxridorDevice.getInstance().ConnectionStateChanged += OnConnectionStateChanged;
            IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfigurationChanged;
            IxridorDevice.getInstance().ServonameChanged += OnSystemConfigurationChanged;
            IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfigurationAvailable;
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;

            // The save button tooltip has only a title; the two other parts are passed empty.
            save.ToolTip = UITool.createTooltip((String)FindResource("TOOLTIP_SAVESETTINGS"), "", "");

            // The keys carry the "device_" prefix that OnMainMenuSelection filters on. Only the
            // visible labels come from resources.
            IxridorInterface.launcher.addMainMenuItem("device_restart", (String)FindResource("MENU_RESTART"));
            IxridorInterface.launcher.addMainMenuItem("device_reset_config", (String)FindResource("MENU_RESET_DEFAULT"));
            IxridorInterface.launcher.addMainMenuItem("device_import", (String)FindResource("MENU_IMPORT"));
            IxridorInterface.launcher.addMainMenuItem("device_export", (String)FindResource("MENU_EXPORT"));
            IxridorInterface.launcher.MainMenuSelection += OnMainMenuSelection;
        }

        /// <summary>
        /// Entry point after construction. A failure anywhere in init, the port open or the initial
        /// reads lands in one catch, which offers a bootloader start and then closes the device.
        /// </summary>
        public void connect()
        {
            try
            {
                // init has to come before open so that the events raised by the reads below
                // already reach their handlers.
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

                // statusTimer starts right away. blinkTimer only gets its handler and interval
                // here and stays stopped until a configuration change is reported.
                statusTimer.Tick += statusUpdateTimer;
                statusTimer.Interval = new TimeSpan(1000000); // 100 ms
                statusTimer.Start();

                blinkTimer.Tick += OnBlinkTimer;
                // 5,000,000 ticks of 100 ns each is 500 ms per blink half-period, so one on-off
                // cycle of the save icon takes one second.
                blinkTimer.Interval = new TimeSpan(5000000); // 500 ms
            }
            catch (Exception)
            {
                // Shown instead of the frame's content when the connection setup fails. The dialog
                // sits 160 pixels right of and below the top-left corner of the launcher's main
                // window, in screen coordinates.
                QuestionWindow win = new QuestionWindow();
                Point wndPos = Window.GetWindow(IxridorInterface.launcher.getMainWindow()).PointToScreen(new Point(0, 0));
                win.Left = wndPos.X + 160;
                win.Top = wndPos.Y + 160;
                win.Header = (String)FindResource("TRANSFER_ERROR_TITLE");
                win.Content = (String)FindResource("TRANSFER_ERROR_TEXT");
                win.Owner = Window.GetWindow(this);
                // At this point the frame may not be in a window yet, so Window.GetWindow(this)
                // can return null, and the launcher window becomes the owner instead.
                if (win.Owner == null)
                {
                    win.Owner = Window.GetWindow(IxridorInterface.launcher.getMainWindow());
                }
                win.ShowDialog();

                // Confirming sends the bootloader-mode request before the device is closed.
                // Cancelling only closes it.
                if (win.WasOK)
                {
                    IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_BOOTLOADER, null);
                }
                IxridorDevice.getInstance().close();
            }
        }

        /// <summary>
        /// Runs every 100 ms. Each step is skipped while IxridorInterface.statusUpdatePaused is
        /// set, and any exception from a read closes the device.
        /// </summary>
        private void statusUpdateTimer(object sender, EventArgs e)
        {
            try
            {
                if (!IxridorInterface.statusUpdatePaused)
                {
                    // With RC input shown, the RC values are read on every tick and status data
                    // only on every 8th tick (the count goes 1..8, and 8 > 7), which is 800 ms
                    // apart.
                    if (IxridorInterface.rcInputEnabled)
                    {
                        // read RC input
                        IxridorDevice.getInstance().readRCInput();

                        // read device status on low frequency 
                        statusDataCount++;
                        // Any read failure falls through to the catch below, which closes the
                        // device; OnConnectionStateChanged then stops this timer.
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
                        // Without RC input, status data is read on every tick and the error log on
                        // every 11th tick, because the count must pass 10. That is roughly every
                        // 1.1 s.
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
                IxridorDevice.getInstance().close();
            }
        }

        /// <summary>
        /// Queued on the dispatcher because the event may be raised off the UI thread. A connect
        /// event does nothing here; only a lost connection tears the frame down.
        /// </summary>
        private void OnConnectionStateChanged(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Handles only keys with the "device_" prefix and ignores all others. Keys with that
        /// prefix that match no branch get a "not supported" toast.
        /// </summary>
        private void OnMainMenuSelection(object sender, Launcher.MenuEventArgs e)
        {
            if (e.selectedKey.StartsWith("device_"))
            {
                // The two restart branches send their mode message without waiting for a reply and
                // then close the frame, because the device is expected to leave its current mode.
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
                    // Resetting asks first. Only after OK are the outputs disabled, the
                    // configuration reset and the result sent.
                    QuestionWindow win = new QuestionWindow();
                    win.Header = (String)FindResource("RESETDEFAULT_TITLE");
                    win.Content = (String)FindResource("RESETDEFAULT_TEXT");
                    // Translating the origin onto itself returns (0,0), so the dialog lands 160
                    // pixels right of and below the frame's own top-left corner on screen.
                    Point wndPos = this.TranslatePoint(new Point(0, 0), this);
                    Point result = this.PointToScreen(wndPos);

                    win.Left = result.X + 160;
                    win.Top = result.Y + 160;
                    win.Owner = Window.GetWindow(this);
                    win.ShowDialog();

                    if (win.WasOK)
                    {
                        
                        ServoOutputDisableMessage reqSOD = new ServoOutputDisableMessage();
                        reqSOD.state = IxridorDevice.SERVO_DISABLE_MESSAGE_DISABLE_ALL; // turn off

                        // Sent and awaited before the reset, so no servo output is active while
                        // the default configuration is written.
                        IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, reqSOD.getBuffer());
                        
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
                    // ShowDialog returns a nullable bool, so only an explicit true counts as
                    // confirmation; cancelling does nothing.
                    if (dialog.ShowDialog() == true)
                    {
                        try
                        {
                            String filename = dialog.FileName;
                            // Any exception during loading turns into the failure toast. The
                            // loaded configuration is not sent here; it stays pending until the
                            // user saves.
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
                    // Two filters: .wcf saves the device configuration, and .pdf writes a PDF
                    // through PDFWriter.
                    dialog.Filter = (String)FindResource("IXRIDOR_CONFIGFILE") + " (*.wcf)|*.wcf|" + (String)FindResource("PDF_FILENAME") + " (*.pdf)|*.pdf";
                    if (dialog.ShowDialog() == true)
                    {
                        try
                        {
                            String filename = dialog.FileName;
                            // The extension check ignores case, so "model.PDF" also goes to
                            // PDFWriter.
                            if (filename.ToLower().EndsWith(".pdf"))
                            {
                                PDFWriter pdf = new PDFWriter();
                                pdf.write(filename);
                            }
                            else
                            {
                                // Anything not ending in .pdf, including a name with no extension,
                                // is saved as a configuration file.
                                IxridorDevice.getInstance().saveSystemConfigToFile(filename);
                            }

                            MessageToast toast = new MessageToast((String)FindResource("EXPORT_CONFIG_SUCCESSFUL"), Window.GetWindow(this), false);
                            toast.Show();
                        }
                        catch (Exception ex)
                        {
                            // The failure toast is shown before the exception is rethrown, so the
                            // user sees it even though the exception still leaves this handler.
                            MessageToast toast = new MessageToast((String)FindResource("EXPORT_CONFIG_FAILED"), Window.GetWindow(this), true);
                            toast.Show();

                            throw ex;
                        }
                    }
                }
                else
                {
                    MessageToast toast = new MessageToast((String)FindResource("FUNCTION_NOT_SUPPORTED"), Window.GetWindow(this), true);
                    toast.Show();
                }
            }
        }

        /// <summary>
        /// Reads the latest status on the UI thread and mirrors the device's active mode into the
        /// toolbar. A null statusData leaves the toolbar as it is.
        /// </summary>
        private void OnStatusDataAvailable(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // update mode
                    StatusMessage stat = IxridorDevice.getInstance().statusData;
                    if (stat != null)
                    {
                        toolbar.selectMode(stat.mode);
                    }
                }
            ));
        }

        /// <summary>
        /// Overlays (restore dialog, setup assistant) go into the root grid so they cover the whole
        /// frame.
        /// </summary>
        public void addToRootGrid(UIElement element)
        {
            rootgrid.Children.Add(element);
        }
        /// <summary>
        /// Runs when the setup assistant closes: it lets the launcher close again and refreshes the
        /// flaps tab and save-button position for the configuration the assistant produced.
        /// </summary>
        private void OnStartupAssistantClosing(object sender, EventArgs e)
        {
            if (IxridorInterface.launcher != null)
            {
                IxridorInterface.launcher.allowClose();
            }

            // check flaps
            checkFlapsConfigAvailable();
        }
        /// <summary>
        /// The sender is the RestoreConfiguration overlay. runAssistant false means the user chose
        /// the backup, and true means they want the setup assistant instead.
        /// </summary>
        private void OnRestoreConfigurationClosing(object sender, EventArgs e)
        {
            if (((RestoreConfiguration)sender).runAssistant == false)
            {
                // configurationRestoreConfigFile was set in OnSystemConfigurationAvailable before
                // the overlay was shown, so normally it is non-null here.
                if (configurationRestoreConfigFile != null)
                {
                    IxridorDevice.getInstance().loadSystemConfigFromFile(configurationRestoreConfigFile);
                    // The backup is loaded and sent first, and only then are the servo outputs
                    // switched back on with ENABLE_ALL, so the outputs resume under the restored
                    // settings.
                    IxridorDevice.getInstance().sendConfiguration(false);

                    // disable output control
                    ServoOutputDisableMessage reqSOD = new ServoOutputDisableMessage();
                    reqSOD.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_ALL;

                    IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, reqSOD.getBuffer());
                }
            }
            else
            {
                // This builds the same assistant as the fallback in
                // OnSystemConfigurationAvailable: a single Welcome page, stretched to fill the
                // root grid, with NaN width and height so it follows its container's size.
                Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        startupAssistant = new SetupAssistantFrame();
                        startupAssistant.addPage(new Welcome(startupAssistant));
                        startupAssistant.showPage(0, true);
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

        /// <summary>
        /// Runs when a configuration has been read. A factory-default device gets either a backup
        /// restore or the setup assistant. Then bundled firmware folders are searched for a newer
        /// version, and the flaps tab is updated.
        /// </summary>
        private void OnSystemConfigurationAvailable(object sender, EventArgs e)
        {
            Configuration sys = IxridorDevice.getInstance().systemConfig;
            if (sys != null) 
            {
                // check if device is configured - if not then start Setup Assistant
                // device configuration is not yet sent to the device, therefore it will still be in factory default
                VersionMessage version = IxridorDevice.getInstance().versionInfo;
                // The startupAssistant check keeps a later default-config notification from
                // opening a second assistant while one is already open.
                if (sys.system.is_default == 1 && startupAssistant == null)
                {
                    // Cleared first, so a file left over from an earlier device cannot be offered
                    // again.
                    configurationRestoreConfigFile = null;

                    // check if backup configuration is available => demand restore!
                    bool restoreBackup = false;
                    // did we just update firmware? if we know which device, then it must be the right device
                    if (version != null && IxridorInterface.launcher.getData().ContainsKey("ixridor_firmwareupdated") &&
                        IxridorInterface.launcher.getData()["ixridor_firmwareupdated"] == VersionHelper.getDeviceSerialString(version))
                    {
                        restoreBackup = true;
                        IxridorInterface.launcher.setData("ixridor_firmwareupdated", "");
                    }
                    // first, check for correct device-type to load the right config file
                    if (restoreBackup && version != null)
                    {
                        // Backups live under <userDataPath>\Backup. The directory is created if
                        // needed so that GetFiles does not fail on a first run.
                        String backupPath = Path.Combine(IxridorInterface.userDataPath, "Backup");
                        Directory.CreateDirectory(backupPath);
                        String[] files = Directory.GetFiles(backupPath, VersionHelper.getDeviceIDString(version) + "_" + VersionHelper.getDeviceSerialString(version) + "_*.wcf");
                        // The files are sorted by name. Since the device prefix is the same for
                        // all of them, the order follows the timestamp after the prefix, and
                        // Last() picks the newest.
                        Array.Sort(files);

                        if (files.Length > 0)
                        {
                            // we may have an old config - check if it is factory default
                            configurationRestoreConfigFile = files.Last();
                        }

                        // check if file is factory default (not a valid configuration to restore)
                        try
                        {
                            // Parses the candidate file. If configurationRestoreConfigFile is
                            // still null (no match) or the file cannot be read, the exception goes
                            // to the catch, which clears the candidate.
                            ConfigHelper loadCheck = new ConfigHelper();
                            if (loadCheck.loadFromFile(configurationRestoreConfigFile).system.is_default != 0)
                            {
                                configurationRestoreConfigFile = null;
                            }

                            // device-type ok, now check time difference, it may happen that a customer updates 2+ devices over the day (we have an old configfile)
                            String datetime = Path.GetFileName(configurationRestoreConfigFile).Substring((VersionHelper.getDeviceIDString(version) + "__" + VersionHelper.getDeviceSerialString(version)).Length, 12);
                            int year = Convert.ToInt32(datetime.Substring(0, 4));
                            int month = Convert.ToInt32(datetime.Substring(4, 2));
                            int day = Convert.ToInt32(datetime.Substring(6, 2));
                            int hour = Convert.ToInt32(datetime.Substring(8, 2));
                            int min = Convert.ToInt32(datetime.Substring(10, 2));

                            DateTime file = new DateTime(year, month, day, hour, min, 0);
                            // Only backups up to 30 minutes old count: one written 20 minutes ago
                            // is offered, and one 40 minutes old is dropped. This keeps an older
                            // backup of another unit with the same ID and serial pattern from
                            // being restored.
                            if (DateTime.Now.Subtract(file).TotalMinutes > 30)
                            {
                                configurationRestoreConfigFile = null;
                            }
                        }
                        catch
                        {
                            // no config file saved yet or an outdated/invalid backup configuration from a different device-type is used
                            configurationRestoreConfigFile = null;
                        }
                    }
                    // With a valid backup, the user gets the restore overlay, which is added
                    // directly on this thread. Otherwise the setup assistant is built on a queued
                    // dispatcher call.
                    if (configurationRestoreConfigFile != null)
                    {
                        RestoreConfiguration win = new RestoreConfiguration();

                        win.VerticalAlignment = VerticalAlignment.Stretch;
                        win.HorizontalAlignment = HorizontalAlignment.Stretch;
                        win.Margin = new Thickness(0);
                        win.Width = double.NaN;
                        win.Height = double.NaN;
                        win.Closing += OnRestoreConfigurationClosing;

                        addToRootGrid(win);
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(
                            () =>
                            {
                                startupAssistant = new SetupAssistantFrame();
                                startupAssistant.addPage(new Welcome(startupAssistant));
                                startupAssistant.showPage(0, true);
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

                // check for newer firmware
                if (version != null)
                {
                    // Firmware folders are named by version under app_dir\ixridor. The search
                    // stops at the first folder that holds both firmware.info and this device's
                    // file and that compareVersion returns 1 for, when set against the running
                    // version.
                    List<string> fwdirs = new List<string>(Directory.EnumerateDirectories(Path.Combine(IxridorInterface.launcher.getData()["app_dir"], "ixridor")));
                    // DirectorySort orders the folders before the scan, and the scan breaks at the
                    // first match, so that order decides which folder is examined first.
                    fwdirs.Sort(new VersionHelper.DirectorySort());
                    // This is the firmware file name expected for the connected device type. A
                    // folder without that file is skipped even if it has a newer version.
                    String deviceFWFile = VersionHelper.getDeviceFirmwareFileString(IxridorDevice.getInstance().versionInfo);
                    bool updateAvailable = false;
                    foreach (String dir in fwdirs)
                    {
                        if (File.Exists(dir + "\\firmware.info") && File.Exists(dir + "\\" + deviceFWFile))
                        {
                            // The folder name is the part after the last backslash. It is compared
                            // with the running software version, and a result of 1 marks the
                            // folder as newer.
                            if (VersionHelper.compareVersion(dir.Substring(dir.LastIndexOf("\\") + 1), VersionHelper.getSoftwareVersionString(version)) == 1)
                            {
                                updateAvailable = true;
                                break;
                            }
                        }
                    }
                    if (updateAvailable)
                    {
                        Dispatcher.BeginInvoke(new Action(
                            () =>
                            {
                                // The firmware notice uses an orange toast color (239,144,0)
                                // instead of the error or success style.
                                MessageToast toast = new MessageToast((String)FindResource("NEW_FIRMWARE_AVAILABLE"), Window.GetWindow(this), Color.FromRgb(239, 144, 0));
                                toast.Show();
                            }));
                    }
                }

                // Runs for default and configured devices alike, so the flaps tab always matches
                // the configuration just read.
                checkFlapsConfigAvailable();
            }

            // Cleared even when no configuration is available, so a stale firmware-updated flag
            // cannot start a restore for a later connection.
            IxridorInterface.launcher.setData("ixridor_firmwareupdated", "");
        }

        /// <summary>
        /// Queued on the dispatcher so it runs after the current configuration event has been
        /// handled. It goes through IxridorInterface.window rather than this instance.
        /// </summary>
        private void checkFlapsConfigAvailable()
        {
            Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        Configuration sys = IxridorDevice.getInstance().systemConfig;
                        IxridorInterface.window.toolbar.hideTab(3, (sys.system.flaps_phase_switch == 0) || (sys.system.wingtype == 2)); // hide Flaps-Page when flap phases are disabled or these are mixed over aileron channels (when using normal twin aileron wing)
                        // The save button's left margin is 30 when flap phases are off and 70 when
                        // they are on. Top, right and bottom keep their current values.
                        IxridorInterface.window.save.Margin = new Thickness((sys.system.flaps_phase_switch == 0) ? 30 : 70, IxridorInterface.window.save.Margin.Top, IxridorInterface.window.save.Margin.Right, IxridorInterface.window.save.Margin.Bottom); // reposition Save-Button
                    }));
        }

        /// <summary>
        /// Keeps the save icon in step with the device's changed flag: it blinks while there are
        /// unsent changes and shows the normal icon once they match. It also updates the flaps tab
        /// visibility.
        /// </summary>
        private void OnSystemConfigurationChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    if (IxridorDevice.getInstance().isSystemConfigChanged())
                    {
                        // The check on IsEnabled keeps repeated change events from restarting the
                        // blink phase. On the first change the icon switches to "changed" right
                        // away instead of after 500 ms.
                        if (!blinkTimer.IsEnabled)
                        {
                            blinkState = true;
                            OnBlinkTimer(null, null);
                            blinkTimer.Start();
                        }
                    }
                    else
                    {
                        // Stopping the timer freezes blinkState. The next start always resets it
                        // to true, so the phase it stopped in does not matter.
                        blinkTimer.Stop();
                        save.Source = ResourceManager.getImageResource("/res/send.png");
                    }

                    Configuration sys = IxridorDevice.getInstance().systemConfig;
                    if (sys != null)
                    {
                        IxridorInterface.window.toolbar.hideTab(3, (sys.system.flaps_phase_switch == 0) || (sys.system.wingtype == 2)); // hide Flaps-Page when flap phases are disabled
                    }
                }
                ));
        }

        /// <summary>
        /// Toggles between the changed and the normal icon on each tick. While the mouse is over
        /// the button, the tick does nothing and blinkState does not toggle either.
        /// </summary>
        private void OnBlinkTimer(object sender, EventArgs e)
        {
            if (!blinkHighlightActive)
            {
                save.Source = ResourceManager.getImageResource(blinkState ? "/res/send_changed.png" : "/res/send.png");
                blinkState = !blinkState;
            }
        }

        /// <summary>
        /// The highlight image replaces whatever blink image was showing until the mouse leaves.
        /// </summary>
        private void OnSaveMouseEnter(object sender, MouseEventArgs e)
        {
            blinkHighlightActive = true;
            save.Source = ResourceManager.getImageResource("/res/send_highlighted.png");
        }

        /// <summary>
        /// Sets the normal icon and lets blinking resume. If a blink is running, the changed icon
        /// comes back on the next tick where blinkState is true.
        /// </summary>
        private void OnSaveMouseLeave(object sender, MouseEventArgs e)
        {
            save.Source = ResourceManager.getImageResource("/res/send.png");
            blinkHighlightActive = false;
        }

        /// <summary>
        /// Sends the current configuration to the device. When IxridorInterface.msbClashDetected is
        /// set, it only shows a hint dialog and sends nothing.
        /// </summary>
        private void OnSaveMouseUp(object sender, MouseButtonEventArgs e)
        {
            save.Focus();
            if (IxridorInterface.msbClashDetected)
            {
                new HintWindow { Header = (String)FindResource("MSB_CLASH_DETECTED_TITLE"), Content = (String)FindResource("MSB_CLASH_DETECTED_TEXT"), Owner = Window.GetWindow(this) }.ShowDialog();
                return;
            }
            try
            {
                // Setting is_default to 0 before sending marks the device as configured, so
                // OnSystemConfigurationAvailable will not start the restore or assistant path on
                // the next connection.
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

        /// <summary>
        /// Called when the assistant is done. Clearing the reference allows a later default
        /// configuration to open a new assistant, and the current tab's page is shown again.
        /// </summary>
        public void setupAssistandEnded()
        {
            startupAssistant = null;
            onToolbarSelectionChanged(null, null);
        }

        /// <summary>
        /// ID 0 opens the debug page, but only while the left Ctrl key is held. IDs 6 to 9 open the
        /// init menu for mode 1 to 4 (ID minus 5, so 7 gives mode 2).
        /// </summary>
        private void onToolbarSpecialSelectionChanged(object sender, Toolbar.SpecialEventArgs e)
        {
            if (e.selectedID == 0)
            {
                // check if STRG is pressed so that the debug window is allowed to be shown
                if (Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    if (debugInfo == null)
                    {
                        debugInfo = new DebugInformation();
                    }
                    switchTo(debugInfo);
                }
            }
            else if(e.selectedID > 5 && e.selectedID < 10)
            {
                int mode = e.selectedID - 5;
                ContextMenu apMenu = new ContextMenu();
                // The mode number is kept in Tag, because OnModeMenuSelection gets only the menu
                // as sender and needs to know which mode to write.
                apMenu.Tag = mode;
                apMenu.Clicked += OnModeMenuSelection;
                apMenu.addSeparator((String)FindResource("PAGE_MODESETTINGS") + " " + mode);
                // The upper section holds only the preset that belongs to this mode. The
                // "alternate" section holds the other three presets and, for every mode, half mode
                // without integral. For mode 2 the alternates are off, half-no-integral, full and
                // torque.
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

                // The menu opens 10 pixels right of and below the top-left corner of the clicked
                // toolbar image, in screen coordinates.
                Point p = new Point(10, 10);
                Point result = e.selectedImage.PointToScreen(p);

                apMenu.Left = result.X;
                apMenu.Top = result.Y;
                apMenu.Show();
            }
        }

        /// <summary>
        /// Applies a preset to one mode after confirmation. The item key also selects the
        /// "&lt;key&gt;_QUERY" question text, with $PHASE$ replaced by the mode number.
        /// </summary>
        private void OnModeMenuSelection(object sender, ContextMenu.MainMenuEventArgs e)
        {
            int mode = (int)((ContextMenu)sender).Tag;

            QuestionWindow win = new QuestionWindow();
            Point wndPos = Window.GetWindow(this).PointToScreen(new Point(0, 0));
            win.Left = wndPos.X + 160;
            win.Top = wndPos.Y + 160;
            win.Header = (String)FindResource("MODE_INIT_TITLE");
            win.Content = ((String)FindResource(e.menuitem + "_QUERY")).Replace("$PHASE$", "" + mode);
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
            if (win.WasOK)
            {
                // vals stays null for an unknown key, and then nothing is written.
                Dictionary<String, long> vals = null;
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
                        // Each preset key gets the prefix "mode<N>.", so for mode 3 a preset key
                        // "x" is written as "mode3.x". The values are set locally and reach the
                        // device only when the user saves.
                        IxridorDevice.getInstance().setConfigValue("mode" + mode + "." + pair.Key, pair.Value);
                    }
                    IxridorDevice.getInstance().fireSystemConfigAvailable();
                }
            }
        }

        /// <summary>
        /// Shows the page at the toolbar's selected index. Also called with null arguments from
        /// init and setupAssistandEnded to refresh the display.
        /// </summary>
        private void onToolbarSelectionChanged(object sender, EventArgs e)
        {
            switchTo(pages[toolbar.selectedIndex]);
        }

        private void onToolbarHighlightChanged(object sender, EventArgs e)
        {
            // highlightedIndex is -1 when nothing is hovered, and then the label falls back to the
            // selected tab's name.
            int index = toolbar.highlightedIndex;
            if (index == -1)
            {
                index = toolbar.selectedIndex;
            }
            lblContent.Content = pages[index].getName();
        }

        /// <summary>
        /// Toggles between the basic and the expert view of the current tab. showExpertSwitch
        /// updates expertActive before switchTo swaps the content.
        /// </summary>
        private void onExpertClick(object sender, MouseButtonEventArgs e)
        {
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

        /// <summary>
        /// A sidebar sets the left column to the sidebar's own Width, so that Width must be set
        /// explicitly. Null collapses the column to 0 but leaves the old sidebar in the panel.
        /// </summary>
        public void showSidebar(UserControl sidebar)
        {
            if (sidebar != null)
            {
                splitGrid.ColumnDefinitions[0].Width = new GridLength(sidebar.Width, GridUnitType.Pixel);
                switchScrollPanel.Content = sidebar;
            }
            else
            {
                splitGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// The cast assumes the scroll panel only ever holds a UserControl, and
        /// switchTo(UserControl) is the only place here that fills it.
        /// </summary>
        public UserControl getContent()
        {
            return (UserControl)scrollPanel.Content;
        }

        /// <summary>
        /// Replaces the visible content and then notifies PageChanged listeners with the new page,
        /// which may be null.
        /// </summary>
        public void switchTo(UserControl page)
        {
            scrollPanel.Content = page;
            if (PageChanged != null)
            {
                PageSwitchEventArgs e = new PageSwitchEventArgs();
                e.page = page;
                PageChanged(this, e);
            }
        }

        /// <summary>
        /// Picks which view of a tab to show. Expert view is kept only when the expert page's type
        /// matches what is on screen now: selecting the same tab again stays in expert mode, and
        /// moving to another tab returns to basic mode.
        /// </summary>
        public void switchTo(PageInterface page)
        {
            lblContent.Content = page.getName();
            String current = "";
            if(scrollPanel.Content != null)
            {
                // The content's type name is captured before anything is replaced, because the
                // expert check below compares against the page that was visible before the switch.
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
            // A page with no expert variant hides the expert switch entirely, and
            // showExpertSwitch(null) also clears expertActive.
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

        /// <summary>
        /// Three states: null hides the label and both buttons, true shows the expert label with
        /// btnExpert, and false shows the basic label with btnEasy. Each state sets expertActive to
        /// match and paints the same white background.
        /// </summary>
        public void showExpertSwitch(Boolean? state)
        {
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

        /// <summary>
        /// Queued on the dispatcher so that it can be called from menu and connection handlers
        /// without interrupting them. The timers stop before the device closes, so no poll runs
        /// against a closed device.
        /// </summary>
        public void Close()
        {
            Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    statusTimer.Stop();
                    blinkTimer.Stop();
                    
                    // The frame removes itself only when its parent is a Grid. With any other
                    // parent it stays in place, and the device is still closed.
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
