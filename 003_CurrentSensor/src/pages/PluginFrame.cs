/*
 * Hosts the plugin's main view: a toolbar picks one of three pages, and each page supplies a
 * sidebar, an easy page and possibly an expert page, which are shown in the scroll panel. connect
 * opens the device port, reads the firmware version and configuration, and starts a thread that
 * polls the device until Close clears the shared run flag. A blinking save button reflects unsent
 * configuration changes, and sending is refused while the shared address-clash flag is set.
 * Launcher main-menu entries handle resetting, importing and exporting the configuration. Page
 * switches are announced through PageChanged so that pages can react when they become visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CurrentSensor.util;
using System.Windows.Threading;
using CurrentSensor.pages.information;
using CurrentSensor.pages.setup;
using CurrentSensor.pages.firmwareupdate;
using CurrentSensor.communication;
using CurrentSensor.component;
using Launcher;
using Microsoft.Win32;

namespace CurrentSensor.pages
{
    public partial class PluginFrame : UserControl, PageSwitchInterface
    {
        /// <summary>
        /// Toggles the save button image every half second while the device reports unsent
        /// configuration changes; TimeSpan ticks are 100 ns, so 5000000 ticks is 0.5 s.
        /// </summary>
        DispatcherTimer blinkTimer = new DispatcherTimer();

        /// <summary>
        /// Selects the image the next blink tick shows: true shows the changed image, false the
        /// plain one.
        /// </summary>
        bool blinkState;
        /// <summary>
        /// Set while the mouse is over the save button, so blink ticks leave the highlighted image
        /// alone.
        /// </summary>
        bool blinkHighlightActive;

        bool expertActive = false;

        public int statusDataCount = 0;

        /// <summary>
        /// Index 0 is information, 1 is setup and 2 is firmware update; menu handling and connect
        /// use indexes 1 and 2 directly, so this order matters.
        /// </summary>
        List<PageInterface> pages = new List<PageInterface>();


        public PluginFrame()
        {
            InitializeComponent();

            try
            {
                // OverrideMetadata may be applied only once per type, so constructing a second
                // frame would throw here; the catch ignores that and keeps the 30 s tooltip
                // duration already set.
                ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(30000));
            }
            catch
            {
                // nop
            }
            this.Resources.MergedDictionaries.Add(CurrentSensorInterface.dict);

            toolbar.SelectionChanged += onToolbarSelectionChanged;
            toolbar.SelectionHighlighted += onToolbarHighlightChanged;

            // Column 0 holds the sidebar and starts collapsed until a page supplies one.
            splitGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);

            pages.Add(new InformationPage(this));
            pages.Add(new SetupMSBPage(this));
            pages.Add(new FirmwareUpdatePage());
            // Must run after the pages are added, because it indexes pages by the toolbar's
            // selected index to show the first page.
            onToolbarSelectionChanged(null, null);
            List<string> tooltips = new List<string>();
            foreach (PageInterface page in pages)
            {
                tooltips.Add(page.getName());
            }
            toolbar.setToolTip(tooltips.ToArray());

            btnSend.ToolTip = UITool.createTooltip(((string)FindResource("TOOLTIP_SAVESETTINGS")));

            // Keys share the "device_" prefix, which OnMainMenuSelection uses to pick out this
            // plugin's entries.
            CurrentSensorInterface.launcher.addMainMenuItem("device_reset_config", (string)FindResource("MENU_RESET_DEFAULT"));
            CurrentSensorInterface.launcher.addMainMenuItem("device_import", (string)FindResource("MENU_IMPORT"));
            CurrentSensorInterface.launcher.addMainMenuItem("device_export", (string)FindResource("MENU_EXPORT"));
            CurrentSensorInterface.launcher.MainMenuSelection += OnMainMenuSelection;
            Device.getInstance().ConnectionStateChanged += OnConnectionStateChanged;
            CurrentSensorInterface.launcher.getMainWindow().Closing += OnWindowClosing;
        }

        public void connect()
        {
            try
            {
                Device.getInstance().open(CurrentSensorInterface.device.port);

                string fwVersion = Device.getInstance().readVersion();
                // A version beginning with "0.0" leaves only the firmware update page usable: the
                // toolbar and title are hidden, no status thread is started, and statusUpdateEnded
                // is set at once because no polling thread will set it.
                if (fwVersion != null && fwVersion.StartsWith("0.0"))
                {
                    // Firmware version 0.0: show update page only
                    toolbar.Visibility = Visibility.Hidden;
                    toolbarButtons.Visibility = Visibility.Hidden;
                    lblContent.Visibility = Visibility.Hidden;
                    CurrentSensorInterface.statusUpdateEnded = true;
                    switchTo(pages[2].getEasyPage());
                    return;
                }

                int retryCnt;
                // Reads the configuration up to 8 times with 100 ms pauses after each failure; if
                // all attempts fail the loop ends silently and startup goes on.
                for (retryCnt = 8; retryCnt > 0; retryCnt--)
                {
                    try
                    {
                        Device.getInstance().readConfiguration();
                        break;
                    }
                    catch { }
                    System.Threading.Thread.Sleep(100);
                }

                // The polling thread runs until Close clears statusUpdateRunning.
                System.Threading.Thread updateThread = new System.Threading.Thread(new System.Threading.ThreadStart(statusThread));
                updateThread.Start();
                
                blinkTimer.Tick += OnBlinkTimer;
                blinkTimer.Interval = new TimeSpan(5000000);

                // From here on configuration changes drive the save button's blinking through
                // OnSystemConfigurationChanged.
                Device.getInstance().SystemConfigChanged += OnSystemConfigurationChanged;
            }
            catch (Exception)
            {
                // nop
            }
        }

        /// <summary>
        /// Polls the firmware version every 300 ms and sets statusUpdateEnded once the run flag is
        /// cleared, so other code can tell the loop has finished.
        /// </summary>
        private void statusThread()
        {
            System.Threading.Thread.CurrentThread.Name = "Cell/CurrentSensorUpdateThread";
            while (CurrentSensorInterface.statusUpdateRunning)
            {
                Device.getInstance().readVersion();
                System.Threading.Thread.Sleep(300);
            }

            CurrentSensorInterface.statusUpdateEnded = true;
        }

        private void OnMainMenuSelection(object sender, MenuEventArgs e)
        {
            // Keys without the "device_" prefix are ignored; an unknown "device_" key gets a "not
            // supported" toast.
            if (e.selectedKey.StartsWith("device_"))
            {
                if (e.selectedKey == "device_reset_config")
                {
                    QuestionWindow qw = new QuestionWindow();
                    qw.Header = (string)FindResource("RESETDEFAULT_TITLE");
                    qw.Content = (string)FindResource("RESETDEFAULT_TEXT");
                    // Translating the origin into this control's own coordinates yields (0,0), so
                    // the dialog opens 160 px right and down from the frame's top-left corner on
                    // screen.
                    Point mappedLocation = TranslatePoint(new Point(0, 0), this);
                    Point locatedOn = PointToScreen(mappedLocation);
                    qw.Left = locatedOn.X + 160;
                    qw.Top = locatedOn.Y + 160;
                    qw.Owner = Window.GetWindow(this);
                    qw.ShowDialog();

                    if (qw.WasOK)
                    {
                        // After the reset the setup page's alarm thresholds are cleared as well,
                        // and only then is the whole configuration sent; the cast relies on
                        // pages[1] holding a SetupMSBEasy easy page.
                        Device.getInstance().resetConfiguration(true);
                        ((SetupMSBEasy)pages[1].getEasyPage()).resetAlarmSettings();
                        Device.getInstance().sendConfiguration();
                    }
                }
                else if (e.selectedKey == "device_import")
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Title = (string)FindResource("IMPORT_TITLE");
                    dlg.InitialDirectory = CurrentSensorInterface.userDataPath;
                    dlg.Filter = ((string)FindResource("CONFIGFILE")) + " (*.ecf)|*.ecf";
                    if (dlg.ShowDialog() == true)
                    {
                        try
                        {
                            string fileName = dlg.FileName;                         
                            // A failed load shows an error toast instead of throwing.
                            Device.getInstance().loadSystemConfigFromFile(fileName);
                            MessageToast toast = new MessageToast((string)FindResource("IMPORT_CONFIG_SUCCESSFUL"), Window.GetWindow(this));
                            toast.Show();
                        }
                        catch (Exception)
                        {
                            MessageToast toast = new MessageToast((string)FindResource("IMPORT_CONFIG_FAILED"), Window.GetWindow(this), true);
                            toast.Show();
                        }
                    }
                }
                else if (e.selectedKey == "device_export")
                {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Title = (string)FindResource("EXPORT_TITLE");
                    dlg.InitialDirectory = CurrentSensorInterface.userDataPath;
                    dlg.Filter = ((string)FindResource("CONFIGFILE")) + " (*.ecf)|*.ecf";
                    if (dlg.ShowDialog() == true)
                    {
                        try
                        {
                            string fileName = dlg.FileName;
                            Device.getInstance().saveSystemConfigToFile(fileName);
                            MessageToast toast = new MessageToast((string)FindResource("EXPORT_CONFIG_SUCCESSFUL"), Window.GetWindow(this));
                            toast.Show();
                        }
                        catch (Exception ex)
                        {
                            // After the error toast the exception is thrown on to the caller of
                            // the menu event.
                            MessageToast toast = new MessageToast((string)FindResource("EXPORT_CONFIG_FAILED"), Window.GetWindow(this), true);
                            toast.Show();
                            throw ex;
                        }
                    }
                }
                else
                {
                    MessageToast toast = new MessageToast((string)FindResource("FUNCTION_NOT_SUPPORTED"), Window.GetWindow(this), true);
                    toast.Show();
                }
            }

        }

        private void OnWindowClosing(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Any change that leaves the device disconnected tears the frame down.
        /// </summary>
        private void OnConnectionStateChanged(object sender, EventArgs e)
        {
            if (!Device.getInstance().connected())
            {
                this.Close();
            }
        }

        private void OnSystemConfigurationChanged(object sender, EventArgs e)
        {
            // While changes are pending the timer is started once; repeated notifications leave a
            // running timer alone, and clearing the changes stops it and restores the plain image.
            if (Device.getInstance().isSystemConfigChanged())
            {
                if (!blinkTimer.IsEnabled)
                {
                    // Starting with blinkState true and calling the tick handler directly shows
                    // the changed image at once instead of waiting 0.5 s for the first tick.
                    blinkState = true;
                    OnBlinkTimer(null, null);
                    blinkTimer.Start();
                }
            }
            else
            {
                blinkTimer.Stop();
                btnSend.Source = ResourceManager.getImageResource("/res/send.png");
            }
        }

        private void OnBlinkTimer(object sender, EventArgs e)
        {
            if (!blinkHighlightActive)
            {
                btnSend.Source = ResourceManager.getImageResource(blinkState ? "/res/send_changed.png" : "/res/send.png");
                blinkState = !blinkState;
            }
        }

        private void OnSaveMouseEnter(object sender, MouseEventArgs e)
        {
            blinkHighlightActive = true;
            btnSend.Source = ResourceManager.getImageResource("/res/send_highlighted.png");
        }

        private void OnSaveMouseLeave(object sender, MouseEventArgs e)
        {
            // Always restores the plain image; if changes are pending, the next blink tick resumes
            // alternating.
            btnSend.Source = ResourceManager.getImageResource("/res/send.png");
            blinkHighlightActive = false;
        }

        private void OnSaveMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Moves focus to the button before sending, so any focused input loses focus first.
            btnSend.Focus();
            // The clash flag is maintained by SetupMSBEasy when two address selectors share a
            // value; while it is set nothing is sent.
            if (CurrentSensorInterface.msbClashDetected)
            {
                HintWindow window = new HintWindow();
                window.Header = (string)FindResource("MSB_CLASH_DETECTED_TITLE");
                window.Content = (string)FindResource("MSB_CLASH_DETECTED_TEXT");
                window.Owner = Window.GetWindow(this);
                window.ShowDialog();
            }
            else
            {
                try
                {
                    Device.getInstance().sendConfiguration();
                    MessageToast toast = new MessageToast((string)FindResource("SEND_CONFIG_SUCCESSFUL"), Window.GetWindow(this));
                    toast.Show();
                }
                catch (Exception)
                {
                    MessageToast toast = new MessageToast((string)FindResource("SEND_CONFIG_FAILED"), Window.GetWindow(this), true);
                    toast.Show();
                }
            }
        }

        private void onToolbarSelectionChanged(object sender, EventArgs e)
        {
            lblContent.Content = pages[toolbar.selectedIndex].getName();

            // Records the type name of the page currently shown, so that an active expert mode is
            // kept only if that same expert page type is already displayed.
            string currentScrollPanelContent = "";
            if (scrollPanel.Content != null)
            {
                currentScrollPanelContent = scrollPanel.Content.GetType().FullName;
            }

            if (pages[toolbar.selectedIndex] != null)
            {
                showSidebar(pages[toolbar.selectedIndex].getSidebar());
            }
            else
            {
                showSidebar(null);
            }

            if (pages[toolbar.selectedIndex].getExpertPage() == null)
            {
                showExpertSwitch(null);
                switchTo(pages[toolbar.selectedIndex].getEasyPage());
            }
            else
            {
                // Expert mode survives a selection change only if the new page's expert page has
                // the same type as the page on screen; otherwise the easy page is shown and expert
                // mode is turned off.
                if (expertActive)
                {
                    UserControl tmpPage = pages[toolbar.selectedIndex].getExpertPage();

                    if (tmpPage.GetType().FullName == currentScrollPanelContent)
                    {
                        showExpertSwitch(true);
                        switchTo(tmpPage);
                    }
                    else
                    {
                        showExpertSwitch(false);
                        switchTo(pages[toolbar.selectedIndex].getEasyPage());
                    }
                }
                else
                {
                    showExpertSwitch(false);
                    switchTo(pages[toolbar.selectedIndex].getEasyPage());
                }
            }
        }

        private void onToolbarHighlightChanged(object sender, EventArgs e)
        {
            int idx = toolbar.highlightedIndex;
            // -1 means no toolbar entry is highlighted, so the title falls back to the selected
            // page's name.
            if (idx == -1)
            {
                idx = toolbar.selectedIndex;
            }
            lblContent.Content = pages[idx].getName();
        }

        /// <summary>
        /// Toggles between the selected page's easy and expert views; showExpertSwitch updates
        /// expertActive to match.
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

        public void showSidebar(UserControl sidebar)
        {
            if (sidebar != null)
            {
                // The sidebar's own Width sets the column width; a null sidebar only collapses the
                // column and leaves the previous sidebar as its content.
                splitGrid.ColumnDefinitions[0].Width = new GridLength(sidebar.Width, GridUnitType.Pixel);
                switchScrollPanel.Content = sidebar;
            }
            else
            {
                splitGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
            }
        }
        
        public void switchTo(UserControl page)   
        {
            // PageChanged is raised after the content is set, with the new page, so listeners such
            // as SetupMSBEasy can tell when they become visible.
            scrollPanel.Content = page;
            if(PageChanged != null)
            {
                PageSwitchEventArgs args = new PageSwitchEventArgs();
                args.page = page;
                PageChanged(this, args);
            }   
        }

        public void switchTo(PageInterface page)
        {
            
        }

        /// <summary>
        /// Three states: null hides the mode switch and clears expert mode, true shows expert mode,
        /// false shows basic mode.
        /// </summary>
        public void showExpertSwitch(bool? state)
        {
            if (state == null)
            {
                lblExpert.Visibility = Visibility.Hidden;
                btnEasy.Visibility = Visibility.Hidden;
                btnExpert.Visibility = Visibility.Hidden;
                expertActive = false;
                this.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                scrollPanel.Background = this.Background;
            }
            else if(state == true)
            {
                lblExpert.Content = (string)FindResource("MODE_EXPERT");
                lblExpert.Visibility = Visibility.Visible;
                btnEasy.Visibility = Visibility.Hidden;
                btnExpert.Visibility = Visibility.Visible;
                expertActive = true;
                this.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                scrollPanel.Background = this.Background;
            }
            else
            {
                lblExpert.Content = (string)FindResource("MODE_BASIC");
                lblExpert.Visibility = Visibility.Visible;
                btnEasy.Visibility = Visibility.Visible;
                btnExpert.Visibility = Visibility.Hidden;
                expertActive = false;
                this.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                scrollPanel.Background = this.Background;
            }
        }

        public void Close()
        {
            // Clearing the run flag makes the polling thread exit after its current sleep.
            CurrentSensorInterface.statusUpdateRunning = false;

            // Removal from the parent is queued on the dispatcher so it runs on the UI thread
            // whichever thread calls Close; it only happens when the parent is a Grid.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.Parent is Grid)
                {
                    blinkTimer.Stop();
                    ((Grid)this.Parent).Children.Remove(this);
                }
            }));

            // The device is closed right away, before the queued removal has run.
            Device.getInstance().close();
        }

        public event EventHandler<PageSwitchEventArgs> PageChanged;
    }

    public class PageSwitchEventArgs : EventArgs
    {
        public UserControl page;
    }
}
