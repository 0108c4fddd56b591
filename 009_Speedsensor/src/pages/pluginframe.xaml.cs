/*
 * Hosts the device UI. A toolbar selects one of three pages, and each page can supply an easy
 * page, an optional expert page and an optional sidebar. A save button sends the edited
 * configuration to the device. connect opens the port, reads the version, configuration and
 * status, and then starts a background thread that keeps re-reading status until Close clears
 * SpeedsensorInterface.statusUpdateRunning. Device events drive the rest: a changed system
 * configuration makes the save icon blink, and a disconnect or the main window closing runs Close.
 * Close stops the polling, removes the frame from its parent Grid on the UI thread and closes the
 * device. The constructor needs SpeedsensorInterface.dict and launcher to be set, and connect must
 * follow it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;

using Launcher.Device;
using Speedsensor.pages;
using Speedsensor.component;
using Speedsensor.communication;
using Speedsensor.util;
using Speedsensor.pages.information;
using Speedsensor.pages.setup;
using Speedsensor.pages.firmwareupdate;


namespace Speedsensor.pages
{
    public partial class PluginFrame : UserControl, PageSwitchInterface
    {
        /// <summary>
        /// The interval set in connect is 5,000,000 ticks of 100 ns, which is 0.5 s per blink
        /// phase.
        /// </summary>
        private DispatcherTimer blinkTimer = new DispatcherTimer();
        /// <summary>
        /// Chooses the icon for the next tick: true shows the changed icon, false the normal one.
        /// </summary>
        private bool blinkState;
        /// <summary>
        /// True while the mouse is over the save button, so blink ticks do not overwrite the
        /// highlight icon.
        /// </summary>
        private bool blinkHighlightActive;
        /// <summary>
        /// Records whether the expert page is shown. showExpertSwitch is the only place that
        /// updates it.
        /// </summary>
        private bool expertActive = false;

        /// <summary>
        /// The order is fixed by the constructor: 0 information, 1 setup, 2 firmware update.
        /// Indexes come from toolbar.selectedIndex, and pages[1] and pages[2] are also addressed
        /// directly.
        /// </summary>
        private List<PageInterface> pages = new List<PageInterface>();

        public int statusDataCount = 0;

        public event EventHandler<PageSwitchEventArgs> PageChanged;

        // Constructor
        public PluginFrame()
        {
            InitializeComponent();

            // set long tooltip display
            try
            {
                // OverrideMetadata throws if the same type's metadata was already overridden, for
                // example by an earlier frame in this process. The empty catch lets construction
                // go on. 30000 ms keeps tooltips up for 30 s.
                ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(30000));
                ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(Control), new FrameworkPropertyMetadata(true));
            }
            catch { }

            // Merging the language dictionary lets FindResource resolve the text keys used
            // throughout this class.
            Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);

            toolbar.SelectionChanged += onToolbarSelectionChanged;
            toolbar.SelectionHighlighted += onToolbarHighlightChanged;

            // The sidebar column starts collapsed. showSidebar widens it when the selected page
            // provides a sidebar.
            splitGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);

            pages.Add(new InformationPage(this));
            pages.Add(new SetupPage(this));
            pages.Add(new FirmwareUpdatePage());

            // Called directly with null arguments to show the page for the toolbar's initial
            // selection. The handler ignores both arguments.
            onToolbarSelectionChanged(null, null);

            btnSend.ToolTip = UITool.createTooltip((string)FindResource("TOOLTIP_SAVESETTINGS"), "", "");

            // The key added here is the one OnMainMenuSelection checks for.
            SpeedsensorInterface.launcher.addMainMenuItem("device_reset_config", (string)FindResource("MENU_RESET_DEFAULT"));

            SpeedsensorInterface.launcher.MainMenuSelection += OnMainMenuSelection;

            Device.getInstance().ConnectionStateChanged += OnConnectionStateChanged;

            SpeedsensorInterface.launcher.getMainWindow().Closing += OnWindowClosing;
        }

        public void connect()
        {
            try
            {
                // The port comes from the device stored by SpeedsensorInterface.handleDevice.
                Device.getInstance().open(SpeedsensorInterface.device.port);

                 // for S20: stage 2 loader with version 0.0
                string version = Device.getInstance().readVersion();
                // A version of "0.0" hides the navigation, marks status polling as ended without
                // starting the thread, and shows only the firmware update page.
                if (version != null && version.StartsWith("0.0"))
                {
                    toolbar.Visibility = Visibility.Hidden;
                    toolbarButtons.Visibility = Visibility.Hidden;
                    lblContent.Visibility = Visibility.Hidden;
                    SpeedsensorInterface.statusUpdateEnded = true;
                    switchTo(pages[2].getEasyPage());
                    return;
                }

                // try to read conifg until we have a valid version 
                // (seems like the reading device is ready before the sending device)
                for (int tryCounter = 8; tryCounter > 0; tryCounter--)
                {
                    try
                    {
                        Device.getInstance().readConfiguration();
                        break;
                    }
                    catch { }
                    Thread.Sleep(100);
                }

                // This first status read is synchronous. If it throws, the outer catch skips
                // starting the thread and wiring the blink timer.
                Device.getInstance().readStatus();

                Thread runner = new Thread(new ThreadStart(statusThread));
                runner.Start();

                blinkTimer.Tick += OnBlinkTimer;
                blinkTimer.Interval = new TimeSpan(5 * 1000000);

                // This is reached only when opening and reading succeeded, so a failed connect
                // never blinks the save icon.
                Device.getInstance().SystemConfigChanged += OnSystemConfigurationChanged;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs on a background thread and polls status about every 300 ms plus the read time,
        /// until Close clears statusUpdateRunning. An exception from readStatus ends the thread.
        /// </summary>
        private void statusThread()
        {
            Thread.CurrentThread.Name = "SpeedSensorUpdateThread";

            while (SpeedsensorInterface.statusUpdateRunning)
            {
                Stopwatch timer = Stopwatch.StartNew();
                try
                {
                    Device.getInstance().readStatus();
                }
                catch (Exception)
                {
                    // A failed read ends polling for good, but the flag after the loop is still
                    // set.
                    break;
                }
                timer.Stop();
                // Logs how long each read took, to the console.
                Console.WriteLine("Status read in: " + timer.ElapsedMilliseconds);
                Thread.Sleep(300);
            }
            SpeedsensorInterface.statusUpdateEnded = true;
        }

        /// <summary>
        /// Closing the launcher's main window also shuts down polling and the device connection.
        /// </summary>
        private void OnWindowClosing(Object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// SpeedsensorInterface subscribes to the same event, so on disconnect both handlers run.
        /// </summary>
        private void OnConnectionStateChanged(Object sender, EventArgs e)
        {
            if (!Device.getInstance().connected())
            {
                Close();
            }
        }

        private void OnSystemConfigurationChanged(Object sender, EventArgs e)
        {
            if (Device.getInstance().isSystemConfigChanged())
            {
                // The guard keeps repeated change events from restarting the cycle. The manual
                // first tick shows the changed icon immediately, because blinkState starts true.
                if (!blinkTimer.IsEnabled)
                {
                    blinkState = true;
                    OnBlinkTimer(null, null);
                    blinkTimer.Start();
                }
            }
            else
            {
                // Once the configuration is back in sync, blinking stops and the normal icon
                // returns.
                blinkTimer.Stop();
                btnSend.Source = ResourceManager.getImageResource("/res/send.png");
            }
        }
        private void OnBlinkTimer(Object sender, EventArgs e)
        {
            // While hovered, ticks change neither the icon nor blinkState, so blinking resumes in
            // the same phase afterwards.
            if (!blinkHighlightActive)
            {
                btnSend.Source = ResourceManager.getImageResource(blinkState ? "/res/send_changed.png" : "/res/send.png");
                blinkState = !blinkState;
            }
        }

        private void OnSaveMouseEnter(Object sender, MouseEventArgs e)
        {
            blinkHighlightActive = true;
            btnSend.Source = ResourceManager.getImageResource("/res/send_highlighted.png");
        }

        private void OnSaveMouseLeave(Object sender, MouseEventArgs e)
        {
            // Leaving restores the normal icon. If the timer is still running, the next tick goes
            // on blinking.
            btnSend.Source = ResourceManager.getImageResource("/res/send.png");
            blinkHighlightActive = false;
        }

        private void OnSaveMouseUp(Object sender, MouseButtonEventArgs e)
        {
            btnSend.Focus();

            // A telemetry address clash blocks sending. A modal hint is shown instead.
            if (SpeedsensorInterface.msbClashDetected)
            {
                HintWindow window = new HintWindow();
                window.Header = (string)FindResource("MSB_CLASH_DETECTED_TITLE");
                window.Content = (string)FindResource("MSB_CLASH_DETECTED_TEXT");
                window.Owner = Window.GetWindow(this);
                window.ShowDialog();
                return;
            }

            try
            {
                Device.getInstance().sendConfiguration();
                // The last toast argument is false on success and true on failure.
                MessageToast m = new MessageToast((string)FindResource("SEND_CONFIG_SUCCESSFUL"), Window.GetWindow(this), false);
                m.Show();
            }
            catch
            {
                MessageToast m = new MessageToast((string)FindResource("SEND_CONFIG_FAILED"), Window.GetWindow(this), true);
                m.Show();
            }
        }

        /**
         * Handle Main-Menu selections
         */
        private void OnMainMenuSelection(Object sender, Launcher.MenuEventArgs e)
        {
            // Only keys with the "device_" prefix are handled, and all other keys are ignored. Any
            // device key except reset gets a "not supported" toast.
            if (e.selectedKey.StartsWith("device_"))
            {
                if (e.selectedKey == "device_reset_config")
                {
                    QuestionWindow window = new QuestionWindow();
                    window.Header = (string)FindResource("RESETDEFAULT_TITLE");
                    window.Content = (string)FindResource("RESETDEFAULT_TEXT");
                    // Translating (0,0) to this control and converting to screen coordinates gives
                    // the control's top-left corner. The dialog opens 160 px right of it and 160
                    // px down.
                    Point userControlLocation = TranslatePoint(new Point(0, 0), this);
                    Point mainWindowLocation = PointToScreen(userControlLocation);
                    window.Left = mainWindowLocation.X + 160;
                    window.Top = mainWindowLocation.Y + 160;
                    window.Owner = Window.GetWindow(this);
                    window.ShowDialog();
                    if (window.WasOK)
                    {
                        try
                        {
                            // reset all configuration values on microcontroller except
                            // address and id in this round
                            Device.getInstance().resetConfiguration(true);
                            // reset all alarms in ui
                            ((SetupEasy)pages[1].getEasyPage()).resetAlarmSettings();
                            // save pointers
                            Device.getInstance().sendConfiguration();
                        }
                        catch
                        {
                            MessageToast m = new MessageToast((string)FindResource("SEND_CONFIG_FAILED"), Window.GetWindow(this), true);
                            m.Show();
                        }
                    }
                }
                else
                {
                    MessageToast message = new MessageToast((string)FindResource("FUNCTION_NOT_SUPPORTED"), Window.GetWindow(this), true);
                    message.Show();
                }
            }
        }

        // page switching ---------------------------------------------------------------------
        private void onToolbarSelectionChanged(object sender, EventArgs e)
        {
            lblContent.Content = pages[toolbar.selectedIndex].getName();

            // Holds the type name of the page that was showing, so the code can tell whether the
            // expert page was the one displayed.
            string oldPageName = "";
            if (scrollPanel.Content != null)
            {
                oldPageName = scrollPanel.Content.GetType().FullName;
            }

            if (pages[toolbar.selectedIndex] != null)
            {
                showSidebar(pages[toolbar.selectedIndex].getSidebar());
            }
            else
            {
                showSidebar(null);
            }

            // A page without an expert view hides the switch and shows its easy page.
            if (pages[toolbar.selectedIndex].getExpertPage() == null)
            {
                showExpertSwitch(null);
                switchTo(pages[toolbar.selectedIndex].getEasyPage());
            }
            else
            {
                // Expert mode is kept only when the new selection's expert page has the same type
                // as the page shown before. Otherwise the view falls back to the easy page.
                if (expertActive)
                {
                    UserControl expertPage = pages[toolbar.selectedIndex].getExpertPage();
                    if (expertPage.GetType().FullName == oldPageName)
                    {
                        showExpertSwitch(true);
                        switchTo(expertPage);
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
            // -1 means nothing is hovered, and the label then goes back to the selected page's
            // name.
            int index = toolbar.highlightedIndex;
            if (index == -1)
            {
                index = toolbar.selectedIndex;
            }
            lblContent.Content = pages[index].getName();
        }

        private void onExpertClick(object sender, MouseButtonEventArgs e)
        {
            // Toggles between the two views of the current toolbar page. showExpertSwitch records
            // the new mode.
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
            // The column takes the sidebar's own Width. A null sidebar collapses the column but
            // leaves the previous content in switchScrollPanel.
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

        /**
         * Main part of PageSwitchInterface, "goto a new Page"
         */
        public void switchTo(UserControl page)
        {
            // Listeners to PageChanged are told after the new page is in place.
            scrollPanel.Content = page;
            if (PageChanged != null)
            {
                PageSwitchEventArgs newEvent = new PageSwitchEventArgs();
                newEvent.page = page;
                PageChanged(this, newEvent);
            }
        }

        public void switchTo(PageInterface page)
        {

        }

        public void showExpertSwitch(Nullable<bool> state)
        {
            // Null hides all switch controls and clears expert mode. True shows the expert button,
            // false the easy button. The background is white in all three cases.
            if (state == null)
            {
                lblExpert.Visibility = Visibility.Hidden;
                btnEasy.Visibility = Visibility.Hidden;
                btnExpert.Visibility = Visibility.Hidden;
                expertActive = false;
                Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                scrollPanel.Background = Background; ;
                return;
            }
            if (state == true)
            {
                lblExpert.Content = (string)FindResource("MODE_EXPERT");

                lblExpert.Visibility = Visibility.Visible;
                btnEasy.Visibility = Visibility.Hidden;
                btnExpert.Visibility = Visibility.Visible;
                expertActive = true;
                Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                scrollPanel.Background = Background;
            }
            else
            {
                lblExpert.Content = (string)FindResource("MODE_BASIC");

                lblExpert.Visibility = Visibility.Visible;
                btnEasy.Visibility = Visibility.Visible;
                btnExpert.Visibility = Visibility.Hidden;
                expertActive = false;
                Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                scrollPanel.Background = Background;
            }
        }

        public void Close()
        {
            // Cleared first, so the status thread leaves its loop after its current read and
            // sleep.
            SpeedsensorInterface.statusUpdateRunning = false;

            // since this is called by another thread, the comand must be invoked from the main thread
            Dispatcher.BeginInvoke(new Action(() =>
            {
                blinkTimer.Stop();
                if (this.Parent is Grid)
                {
                    ((Grid)this.Parent).Children.Remove(this);
                }
            }), new object[] { });
            // The device is closed right away on the calling thread, before the queued UI removal
            // runs.
            Device.getInstance().close();
        }
    }

    /// <summary>
    /// Carries the page that switchTo has just shown.
    /// </summary>
    public class PageSwitchEventArgs : EventArgs
    {
        public UserControl page;
    }
}
