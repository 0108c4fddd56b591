/*
 * Lists the machine's serial ports in two ways. The fast way takes the port names the system
 * reports. The slow way runs a WMI query over Plug and Play entities and adds captions,
 * manufacturers and Bluetooth details. When Cache is on, the detailed list is kept in a static
 * field and checked against the fast list on each call: any new port name triggers a full reload,
 * and names that have gone are removed in place. Both lists are sorted by port number through
 * PortComparer. PortEqualityComparer matches devices by Name alone for the set differences.
 */
using System;
using System.Management;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.IO;

namespace WelsaRio.communication
{

	class COMPortInfo
	{
		/// <summary>
		/// Backs Cache; while false, getDetailedList runs the full query on every call and leaves
		/// cachingDeviceList untouched.
		/// </summary>
		private static Boolean caching = false;

		/// <summary> Caches the list of the discovered ports. 
		/// If false the method will be reevaluted every time getting called </summary>
		public static Boolean Cache {
			get {
				return caching;
			}
			set {
				caching = value;
			}
		}

		/// <summary>
		/// Holds the detailed list between calls when caching is on and stays null until the first
		/// cached call. Callers get this same instance until a reload replaces it, so in-place
		/// removals and edits show up in lists they already hold.
		/// </summary>
		private static DeviceList cachingDeviceList;

		private COMPortInfo()
		{ }

		/// <summary>
		/// quick but inaccurate
		/// </summary>
		/// <returns></returns>
		public static DeviceList getQuickList() {
			DeviceList res = new DeviceList();
			// Only names are known here, so Description and Manufacturer are set to empty strings
			// and are never null in this list.
			String[] comportnames = System.IO.Ports.SerialPort.GetPortNames();
			foreach(String comport in comportnames) {
				Device device = new Device();
				device.Name = comport;
				device.Description = "";
				device.Manufacturer = "";
				res.Add(device);
			}
			res.Sort(new PortComparer());
			return res;
		}

		/// <summary>
		/// takes more time
		/// </summary>
		/// <returns></returns>
		public static DeviceList getDetailedList() {
			DeviceList newDevices = null;
			if(!caching) {
				newDevices = getDetailedListInternal();
			}
			else {
				if(cachingDeviceList == null) {
					cachingDeviceList = getDetailedListInternal();
				}
				else {
					//Überprüfen der Ports auf neue...
					DeviceList quickList = getQuickList();
					// These are set differences by Name: ports present now but not cached, and
					// cached ports no longer present. For example, a cache of COM1 and COM3
					// against a quick list of COM1 and COM4 gives COM4 to update and COM3 to
					// remove.
					IEnumerable<Device> updateDevices = quickList.Except(cachingDeviceList, new PortEqualityComparer());
					IEnumerable<Device> removeDevices = cachingDeviceList.Except(quickList, new PortEqualityComparer());
					
					// Any new port reloads the whole detailed list, because only the slow query
					// supplies its details. The removal pass below then runs on the reloaded list.
					if(updateDevices.Count() != 0) {
						cachingDeviceList = getDetailedListInternal();
					}
					if(removeDevices.Count() != 0) {
						// Names are collected first because removeDevices lazily enumerates the
						// cached list, which must not change during enumeration. The inner break
						// stops iterating right after each Remove for the same reason.
						List<string> removeNames = new List<string>();
						foreach(Device device in removeDevices) {
							removeNames.Add(device.Name);
						}
						foreach(string removeName in removeNames) {
							foreach(Device device in cachingDeviceList) {
								if(device.Name == removeName) {
									cachingDeviceList.Remove(device);
									break;
								}
							}
						}
					}
				}
				newDevices = cachingDeviceList;
			}
			return newDevices;
		}

		private static DeviceList getDetailedListInternal() {
			// Waits one second before querying, so every uncached detailed call takes at least
			// that long.
			System.Threading.Thread.Sleep(1000);
			var ret = new DeviceList();
			ConnectionOptions opt = ProcessConnection.ProcessConnectionOptions();
			ManagementScope scope = ProcessConnection.ConnectionScope(
				Environment.MachineName,
				opt,
				@"\root\CIMV2"
			);

			// Asks WMI for entities in one fixed device class that have no configuration error.
			// Entries whose Caption lacks "(COM" are skipped below.
			var searcher = new ManagementObjectSearcher(
				scope,
				new ObjectQuery("SELECT Caption, DeviceID, Manufacturer FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0 AND ClassGuid = \"{4d36e978-e325-11ce-bfc1-08002be10318}\""));

			using(searcher) {
				String caption = null;
				foreach(ManagementObject obj in searcher.Get()) {
					try {
						if(obj == null) {
							continue;
						}
						var captionObj = obj["Caption"];
						if(captionObj == null) {
							continue;
						}
						caption = captionObj.ToString();
						if(!caption.Contains("(COM")) {
							continue;
						}

						// Takes the text from the last "(COM" and drops the parentheses. For
						// example, caption "USB Serial Device (COM7)" gives Name "COM7", while
						// Description keeps the full caption.
						var name = caption.Substring(caption.LastIndexOf("(COM")).Replace("(", string.Empty).Replace(")", string.Empty);
						var device = new Device();
						device.Name = name;
						device.Description = caption;
						try {
							var deviceIDObject = obj["DeviceID"];
							if(deviceIDObject != null) {
								string deviceid = deviceIDObject.ToString();
								if(deviceid.StartsWith("BTHENUM\\")) {
									// For Bluetooth-enumerated ports, the address is the DeviceID
									// text after the last '&' up to the first '_'.
									String bluetoothAdress = deviceid.Substring(deviceid.LastIndexOf('&') + 1);
									bluetoothAdress = bluetoothAdress.Substring(0, bluetoothAdress.IndexOf('_'));
									// Any other address gets a second query for the caption of the
									// entity whose DeviceID starts with BTHENUM\DEV_ plus that
									// address, taking the first match. If nothing matches or the
									// query fails, BluetoothName stays null but the address is
									// still stored. The literal case gets only the marker
									// BluetoothName and no address, and COMPortSelector hides such
									// ports.
									if(bluetoothAdress != "000000000000") {
										string bluetoothName = null;
										try {
											ObjectQuery adrQuery = new ObjectQuery("SELECT Caption FROM Win32_PnPEntity WHERE DeviceID LIKE 'BTHENUM\\\\DEV_" + bluetoothAdress + "%'");
											ManagementObjectSearcher adrSearcher = new ManagementObjectSearcher(scope, adrQuery);
											foreach(ManagementObject adress in adrSearcher.Get()) {
												bluetoothName = (string)adress["Caption"];
												break;
											}
										}
										catch(Exception) { }
										device.BluetoothName = bluetoothName;
										device.BluetoothAdress = bluetoothAdress;
									}
									else {
										device.BluetoothName = "incomming";
									}
								}
							}
						}
						catch(Exception) { }
						try {
							var manufacturerObject = obj["Manufacturer"];
							if(manufacturerObject != null) {
								device.Manufacturer = manufacturerObject.ToString();
							}
						}
						catch { }
						// Each property read has its own catch, so a failed Bluetooth or
						// manufacturer lookup only leaves that field unset. The outer catch drops
						// the whole entry.
						ret.Add(device);
					}
					catch { }
				}
			}
			ret.Sort(new PortComparer());
			return ret;
		}

		internal class ProcessConnection {

			public static ConnectionOptions ProcessConnectionOptions() {
				return new System.Management.ConnectionOptions
				{
					Impersonation = System.Management.ImpersonationLevel.Impersonate,
					Authentication = System.Management.AuthenticationLevel.Default,
					EnablePrivileges = true
				};
			}

			public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path) {
				ManagementScope connectScope = new ManagementScope();
				// Builds \\machine plus the given namespace path and connects at once, so
				// connection failures surface from this call rather than from the first query.
				connectScope.Path = new ManagementPath(@"\\" + machineName + path);
				connectScope.Options = options;
				connectScope.Connect();
				return connectScope;
			}
		}

		public class PortComparer : IComparer<Device>
		{
			/// <summary>
			/// Orders by the integer after the first three characters of Name, so COM2 sorts before
			/// COM10, which plain string order would reverse. Convert.ToInt32 throws if the rest of
			/// the name is not a number.
			/// </summary>
			public int Compare(Device x, Device y) {
				//COMxy abschneiden und nur die Zahlen verwenden...
				var a = x.Name.Substring(3);
				var b = y.Name.Substring(3);

				return Convert.ToInt32(a).CompareTo(Convert.ToInt32(b));
			}
		}

		public class PortEqualityComparer : IEqualityComparer<Device>
		{
			public bool Equals(Device x, Device y) {
				// Equality and hash both use Name only, as Except needs the two to agree.
				return x.Name == y.Name;
			}

			public int GetHashCode(Device obj) {
				return obj.Name.GetHashCode();
			}
		}

		public class Device
		{
			public string Name { get; set; }
			public string Description { get; set; }
			public string BluetoothName { get; set; }
			public string BluetoothAdress { get; set; }
			public string Manufacturer { get; set; }
		}

		public class DeviceList : List<Device>
		{
			public DeviceList() : base() {
			}
		}
	}
}
