/*
 * Provides the firmware update and device information pages of the sensor application.
 * FirmwareUpdateSelection lists firmware files from the application's "Sensor" folder that match
 * the connected device type. On a confirmed click it stops the shared status loop through
 * CurrentSensorInterface flags, then switches the window to FirmwareUpdate. FirmwareUpdate flashes
 * the chosen file on a worker thread and marshals progress and result messages to the UI
 * dispatcher. InformationEasy fills in version and type once the device singleton reports them,
 * and the two page classes expose these controls as easy pages with no expert page or sidebar.
 */
using System;

namespace CurrentSensor.pages.firmwareupdate {
    
    
    public partial class FirmwareUpdate : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Shows the device type, its current version and the target version, then starts a new
        /// Thread with updateFile as its parameter, so flashing never runs on the UI thread.
        /// </summary>
        public FirmwareUpdate(string toVersion, string updateFile) {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CurrentSensorInterface.dict);
            this.device.Content = CurrentSensor.util.StringResource.getResourceString(("DEVICETYPE_" 
                            + CurrentSensor.communication.Device.getInstance().type.ToUpper()));
            this.software.Content = CurrentSensor.communication.Device.getInstance().version;
            this.newsoftware.Content = toVersion;
            System.Threading.Thread updater = new System.Threading.Thread(this.firmwareUpdate);
            updater.Start(updateFile);
        }
        
        /// <summary>
        /// Runs on the worker thread, where data is the file path passed to Start. The steps run in
        /// a fixed order: jump to the bootloader, pause 300 ms, transfer the file, pause again,
        /// then send "x". Success and failure each end with a toast and disposal of the device
        /// singleton.
        /// </summary>
        public void firmwareUpdate(object data) {
            try {
                // Subscribes before the transfer starts so every progress event reaches the bar.
                CurrentSensor.communication.Device.getInstance().FirmwareUpdate += this.OnFirmwareUpdateProgress;
                CurrentSensor.communication.Device.getInstance().sendCommandJumpToBootloader();
                System.Threading.Thread.Sleep(300);
                CurrentSensor.communication.Device.getInstance().updateFirmware(data.ToString());
                System.Threading.Thread.Sleep(300);
                CurrentSensor.communication.Device.getInstance().sendString("x");
                // FindResource and Window.GetWindow touch WPF objects owned by the UI thread, so
                // the toast is built inside BeginInvoke rather than on this worker.
                this.Dispatcher.BeginInvoke(new System.Action(()=> {
                            CurrentSensor.component.MessageToast toast = new CurrentSensor.component.MessageToast((string)this.FindResource("UPDATE_FINISHED"), System.Windows.Window.GetWindow(this), false);
                            toast.Show();
                            System.Threading.Thread.Sleep(1500);
                            CurrentSensor.communication.Device.dispose();
                        }));
            }
            catch (System.Exception e) {
                // Logs the exception, then shows a toast whose third argument is true here and
                // false on success, and disposes the device in the same way.
                CurrentSensor.util.ErrorLogger.write(e, "Error while updating the sensor firmware");
                this.Dispatcher.BeginInvoke(new System.Action(()=> {
                            CurrentSensor.component.MessageToast toast = new CurrentSensor.component.MessageToast((string)this.FindResource("UPDATE_FAILED"), System.Windows.Window.GetWindow(this), true);
                            toast.Show();
                            System.Threading.Thread.Sleep(1500);
                            CurrentSensor.communication.Device.dispose();
                        }));
            }
        }
        
        /// <summary>
        /// Ignores the event arguments and reads the current value from the device singleton on the
        /// UI thread, because the event may be raised from another thread.
        /// </summary>
        public void OnFirmwareUpdateProgress(object sender, System.EventArgs args) {
            this.Dispatcher.BeginInvoke(new System.Action(()=> {
                        this.progress.Value = CurrentSensor.communication.Device.getInstance().firmwareUpdateProgress;
                    }));
        }
    }
}

namespace CurrentSensor.pages.firmwareupdate
{
    using System;
    
    /// <summary>
    /// Exposes only an easy page; getExpertPage and getSidebar return null.
    /// </summary>
    public class FirmwareUpdatePage : PageInterface
    {
        
        private FirmwareUpdateSelection easy;
        
        public FirmwareUpdatePage()
        {
            ;
        }
        public System.String getName()
        {
            return CurrentSensor.util.StringResource.getResourceString("PAGE_FIRMWAREUPDATE");
        }
        public System.Windows.Controls.UserControl getEasyPage()
        {
            // Creates the selection control on first request and returns the same instance
            // afterwards.
            if (easy == null)
            {
                easy = new FirmwareUpdateSelection();
            }
            return easy;
        }
        public System.Windows.Controls.UserControl getExpertPage()
        {
            return null;
        }
        public System.Windows.Controls.UserControl getSidebar()
        {
            return null;
        }
    }
}
namespace CurrentSensor.pages.firmwareupdate {
    
    
    public partial class FirmwareUpdateSelection : System.Windows.Controls.UserControl {
        
        public FirmwareUpdateSelection() {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CurrentSensorInterface.dict);
            // Device type and version are shown only when the version starts with "0.0"; otherwise
            // the info block is collapsed. The null check stops StartsWith from throwing before a
            // version is known.
            if ((CurrentSensor.communication.Device.getInstance().version != null) 
                        && CurrentSensor.communication.Device.getInstance().version.StartsWith("0.0")) {
                this.device.Content = CurrentSensor.util.StringResource.getResourceString(("DEVICETYPE_" 
                                + CurrentSensor.communication.Device.getInstance().type.ToUpper()));
                this.bootloader.Content = CurrentSensor.communication.Device.getInstance().version;
            }
            else {
                this.deviceinfo.Visibility = System.Windows.Visibility.Collapsed;
            }
            // A missing "app_dir" key or folder throws inside this block and is swallowed by the
            // empty catch, leaving the list empty.
            try {
                System.Collections.Generic.Dictionary<string, string> paths = CurrentSensorInterface.launcher.getData();
                System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>(System.IO.Directory.EnumerateFiles(System.IO.Path.Combine(paths["app_dir"], "Sensor")));
                // Sorting and then reversing puts the paths in descending string order, so the
                // first child added is the highest by string comparison.
                files.Sort();
                files.Reverse();
                foreach (string file in files) {
                    string name = System.IO.Path.GetFileName(file);
                    // Chooses the file name prefix: "cellsensor" for cell devices, "currentsensor"
                    // for all others.
                    string type = "currentsensor";
                    if (CurrentSensor.communication.Device.getInstance().type == "cell") {
                        type = "cellsensor";
                    }
                    if ((name.ToLower().StartsWith(type) && name.ToLower().EndsWith(".spc"))) {
                        FirmwareItem item = new FirmwareItem();
                        // Matching uses the lowercased name, but the version is cut from the
                        // original name. For example, "CurrentSensor1v2.spc" drops 13 characters
                        // to give "1v2.spc", becomes "1.2.spc", then loses the 4-character
                        // extension to give "1.2".
                        string version = name.Substring(type.Length).Replace('v', '.');
                        version = version.Substring(0, (version.Length - ".spc".Length));
                        item.Version = version;
                        item.Filename = name;
                        item.SelectionChanged += this.OnFirmwareItemSelection;
                        item.Clicked += this.OnFirmwareUpdateClicked;
                        this.firmwareList.Children.Add(item);
                    }
                }
                // Preselects the first listed file.
                if ((this.firmwareList.Children.Count > 0)) {
                    ((FirmwareItem)(this.firmwareList.Children[0])).Selected = true;
                }
            }
            catch {
            }
        }
        
        /// <summary>
        /// Opens a modal confirmation dialog placed 160 px right of and below the window's top-left
        /// screen corner.
        /// </summary>
        private void OnFirmwareUpdateClicked(object sender, System.EventArgs e) {
            CurrentSensor.component.QuestionWindow window = new CurrentSensor.component.QuestionWindow();
            System.Windows.Point relativePoint = System.Windows.Window.GetWindow(this).PointToScreen(new System.Windows.Point(0, 0));
            window.Left = (relativePoint.X + 160);
            window.Top = (relativePoint.Y + 160);
            string version = ((FirmwareItem)(sender)).Version;
            window.Header = (string)this.FindResource("UPDATE_CONFIRM_TITLE");
            // Substitutes the chosen version for the $VERSION$ placeholder in the localized text.
            window.Content = ((string)this.FindResource("UPDATE_CONFIRM_TEXT")).Replace("$VERSION$", version);
            window.Owner = System.Windows.Window.GetWindow(this);
            window.ShowDialog();
            // After OK, the status loop is told to stop. The UI thread then polls every 100 ms
            // until statusUpdateEnded becomes true, so that loop has finished before the update
            // page starts using the device.
            if (window.WasOK) {
                this.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                CurrentSensorInterface.statusUpdateRunning = false;
                while ((CurrentSensorInterface.statusUpdateEnded == false)) {
                    System.Threading.Thread.Sleep(100);
                }
                string file = System.IO.Path.Combine(System.IO.Path.Combine(CurrentSensorInterface.launcher.getData()["app_dir"], "Sensor"), ((FirmwareItem)(sender)).Filename);
                FirmwareUpdate page = new FirmwareUpdate(((FirmwareItem)(sender)).Version, file);
                CurrentSensorInterface.window.switchTo(page);
            }
        }
        
        /// <summary>
        /// Keeps a single selection by clearing every other item; this relies on all children of
        /// firmwareList being FirmwareItem.
        /// </summary>
        private void OnFirmwareItemSelection(object sender, System.EventArgs e) {
            foreach (System.Windows.UIElement item in this.firmwareList.Children) {
                if ((item != sender)) {
                    ((FirmwareItem)(item)).Selected = false;
                }
            }
        }
    }
}
namespace CurrentSensor.pages.information {
    
    
    public partial class InformationEasy : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Shows the placeholder "unbekannt" until the device reports its version, then waits for
        /// that event.
        /// </summary>
        public InformationEasy() {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CurrentSensorInterface.dict);
            this.device.Content = "unbekannt";
            this.software.Content = "unbekannt";
            CurrentSensor.communication.Device.getInstance().VersionInformationAvailable += this.OnVersionInformationAvailable;
        }
        
        private void OnVersionInformationAvailable(object sender, System.EventArgs e) {
            // Unsubscribes on the first event, so the labels are filled once per control.
            CurrentSensor.communication.Device.getInstance().VersionInformationAvailable -= this.OnVersionInformationAvailable;
            this.Dispatcher.BeginInvoke(new System.Action(()=> {
                        this.software.Content = CurrentSensor.communication.Device.getInstance().version;
                        this.device.Content = CurrentSensor.util.StringResource.getResourceString(("DEVICETYPE_" 
                                        + CurrentSensor.communication.Device.getInstance().type.ToUpper()));
                        // Cell-type devices get their own product image; all other types keep the
                        // default one.
                        if ((CurrentSensor.communication.Device.getInstance().type == "cell")) {
                            this.image.Source = CurrentSensor.util.UITool.getImageResource("res/lipo-saver-6S.jpg");
                        }
                    }));
        }
    }
}
namespace CurrentSensor.pages.information
{
    using System;
    
    /// <summary>
    /// The InformationEasy control is created eagerly in the constructor. The page switcher is kept
    /// in a static field, so the most recently constructed instance sets the value seen by all code
    /// that reads it.
    /// </summary>
    public class InformationPage : PageInterface
    {
        
        public static PageSwitchInterface pageSwitch;
        
        private InformationEasy easy;
        
        public InformationPage(PageSwitchInterface pageSwitch)
        {
            InformationPage.pageSwitch = pageSwitch;
            easy = new InformationEasy();
        }
        public System.String getName()
        {
            return CurrentSensor.util.StringResource.getResourceString("PAGE_INFO");
        }
        public System.Windows.Controls.UserControl getEasyPage()
        {
            return easy;
        }
        public System.Windows.Controls.UserControl getExpertPage()
        {
            return null;
        }
        public System.Windows.Controls.UserControl getSidebar()
        {
            return null;
        }
    }
}
