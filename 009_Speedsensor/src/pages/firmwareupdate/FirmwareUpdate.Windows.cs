/*
 * Lets the user pick a sensor firmware file and install it while a progress bar shows the
 * transfer. FirmwareUpdateSelection lists files named speedsensor*.spc from the launcher's
 * app_dir/Sensor folder as FirmwareItem rows and keeps one row selected. A row's install button
 * asks for confirmation, stops the status polling and switches the window to FirmwareUpdate.
 * FirmwareUpdate runs the device sequence on its own thread and sends progress and the final
 * message back through the Dispatcher. FirmwareUpdatePage creates the selection page on first
 * request.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using Speedsensor.util;
using Speedsensor.communication;
using Speedsensor.component;
using System.Windows.Resources;
using System.IO;

namespace Speedsensor.pages.firmwareupdate {
    public partial class FirmwareItem: UserControl {
		/// <summary>
		/// Alpha 0, so an unselected row shows whatever is behind it.
		/// </summary>
		private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb (0x00, 0x00, 0x00, 0x00));
		private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb (0xFF, 0xFF, 0xB4, 0x23));
    	
		public FirmwareItem () {
			InitializeComponent ();
			
			this.Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);
		}
		
		public string Version {
			get { return version.Content.ToString(); }
			set { version.Content = value; }
		}
		public string Filename {
			get { return filename.Content.ToString(); }
			set { filename.Content = value; }
		}
    	
		private bool selected = false;
		/// <summary>
		/// A selected row is highlighted and shows its install button, and the filename shrinks to
		/// one grid column while that button is visible.
		/// </summary>
		public bool Selected {
			get { return selected; }
			set {
				selected = value;
				
				this.Background = value ? highlighted : opaque;
				install.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
				Grid.SetColumnSpan(filename, value ? 1 : 2);
			}
		}

		private void OnMouseEnter (object sender, MouseEventArgs e) {
		    this.Background = highlighted;
		}
		
		/// <summary>
		/// Leaving keeps the highlight only on the selected row.
		/// </summary>
		private void OnMouseLeave (object sender, MouseEventArgs e) {
			this.Background = Selected ? highlighted : opaque;
		}
		
		/// <summary>
		/// Only a click raises SelectionChanged, and the list's handler then deselects every other
		/// row.
		/// </summary>
		private void OnMouseDown(object sender, MouseButtonEventArgs e) {
			Selected = true;
			this.Background = highlighted;
			if (SelectionChanged != null) {
				SelectionChanged(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// This item is passed as sender, so the handler can read its Version and Filename.
		/// </summary>
		private void OnInstallClicked (object sender, RoutedEventArgs e) {
		    if (Clicked != null) {
				Clicked(this, EventArgs.Empty);
			}
		}
		
		public event EventHandler Clicked;
		
		public event EventHandler SelectionChanged;
    }
    
    public partial class FirmwareUpdate: UserControl {
		/// <summary>
		/// The update starts as soon as the page is built, and updateFile goes to the thread as its
		/// argument.
		/// </summary>
		public FirmwareUpdate (string toVersion, string updateFile) {
			InitializeComponent ();
			
			this.Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);
			
			device.Content = "True Airspeed Sensor";
			software.Content = Device.getInstance().version;
			newsoftware.Content = toVersion;
			
			Thread t = new Thread(new ParameterizedThreadStart(firmwareUpdate));
			t.Start(updateFile);
		}

		/// <summary>
		/// Order matters: subscribe to progress, jump to the bootloader, wait 300 ms, transfer the
		/// file, wait 300 ms, then send "x". Success and failure both end by showing a toast and
		/// disposing the Device.
		/// </summary>
		public void firmwareUpdate (object data) {
			try {
				Device.getInstance().FirmwareUpdate += OnFirmwareUpdateProgress;
				
				Device.getInstance().sendCommandJumpToBootloader();
				Thread.Sleep(300);
				
				Device.getInstance().updateFirmware(data.ToString());
				
				Thread.Sleep(300);
				
				Device.getInstance().sendString ("x");
				
				// This runs on the worker thread, so the toast is created through the Dispatcher;
				// the 1500 ms sleep runs on the UI thread before Device.dispose.
				this.Dispatcher.BeginInvoke(new Action(() => {
                    MessageToast toast = new MessageToast((string)FindResource("UPDATE_FINISHED"), Window.GetWindow(this), false);
                    toast.Show();
					
					Thread.Sleep(1500);

					Device.dispose();
                }));
			} catch (Exception ex) {
				ErrorLogger.write (ex, "Error while updating the sensor firmware");

            	this.Dispatcher.BeginInvoke(new Action(() => {
                    MessageToast toast = new MessageToast((string)FindResource("UPDATE_FAILED"), Window.GetWindow(this), true);
                    toast.Show();

					Thread.Sleep(1500);

					Device.dispose();
                }));
			}
		}
		
		/// <summary>
		/// Ignores the event args and reads the current progress from the Device, assigning it on
		/// the UI thread.
		/// </summary>
		public void OnFirmwareUpdateProgress (object sender, EventArgs args) {
			this.Dispatcher.BeginInvoke(new Action(() => {
                progress.Value = Device.getInstance().firmwareUpdateProgress;
            }));
		}
    }

    public partial class FirmwareUpdateSelection: UserControl {
		public FirmwareUpdateSelection () {
			InitializeComponent ();
			
			this.Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);
			
			// A version starting with "0.0" is shown as the bootloader version; otherwise the
			// whole info block is collapsed.
			if (Device.getInstance().version != null && Device.getInstance().version.StartsWith("0.0")) {
				device.Content = "True Airspeed Sensor";
				bootloader.Content = Device.getInstance().version;
			} else {
				deviceinfo.Visibility = Visibility.Collapsed;
			}
			
			// add firmwares into the list
			try {
				// A missing key or folder is swallowed by the empty catch below, which leaves the
				// list empty or partly filled.
				Dictionary<String, String> data = SpeedsensorInterface.launcher.getData();
				string firmwarepath = Path.Combine(data["app_dir"], "Sensor");
				
				List<string> files = new List<string> (Directory.EnumerateFiles(firmwarepath));
				// Sort then Reverse gives descending order, so speedsensor1v2.spc lists before
				// speedsensor1v1.spc and becomes the preselected row.
				files.Sort();
				files.Reverse();

				foreach (string name in files) {
					string basename = Path.GetFileName(name);
					if (basename.ToLower().StartsWith("speedsensor") &&
						basename.ToLower().EndsWith(".spc")) {
						
						FirmwareItem item = new FirmwareItem();
						
						// Example: "SpeedSensor1v2.spc" loses its 11-character prefix to give
						// "1v2.spc", then lowercase 'v' becomes '.' to give "1.2.spc", then the
						// 4-character suffix is cut to give "1.2".
						string version = basename.Substring("speedsensor".Length).Replace('v', '.');
						version = version.Substring(0, version.Length - ".spc".Length);
						
						item.Version = version;
						item.Filename = basename;
						item.SelectionChanged += OnFirmwareItemSelection;
						item.Clicked += OnFirmwareUpdateClicked;
						
						firmwareList.Children.Add (item);
					}
				}
				
				// Setting Selected directly does not raise SelectionChanged.
				if (firmwareList.Children.Count > 0) {
					((FirmwareItem)firmwareList.Children[0]).Selected = true;
				}
			} catch {}
			
		}


		private void OnFirmwareUpdateClicked(object sender, EventArgs e) {
			QuestionWindow window = new QuestionWindow ();
			
			Point pos = Window.GetWindow (this).PointToScreen(new Point (0, 0));
			// Places the dialog 160 px right of and below the window's top-left screen corner;
			// ShowDialog blocks until it closes.
			window.Left = pos.X + 160;
			window.Top = pos.Y + 160;
			
			string version = ((FirmwareItem)sender).Version;
			window.Header = (string)FindResource("UPDATE_CONFIRM_TITLE");
			window.Content = ((string)FindResource("UPDATE_CONFIRM_TEXT")).Replace("$VERSION$", version);
			window.Owner = System.Windows.Window.GetWindow(this);
			window.ShowDialog();
			
			if (window.WasOK) {
				this.Background = new SolidColorBrush(Colors.Red);
                // Stops the status loop, then polls every 100 ms on the UI thread until the loop
                // reports it has ended.
                SpeedsensorInterface.statusUpdateRunning = false;

                // wait until last status update is completed until leaving this page
                while (!SpeedsensorInterface.statusUpdateEnded) {
                    System.Threading.Thread.Sleep(100);
                }
                
				Dictionary<String, String> data = SpeedsensorInterface.launcher.getData();
				string firmwarepath = Path.Combine(data["app_dir"], "Sensor");
				// Rebuilds the full path from the same folder the list was read from.
				string updatefile = Path.Combine(firmwarepath, ((FirmwareItem)sender).Filename);
				
				FirmwareUpdate update = new FirmwareUpdate(((FirmwareItem)sender).Version, updatefile);
				SpeedsensorInterface.window.switchTo(update);
			}
		}

		/// <summary>
		/// The sender has already selected itself, so every other row is cleared.
		/// </summary>
		private void OnFirmwareItemSelection(object sender, EventArgs e) {
			foreach (UIElement component in firmwareList.Children) {
				if (component != sender) {
					((FirmwareItem)component).Selected = false;
				}
			}
		}
    }

    public class FirmwareUpdatePage: PageInterface {
    	private FirmwareUpdateSelection easy;
    	
		public string getName(){
			return StringResource.getResourceString ("PAGE_FIRMWAREUPDATE");
		}
		
		/// <summary>
		/// Created once and then reused, so the file list reflects the folder contents at first
		/// display.
		/// </summary>
		public UserControl getEasyPage () {
            if (easy == null) {
            	easy = new FirmwareUpdateSelection ();
            }
            return easy;
		}
		public UserControl getExpertPage () {return null;}
		public UserControl getSidebar () {return null;}
    }
}
