/*
 * A page that reads the connected device's version, shows its name, hardware, software and serial
 * number, and lists the installable firmware versions found in folders under the launcher's app
 * directory. The constructor adds a restart menu entry and a connection-state handler, sends a
 * version request and reads the reply synchronously, fills the firmware-type combo box, starts a
 * 50 ms device-mode polling timer and builds the firmware list. Choosing install on a row asks for
 * confirmation, then stops polling and shows a FirmwareUpdate page for the chosen type folder and
 * version. Close detaches the handlers, stops the timer, removes the page from its parent Grid and
 * can dispose the device connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Launcher;
using Ixridor_Dispatcher.Communication.messages;
using System.Windows;
using Ixridor_Dispatcher.util;
using Ixridor_Dispatcher.component;
using System.Windows.Documents;
using System.Windows.Controls;
using System.IO;
using System.Windows.Threading;
using Ixridor_Dispatcher.Communication;

namespace Ixridor_Dispatcher.pages
{
	/// <summary>
	/// Interaktionslogik für FirmwareUpdateSelection.xaml
	/// </summary>
	public partial class FirmwareUpdateSelection : UserControl
	{
		/// <summary>
		/// Stays null when the version reply is missing or carries another ID, and is still passed
		/// to VersionHelper when the list is built.
		/// </summary>
		BootloaderVersionMessage deviceVersion;
		DispatcherTimer statusTimer = new DispatcherTimer();
		
		
		public FirmwareUpdateSelection()
		{
			this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorDispatcher.dict);

            //Hauptmenüerweiterung einbinden
            //---------------------------------
            IxridorDispatcher.launcher.addMainMenuItem("device_restart", (String)FindResource("MENU_RESTART_IXRIDOR"));
            IxridorDispatcher.launcher.MainMenuSelection += new EventHandler<Launcher.MenuEventArgs>(OnMainMenuSelection);
            //Verbindungsstatus 
            //---------------------------------
            IxridorDevice.getInstance().ConnectionStateChanged += new EventHandler(OnConnectionStateChange);

            // The reply is read right after the request and before the polling timer starts, so no
            // device-mode reply can arrive in between from this page.
            IxridorDevice.getInstance().sendMessage(BootloaderVersionMessage.GETVERSION);            

            Message msg = IxridorDevice.getInstance().readMessage();
            if (msg != null && msg.messageID == BootloaderVersionMessage.GETVERSION)
            {
                deviceVersion = new BootloaderVersionMessage(msg.data);
                device.Content = VersionHelper.getDeviceNameString(deviceVersion);
                hardware.Content = VersionHelper.getHardwareVersionString(deviceVersion);

                TextBlock text = new TextBlock();
                text.Inlines.Add(new Bold(new Run(VersionHelper.getSoftwareVersionString(deviceVersion) + ",   ")));
                text.Inlines.Add(new Run(VersionHelper.getSoftwareDateString(deviceVersion)));
                
                software.Content = text;
                serial.Content = VersionHelper.getDeviceSerialString(deviceVersion);

                // With no configured firmware types a single hidden entry pointing at the
                // "ixridor" folder is used, so the list below still has a type to read from.
                if (IxridorFirmwareTypes.isEmpty())
                {
                    // With no configured types the combo box and its label are hidden, but a
                    // default entry is still added and selected.
                    cmbFirmwareType.Visibility = Visibility.Hidden;
                    lblFirmwareType.Visibility = Visibility.Hidden;

                    IxridorFirmwareTypes.Item item = new IxridorFirmwareTypes.Item();
                    item.path = "ixridor";
                    cmbFirmwareType.Items.Add(item);
                    cmbFirmwareType.SelectedItem = item;
                }
                else
                {
                    foreach (IxridorFirmwareTypes.Item item in IxridorFirmwareTypes.getList())
                    {
                        // A type whose folder does not exist under app_dir is left out of the
                        // combo box.
                        if (Directory.Exists(Path.Combine(IxridorDispatcher.launcher.getData()["app_dir"], item.path)))
                        {
                            cmbFirmwareType.Items.Add(item);
                        }

                        // The preselected type is the one whose id equals option byte 7 of the
                        // device's version data.
                        if (item.id == deviceVersion.options[7])
                        {
                            cmbFirmwareType.SelectedItem = item;
                        }
                    }
                }
            }

            if (statusTimer != null)
            {
                statusTimer.Tick += new EventHandler(statusUpdateTimer);                
                // Once every 50 ms, statusUpdateTimer sends a device-mode request and reads one
                // reply.
                statusTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                statusTimer.Start();
            }

            cmbFirmwareType.SelectionChanged += new SelectionChangedEventHandler(OnChangeFirmwareType);
            // SelectedItem was set before this handler was attached, so the list for the
            // preselected type is filled here by calling it directly once.
            OnChangeFirmwareType(null, null);
		}


        /// <summary>
        /// Firmware-Typ ändern
        /// </summary>
        public void OnChangeFirmwareType(object sender, EventArgs e)
        {
            IxridorFirmwareTypes.Item selectedType = (IxridorFirmwareTypes.Item)cmbFirmwareType.SelectedItem;

            //Liste mit verfügbaren Firmware-Versionen aufbauen
            while (firmwareList.Children.Count > 1)
            {
                // The first child is kept; every later child is a row from an earlier fill, and
                // repeatedly removing index 1 clears them all.
                firmwareList.Children.RemoveAt(1);
            }

            if (selectedType != null
                && Directory.Exists(Path.Combine(IxridorDispatcher.launcher.getData()["app_dir"], selectedType.path)))
            {
                List<string> entries = new List<string>(Directory.EnumerateDirectories(Path.Combine(IxridorDispatcher.launcher.getData()["app_dir"], selectedType.path)));
                // Sorts newest version first; see VersionSort.Compare.
                entries.Sort(new VersionSort());

                string firmwareFileName = VersionHelper.getDeviceFirmwareFileString(deviceVersion);

                foreach (string entry in entries)
                {
                    // A version folder is listed only when it holds both firmware.info and the
                    // firmware file named for this device.
                    if (File.Exists(entry + @"\firmware.info") && File.Exists(entry + @"\" + firmwareFileName))
                    {                        
                        FirmwareInfoFile info = new FirmwareInfoFile(entry + @"\firmware.info");
                        FirmwareItem item = new FirmwareItem();
                        // The row's version is the folder's last path segment, for example
                        // "...\ixridor\1.2.3" gives "1.2.3".
                        item.Version = entry.Substring(entry.LastIndexOf(@"\") + 1);
                        item.Date = info.get("date", "---");
                        // The changelog is the info entry keyed by the launcher's locale, with a
                        // resource text as the fallback.
                        item.Changelog = info.get(IxridorDispatcher.launcher.getData()["locale"], (String)FindResource("UPDATE_NO_INFO"));
                        item.SelectionChanged += new EventHandler(OnFirmwareItemSelection);
                        item.Clicked += new EventHandler(OnFirmwareUpdateClicked);

                        firmwareList.Children.Add(item);
                    }
                }

                // Selects the first row, which is the highest version after sorting. Setting the
                // property raises no SelectionChanged, and no other row is selected yet.
                if (firmwareList.Children.Count > 1 && firmwareList.Children[1] is FirmwareItem)
                {
                    ((FirmwareItem)firmwareList.Children[1]).Selected = true;
                }
            }
        }

        private void statusUpdateTimer(Object sender, EventArgs e)
        {
            // The reply is read and discarded, which keeps requests and replies paired one to one.
            IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.GETDEVICEMODE);
            IxridorDevice.getInstance().readMessage();
        }

        /// <summary>
        /// Event-Handler für Änderungen des Verbindungsstatus
        /// </summary>
        private void OnConnectionStateChange(object sender, EventArgs e)
        {
            // Any change in the connection state closes the page and disposes the device
            // connection.
            this.Close(true);
        }

        /// <summary>
        /// Event-Handler für Update-Anzeige
        /// </summary>
        private void OnFirmwareUpdateClicked(object sender, EventArgs e)
        {
            QuestionWindow window = new QuestionWindow();
            // A point translated into the page's own coordinates stays at the origin, so p is the
            // page's top-left corner on screen. The dialog opens 160 units right of and below that
            // corner.
            Point tl = this.TranslatePoint(new Point(0, 0), this);
            Point p = this.PointToScreen(tl);
            window.Left = p.X + 160;
            window.Top = p.Y + 160;

            String version = ((FirmwareItem)sender).Version;

            window.Resources.MergedDictionaries.Add(IxridorDispatcher.dict);
            window.Header = (String)window.FindResource("CONFIRM_UPDATEFIRMWARE_TITLE");
            // "$VERSION$" in the resource text is replaced by the clicked row's version.
            window.Content = ((String)window.FindResource("CONFIRM_UPDATEFIRMWARE_TEXT")).Replace("$VERSION$",version);
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();

            if (window.WasOK)
            {
                if (statusTimer != null)
                {
                    // Polling stops here because this path shows the update page without calling
                    // Close. Nulling the timer makes a later Close skip it.
                    statusTimer.Stop();
                    statusTimer = null;
                }

                IxridorFirmwareTypes.Item selectedType = (IxridorFirmwareTypes.Item)cmbFirmwareType.SelectedItem;
                if(selectedType != null){
                    FirmwareUpdate page = new FirmwareUpdate(selectedType.path, version);
                    IxridorDispatcher.launcher.showPage(page, "");
                }
            } 
        }

        /// <summary>
        /// Event-Handler, falls ein anderer Eintrag in der Liste ausgewählt wurde
        /// </summary>
        private void OnFirmwareItemSelection(object sender, EventArgs e)
        {
            // Deselects every row except the sender, so only one row stays selected. Children that
            // are not FirmwareItem, such as the kept first child, are skipped.
            foreach (UIElement component in firmwareList.Children)
            {
                if (component != sender && component is FirmwareItem)
                {
                    ((FirmwareItem)component).Selected = false;
                }
            }
        }



        /// <summary>
        /// Event Handler for LauncherEvents Menüklick
        /// </summary>
        private void OnMainMenuSelection(object sender, MenuEventArgs e)
        {
            // Menu keys without the "device_" prefix are ignored here.
            if (e.selectedKey.StartsWith("device_"))
            {
                if (e.selectedKey == "device_restart")
                {
                    // Sends the start-application mode message, then closes the page together with
                    // the connection.
                    IxridorDevice.getInstance().sendMessage(BootloaderDeviceModeMessage.START_APPLICATION);
                    this.Close(true);
                }
                else
                {
                    // Any other "device_" key only shows an error-coloured toast.
                    MessageToast toast = new MessageToast("Diese Funktion ist noch nicht unterstützt", Window.GetWindow(this), true);
                    toast.Show();
                }
            }
        }


        /// <summary>
        /// Aufräumen
        /// </summary>
        public void Close(bool closeConnection = true)
        {
            // The handlers are detached before the connection is disposed at the end, so this page
            // no longer reacts to connection or menu events.
            IxridorDevice.getInstance().ConnectionStateChanged -= OnConnectionStateChange;

            if (IxridorDispatcher.launcher != null)
            {
                IxridorDispatcher.launcher.MainMenuSelection -= OnMainMenuSelection;
            }

            if (statusTimer != null)
            {
                // Nulling the timer lets repeated Close calls skip this step.
                statusTimer.Stop();
                statusTimer = null;
            }

            // The page removes itself only when its direct parent is a Grid.
            if (this.Parent is Grid)
            {
                ((Grid)this.Parent).Children.Remove(this);
            }

            if (closeConnection)
            {
                IxridorDevice.dispose(true);
            }
        }

        /// <summary>
        /// Version comparision
        /// </summary>
        private class VersionSort : IComparer<string>
        {
            /// <summary>
            /// Orders folder paths by their last segment in descending version order, so the newest
            /// sorts first. A name with more dot-separated parts sorts before one with fewer, so
            /// "1.2.3" comes before "1.10", and "1.10" comes before "1.9".
            /// </summary>
            public int Compare(string x, string y)
            {
                // Only the folder name counts; a path without a backslash is compared whole, since
                // LastIndexOf returns -1.
                x = x.Substring(x.LastIndexOf(@"\") + 1);
                y = y.Substring(y.LastIndexOf(@"\") + 1);
                string[] xp = x.Split('.');
                string[] yp = y.Split('.');

                if(xp.Count() != yp.Count()){
                    // Operands are reversed so that the larger part count sorts first.
                    return yp.Count().CompareTo(xp.Count());
                }

                if (xp.Count() == 0)
                {
                    return y.CompareTo(x);
                }

                for (int i = 0; i < xp.Count(); i++)
                {
                    // Numeric parts compare as numbers and rank before non-numeric parts, which
                    // compare as ordinal text.
                    int xn, yn;
                    bool xNum = int.TryParse(xp[i], out xn);
                    bool yNum = int.TryParse(yp[i], out yn);
                    int res;
                    // Operands are reversed for descending order, for example 10 against 9 puts
                    // "1.10" first. Two text parts compare ordinally and also reversed, so "1.rc"
                    // sorts before "1.beta".
                    if (xNum && yNum) res = yn.CompareTo(xn);
                    else if (xNum != yNum) res = xNum ? -1 : 1;
                    else res = string.CompareOrdinal(yp[i], xp[i]);
                    
                    if(res != 0){
                        return res;
                    }
                }

                // Only names with the same parts in every position are equal.
                return 0;
            }
        }
	}
}
