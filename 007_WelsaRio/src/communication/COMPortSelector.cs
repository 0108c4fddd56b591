/*
 * A combo box for choosing a serial port that normally shows a single item: the automatic entry or
 * the chosen port name. Opening the drop-down rebuilds the items from the detailed port list, with
 * labels from an optional comport.ini file. Picking an entry collapses the box back to that port's
 * name and raises PortChanged. The adding flag is raised around programmatic changes of Items so
 * that OnComportSelectionChanged ignores the selection events they cause.
 */
using System;
using WelsaRio.communication;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace WelsaRio.communication
{
	public class COMPortSelector : ComboBox
	{
		public EventHandler PortChanged;
		private Boolean adding = false;
		private Dictionary<String, String> comportDescription;
		private String bluetoothName = "";

		private String comport = "";

		/// <summary>
		/// Entries placed before the port list; setAutomatic puts exactly one there, and
		/// OnDropDownClosed reads its first element.
		/// </summary>
		private String[] autoadd = new String[] {  };

		public COMPortSelector() : this("automatisch") { }

		public COMPortSelector(String automaticString) : base() {
			this.SelectionChanged += new SelectionChangedEventHandler(OnComportSelectionChanged);
			setAutomatic(automaticString);
		}

		public void setAutomatic(String automaticString) {
			autoadd = new String[] { automaticString };
			this.Items.Clear();
			this.Items.Add(automaticString);
			this.SelectedIndex = 0;
		}

		public void setBluetooth(String bluetooth) {
			this.bluetoothName = bluetooth;
		}

		public void setComport(String port) {
			adding = true;
			this.Items.Clear();
			this.Items.Add(port);
			this.SelectedIndex = 0;
			comport = port;
			adding = false;
		}

		/// <summary>
		/// With a fixed port, returns it. In automatic mode, runs the detailed scan and returns the
		/// first device whose Description contains a fixed marker text, or "" when none matches.
		/// </summary>
		public String getSelectedComport() {
			String ret = "";
			if(comport == "") {
				COMPortInfo.DeviceList devices = COMPortInfo.getDetailedList();
				foreach(COMPortInfo.Device device in devices) {
					if(device.Description.Contains("MPX PC Interface")) {
						ret = device.Name;
						break;
					}
				}
			}
			else {
				ret = comport;
			}
			return ret;
		}

		/*
		 * internal events by changing
		 */
		protected override void OnDropDownOpened(EventArgs e) {
			Boolean addSeparator = false;
			adding = true;
			this.Items.Clear();
			if(autoadd.Length != 0) {
				foreach(String automatic in autoadd) {
					this.Items.Add(automatic);
				}
				addSeparator = true;
			}
			COMPortInfo.DeviceList list = COMPortInfo.getDetailedList();
			if(comportDescription==null) {
				comportDescription = new Dictionary<String, String>();
				// Read once per control. Each line is a port name, a space and a label, so "com3
				// Left box" maps key COM3 to "Left box". Lines without a space are ignored, and a
				// duplicate key throws into the catch, so later lines are not read.
				if(File.Exists("comport.ini")) {
					try {
						String[] descriptions = File.ReadAllLines("comport.ini");
						foreach(String description in descriptions) {
							int j = description.IndexOf(' ');
							if(j!=-1) {
								comportDescription.Add(description.Substring(0,j).ToUpper().Trim(), description.Substring(j).Trim());
							}
						}
					}
					catch {
						//schlimmstenfalls gibt es halt keine Beschriftung der Schnittstellen
					}
				}
			}
			// Labels overwrite Description on the Device objects themselves. With caching on these
			// are the cached objects, so the change carries into later lists.
			if(comportDescription.Count() > 0) {
				foreach(COMPortInfo.Device device in list) {
					if(comportDescription.ContainsKey(device.Name.ToUpper())) {
						device.Description = comportDescription[device.Name.ToUpper()];
					}
				}
			}
			foreach(COMPortInfo.Device device in list) {
				String des = device.Description;
				// A label of exactly HIDE leaves the port out of the menu.
				if(des=="HIDE") {
					continue;
				}
				// A Bluetooth name without an address is the marker COMPortInfo sets for the
				// literal address, so those ports are skipped. With both present, the label
				// becomes the configured prefix plus the looked-up device name.
				if(device.BluetoothName != null && device.BluetoothAdress == null) {
					continue;
				}
				if(device.BluetoothName != null && device.BluetoothAdress != null) {
					des = bluetoothName + device.BluetoothName;
				}
				// Cuts the label at its first '(' unless the label starts with it. For example,
				// "USB Serial (COM7)" becomes "USB Serial", and the item reads "COM7 (USB
				// Serial)".
				if(des.IndexOf('(') > 0) {
					des = des.Substring(0, des.IndexOf('('));
				}
				// The separator goes only before the first shown port, so it is absent when every
				// port is hidden.
				if(addSeparator) {
					this.Items.Add(new Separator());
					addSeparator = false;
				}
				this.Items.Add(device.Name + " (" + des.Trim() + ")");
			}
			adding = false;
		}

		protected override void OnDropDownClosed(EventArgs e) {
			// Items were cleared on opening, so closing without a pick leaves no selection; the
			// previous single item is restored from comport.
			if(this.SelectedItem == null) {
				adding = true;
				this.Items.Clear();
				if(comport == "") {
					this.Items.Add(autoadd[0]);
				}
				else {
					this.Items.Add(comport);
				}
				this.SelectedIndex = 0;
				adding = false;
			}
		}

		private void OnComportSelectionChanged(object sender, EventArgs e) {
			if(adding)
				return;

			if(this.SelectedItem != null) {
				String text = this.SelectedItem.ToString();
				// Index 0 is the automatic entry while the list is rebuilt; other index-0
				// selections come from programmatic changes made under adding.
				if(this.SelectedIndex == 0) {
					comport = "";
					if(this.PortChanged != null)
						this.PortChanged(this, new EventArgs());
				}
				else {
					// Only "name (label)" items are taken. The text is cut at '(' to recover the
					// port name, and the box is collapsed to that name before PortChanged fires.
					if(text.IndexOf('(') > 0) {
						adding = true;
						this.Items.Clear();
						text = text.Substring(0, text.IndexOf('('));
						comport = text.Trim();
						this.Items.Add(text.Trim());
						this.SelectedIndex = 0;
						adding = false;
						if(this.PortChanged != null)
							this.PortChanged(this, new EventArgs());
					}
				}
			}
		}
	}
}
