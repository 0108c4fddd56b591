/*
 * Hosts a set of configuration pages chosen from a toolbar, with an optional sidebar, an
 * easy/expert mode switch and a save button that sends the device configuration. The constructor
 * builds four pages, wires the toolbar, the main menu and the device connection events, and shows
 * the page for the toolbar's current selection. connect() must be called afterwards: it opens the
 * port, reads the version and configuration, starts a polling thread and hooks the save button's
 * blinking to configuration changes. The polling thread reads the version every 500 ms until Close
 * clears statusUpdateRunning, and noConnectionCheck pauses that polling around each send. Close
 * removes the control from its parent Grid on the dispatcher and closes the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Xml.Serialization;

using MSBExpert.communication;
using MSBExpert.component;
using MSBExpert.util;

namespace MSBExpert.pages
{
    public partial class PluginFrame : UserControl, PageSwitchInterface
    {
        /// <summary>
        /// Raised by switchTo(UserControl) with the control that was just placed in scrollPanel.
        /// </summary>
        public event EventHandler<PageSwitchEventArgs> PageChanged;
        /// <summary>
        /// Decides which image the next blink tick shows; each tick that is not suppressed flips
        /// it.
        /// </summary>
        private bool blinkState = false;
        /// <summary>
        /// True while the mouse is over the save button, so blink ticks do not overwrite the
        /// highlighted image.
        /// </summary>
        private bool blinkHighlightActive = false;
        private DispatcherTimer blinkTimer = new DispatcherTimer();
        /// <summary>
        /// Loop condition of the polling thread; Close sets it to false, and the thread then exits
        /// within one 500 ms sleep.
        /// </summary>
        private bool statusUpdateRunning = true;
        /// <summary>
        /// Changed only through showExpertSwitch; onToolbarSelectionChanged and onExpertClick read
        /// it to choose between the easy and expert page.
        /// </summary>
        private bool expertActive = false;
        /// <summary>
        /// While true, the polling thread skips its readVersion call; it is raised around
        /// sendConfiguration calls.
        /// </summary>
        private bool noConnectionCheck = false;
        public int statusDataCount = 0;
        /// <summary>
        /// Toolbar indices (selectedIndex, highlightedIndex) index this list directly, and the
        /// tooltips are built in the same order.
        /// </summary>
        private List<PageInterface> pages = new List<PageInterface>();

        public PluginFrame()
        {
            InitializeComponent();
            // The exception is swallowed because OverrideMetadata throws when metadata for that
            // type has already been overridden, as on a second construction of this control.
            try
            {
                // attempt to set default tooltip show duration to 30 seconds
                ToolTipService.ShowDurationProperty.OverrideMetadata(
                    typeof(DependencyObject), new FrameworkPropertyMetadata(30000));
            }catch(Exception e)
            {
               
            }
            // Merging the shared dictionary lets the FindResource calls for text keys below
            // resolve.
            Resources.MergedDictionaries.Add(MSBExpertInterface.dict);
           
            toolbar.SelectionChanged += new EventHandler(onToolbarSelectionChanged);
            toolbar.SelectionHighlighted += new EventHandler(onToolbarHighlightChanged);
            // The sidebar column starts collapsed; showSidebar widens it when a page supplies a
            // sidebar.
            splitGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
            
            // The first three pages receive this frame, while the firmware update page is created
            // without it.
            pages.Add(new information.InformationPage(this));
            pages.Add(new setup.SetupPage(this));
            pages.Add(new setup.SetupMSBPage(this));
            pages.Add(new firmwareupdate.FirmwareUpdatePage());
            
            
            // Called directly with null arguments to show the initial page; the handler ignores
            // sender and args.
            onToolbarSelectionChanged(null, null);

            List<String> tooltips = new List<string>();
            foreach (PageInterface page in pages)
                tooltips.Add(page.getName());
            toolbar.setToolTip(tooltips.ToArray());

            btnSend.ToolTip = UITool.createTooltip(this.FindResource("TOOLTIP_SAVESETTINGS") as string, "", "");

            //add main menu handler
            MSBExpertInterface.launcher.addMainMenuItem("device_reset_config", this.FindResource("MENU_RESET_DEFAULT") as string);
            MSBExpertInterface.launcher.addMainMenuItem("device_import", this.FindResource("MENU_IMPORT") as string);
            MSBExpertInterface.launcher.addMainMenuItem("device_export", this.FindResource("MENU_EXPORT") as string);

            // Only keys beginning with "device_" are acted on in OnMainMenuSelection.
            MSBExpertInterface.launcher.MainMenuSelection += new EventHandler<Launcher.MenuEventArgs>(OnMainMenuSelection);

            // device state event
            communication.Device.getInstance().ConnectionStateChanged += new EventHandler(OnConnectionStateChanged);
            // Closing the main window ends polling and closes the device through Close.
            MSBExpertInterface.launcher.getMainWindow().Closing += new System.ComponentModel.CancelEventHandler(OnWindowClosing);

        }

        /// <summary>
        /// The version and configuration are read before the polling thread starts, so the first
        /// poll runs against an open, initialised device.
        /// </summary>
        public void connect()
        {
            Device.getInstance().open(MSBExpertInterface.device.port);
            Device.getInstance().readVersion(true);
            Device.getInstance().readConfiguration();

            Thread statusThread = new Thread(this.statusThread);
            statusThread.Start();

            blinkTimer.Tick += new EventHandler(OnBlinkTimer);
            // 5,000,000 ticks of 100 ns is 0.5 s, so the send image alternates twice a second.
            blinkTimer.Interval = new TimeSpan(5000000);

            // From here on, configuration changes start and stop the save button's blinking.
            Device.getInstance().SystemConfigChanged += new EventHandler(OnSystemConfigurationChanged);
        }


        /// <summary>
        /// Runs on its own thread: each pass reads the version unless noConnectionCheck is set,
        /// then sleeps 500 ms.
        /// </summary>
        private void statusThread()
        {
            while (statusUpdateRunning)
            {
                if (!noConnectionCheck)
                {
                    Device.getInstance().readVersion(true);
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Keys without the "device_" prefix are ignored; an unknown "device_" key gets a "not
        /// supported" toast.
        /// </summary>
        void OnMainMenuSelection(object sender, Launcher.MenuEventArgs e)
        {
            //device operations
            if (e.selectedKey.StartsWith("device_"))
            {

                if (e.selectedKey == "device_reset_config")
                {
                    QuestionWindow dialog = new QuestionWindow();
                    dialog.Header = FindResource("RESETDEFAULT_TITLE") as string;
                    dialog.Content = FindResource("RESETDEFAULT_TEXT") as string;
                    // Translating (0,0) to itself yields (0,0), so absolutePoint is this control's
                    // top-left on screen, and the dialog is placed 160 units right of and below
                    // it.
                    var relativePoint = this.TranslatePoint(new Point(0, 0), this);
                    Point absolutePoint = this.PointToScreen(relativePoint);
                    dialog.Left = absolutePoint.X + 160;
                    dialog.Top = absolutePoint.Y + 160;
                    dialog.Owner = Window.GetWindow(this);
                    dialog.ShowDialog();

                    // On confirmation the default configuration is sent to the device at once,
                    // without a separate save.
                    if (dialog.WasOK)
                    {
                        Device.getInstance().resetConfiguration(true);
                        noConnectionCheck = true; //disable connection check so a serial lock is not overwritten by the send
                        Device.getInstance().sendConfiguration();
                        noConnectionCheck = false;
                    }
                
                }
                else if (e.selectedKey == "device_import")
                {
                    Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                    dlg.Title = FindResource("IMPORT_TITLE") as string;
                    dlg.InitialDirectory = MSBExpertInterface.userDataPath;
                    // Filter text is the localised description followed by " (*.ecf)|*.ecf", so
                    // only .ecf files are listed.
                    dlg.Filter =  FindResource("CONFIGFILE") as string + " (*.ecf)|*.ecf";

                    // Show open file dialog box
                    Nullable<bool> result = dlg.ShowDialog();                    

                    // ShowDialog returns a nullable bool; only true means a file was chosen, while
                    // false or null skips the import.
                    if (result == true)
                    {
                        try
                        {
                            // Open document
                            string filePath = dlg.FileName;
                            // Any exception from loading is turned into a failure toast and does
                            // not propagate.
                            Device.getInstance().loadSystemConfigFromFile(filePath);
                            MessageToast toast = new MessageToast(FindResource("IMPORT_CONFIG_SUCCESSFUL") as string, Window.GetWindow(this));
                            toast.Show();
                        }catch(Exception)
                        {
                            MessageToast toast = new MessageToast(FindResource("IMPORT_CONFIG_FAILED") as string, Window.GetWindow(this),true);
                            toast.Show();
                        }

                    }
                }
                else if (e.selectedKey == "device_export")
                {
                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.Title = FindResource("EXPORT_TITLE") as string;
                    dlg.InitialDirectory = MSBExpertInterface.userDataPath;
                    dlg.Filter = FindResource("CONFIGFILE") as string + " (*.ecf)|*.ecf";

                    // Show save file dialog box
                    Nullable<bool> result = dlg.ShowDialog();

                    if (result == true)
                    {
                        try
                        {
                            // Save document
                            string filePath = dlg.FileName;
                            Device.getInstance().saveSystemConfigToFile(filePath);
                            MessageToast toast = new MessageToast(FindResource("EXPORT_CONFIG_SUCCESSFUL") as string, Window.GetWindow(this));
                            toast.Show();
                        }
                        catch (Exception ex)
                        {
                            MessageToast toast = new MessageToast(FindResource("EXPORT_CONFIG_FAILED") as string, Window.GetWindow(this), true);
                            toast.Show();
                            // The failure toast is shown and the exception is then rethrown.
                            throw ex;
                        }

                    }

                }
                else
                {
                    MessageToast toast = new MessageToast(FindResource("FUNCTION_NOT_SUPPORTED") as string, Window.GetWindow(this),true);
                    toast.Show();
                }
            }
        
        }

        void OnWindowClosing(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only a transition to disconnected closes the frame; other state changes are ignored.
        /// </summary>
        void OnConnectionStateChanged(object sender, EventArgs e)
        {
            if (!Device.getInstance().connected())
            {
                Close();
            }
        }

        /// <summary>
        /// Starts blinking when the configuration differs from the device and the timer is not
        /// already running, otherwise stops it and restores the plain image.
        /// </summary>
        void OnSystemConfigurationChanged(object sender, EventArgs e)
        {

            if(Device.getInstance().isSystemConfigChanged())
            {
                if (blinkTimer.IsEnabled == false)
                {
                    // Setting blinkState to true and ticking once shows the "changed" image
                    // immediately instead of after the first 0.5 s interval.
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

        void OnBlinkTimer(object sender, EventArgs e)
        {
            // During hover the tick neither changes the image nor flips blinkState, so alternation
            // resumes from the same phase afterwards.
            if (blinkHighlightActive == false)
            {
                btnSend.Source = ResourceManager.getImageResource(blinkState ? "/res/send_changed.png" : "/res/send.png");
                blinkState = !blinkState;
            }
        }

        void OnSaveMouseEnter(object sender, MouseEventArgs e)
        {
            blinkHighlightActive = true; 
            btnSend.Source = ResourceManager.getImageResource("/res/send_highlighted.png");
        }

        void OnSaveMouseLeave(object sender, MouseEventArgs e)
        {
            // The plain image is restored even if the configuration is changed; the next timer
            // tick resumes blinking.
            btnSend.Source = ResourceManager.getImageResource("/res/send.png");
            blinkHighlightActive = false;
        }

        void OnSaveMouseUp(object sender, MouseButtonEventArgs e)
        {
            
            btnSend.Focus();
            // With a clash flagged, a hint dialog is shown and nothing is sent.
            if (MSBExpertInterface.msbClashDetected)
            {
                HintWindow hint = new HintWindow();
                hint.Header = this.FindResource("MSB_CLASH_DETECTED_TITLE") as string;
                hint.Content = this.FindResource("MSB_CLASH_DETECTED_TEXT") as string;
                hint.Owner = Window.GetWindow(this);
                hint.ShowDialog();
                return;
            }

            try
            {
                noConnectionCheck = true; //disable connection check so a serial lock is not overwritten by the send
                // A false result is turned into an exception so that both failure paths reach the
                // same toast and reset noConnectionCheck.
                if (!Device.getInstance().sendConfiguration())
                    throw new Exception("Error while sending");
                MessageToast toast = new MessageToast(FindResource("SEND_CONFIG_SUCCESSFUL") as string, Window.GetWindow(this));
                toast.Show();
                noConnectionCheck = false;
            }
            catch(Exception ex)
            {
                MessageToast toast = new MessageToast(FindResource("SEND_CONFIG_FAILED") as string,Window.GetWindow(this),true);
                toast.Show();
                
                noConnectionCheck = false;
            }
       
        }

        /// <summary>
        /// Updates the title label and sidebar, then shows the selected page's easy page, or its
        /// expert page only if expert mode is on and that expert page is the control already
        /// displayed.
        /// </summary>
        void onToolbarSelectionChanged(object sender, EventArgs e)
        {
            lblContent.Content = pages[toolbar.selectedIndex].getName();
            // Holds the type name of the currently displayed control, captured before any switch.
            String currentPage = "";
         
            if(scrollPanel.Content!=null)
            {
                currentPage = scrollPanel.Content.GetType().FullName;
            }

            if (pages[toolbar.selectedIndex] != null)
            {
                showSidebar(pages[toolbar.selectedIndex].getSidebar());
            }
            else
            {
                showSidebar(null);
            }

            // Pages without an expert page hide the mode switch, which also forces expertActive to
            // false.
            if (pages[toolbar.selectedIndex].getExpertPage() == null)
            {
                showExpertSwitch(null);
                switchTo(pages[toolbar.selectedIndex].getEasyPage());
            }
            else
            {
              
                if (expertActive)
                {
                    UserControl expertPage = pages[toolbar.selectedIndex].getExpertPage();
                    // Example: in expert mode on page A, selecting page B whose expert page has a
                    // different type shows B's easy page with the switch set to basic.
                    if (expertPage.GetType().FullName == currentPage)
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

        /// <summary>
        /// The label follows the hovered toolbar entry; -1 means nothing is hovered, so the label
        /// falls back to the selected entry.
        /// </summary>
        void onToolbarHighlightChanged(object sender, EventArgs e)
        {
            int hIndex = toolbar.highlightedIndex;
            if (hIndex == -1)
                hIndex = toolbar.selectedIndex;

            lblContent.Content = pages[hIndex].getName();
        }


        /// <summary>
        /// Toggles the mode for the selected page; the switch is only visible for pages whose
        /// expert page is not null.
        /// </summary>
        void onExpertClick(object sender, MouseButtonEventArgs e)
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
        /// A sidebar sets the column to its Width; null collapses the column to 0 but leaves the
        /// previous sidebar as content of switchScrollPanel.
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

        public void switchTo(UserControl page)
        {
            scrollPanel.Content = page;
            if (PageChanged != null)
            {
                var args = new PageSwitchEventArgs();
                args.page = page;
                PageChanged(this, args);
            }
        }

        public void switchTo(PageInterface page)
        {
            
        }


        /// <summary>
        /// null hides the label and both buttons; true or false shows the label and exactly one of
        /// btnEasy or btnExpert, and sets expertActive to match.
        /// </summary>
        public void showExpertSwitch(bool? state)
        {
            if (state == null)
            {
                lblExpert.Visibility = System.Windows.Visibility.Hidden;
                btnEasy.Visibility = System.Windows.Visibility.Hidden;
                btnExpert.Visibility = System.Windows.Visibility.Hidden;
                expertActive = false;
                this.Background = new SolidColorBrush(Color.FromRgb(255,255,255));
                scrollPanel.Background = this.Background;
            }
            else
            {
                if ((bool)state)
                {
                    lblExpert.Content = this.FindResource("MODE_EXPERT") as String;
                    lblExpert.Visibility = System.Windows.Visibility.Visible;
                    btnEasy.Visibility = System.Windows.Visibility.Hidden;
                    btnExpert.Visibility = System.Windows.Visibility.Visible;
                    expertActive = true;
                    this.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    scrollPanel.Background = this.Background;
                }
                else
                {
                    lblExpert.Content = this.FindResource("MODE_BASIC") as String;
                    lblExpert.Visibility = System.Windows.Visibility.Visible;
                    btnEasy.Visibility = System.Windows.Visibility.Visible;
                    btnExpert.Visibility = System.Windows.Visibility.Hidden;
                    expertActive = false;
                    this.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    scrollPanel.Background = this.Background;
                }
            }
        }

        /// <summary>
        /// The flag is cleared first so polling stops, and the device is closed right away without
        /// waiting for the queued removal.
        /// </summary>
        public void Close()
        {
            statusUpdateRunning = false;

            // The removal is queued with BeginInvoke so it runs on the UI thread whichever thread
            // calls Close; the timer is stopped only when the parent is a Grid.
            Dispatcher.BeginInvoke(new Action(delegate()
            { 
                 if (this.Parent is Grid) {
                     blinkTimer.Stop();
                     (this.Parent as Grid).Children.Remove(this);
                 }

            }), new object[] { });
              
            Device.getInstance().close();
        }

        

        
    }

    /// <summary>
    /// Payload of PageChanged: the control now shown in scrollPanel.
    /// </summary>
    public class PageSwitchEventArgs : EventArgs
    {
        public UserControl page;
    }
}
