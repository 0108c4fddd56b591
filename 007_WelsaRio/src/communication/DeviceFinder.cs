/*
 * Probes one serial port on a background thread for a connected device, cycling through the
 * BAUDRATE values until stopSearch is called. Each round opens the port at 8 data bits, no parity,
 * one stop bit and no handshake, writes "v", collects up to 100 reply bytes and matches the ASCII
 * text against known reply forms. Results go out through searchEvent as DEVICE_FOUND, NO_DEVICE or
 * COMPORT_BUSY, raised on the search thread. A DEVICE_FOUND event carries the still-open
 * SerialPort; a handler that sets serialport to null keeps the port, otherwise it is closed after
 * the event. TASK_END is raised once the loop ends.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Threading;
using System.Collections.Generic;
using System.IO.Ports;

namespace WelsaRio.communication
{
	/// <summary>
	/// Searches for devices on COM Ports defined by constructor.
	/// </summary>
	class DeviceFinder
	{
		public enum EventType { COMPORT_BUSY, NO_DEVICE, DEVICE_FOUND, TASK_END };

		public event EventHandler<DeviceFinderEventArgs> searchEvent;

		public class DeviceFinderEventArgs : EventArgs {
			public EventType eventType;
			public String device;
			public String port;
			public Int32 baudrate;
			public SerialPort serialport;
		}

		public static readonly Int32[] BAUDRATE = { 115200, 38400, 19200 };

		private System.Threading.Thread searchThread;
		/// <summary>
		/// Checked by the loop between rounds and before most events, so a stop takes effect only
		/// after the current probe finishes.
		/// </summary>
		private bool searchThreadEnd;

		private String portName;

		public DeviceFinder(String portName) {
			this.portName = portName;
		}

		public void startSearch() {
			searchThreadEnd = false;
			// A second call while the thread exists only clears the stop flag. stopSearch nulls
			// the field, so a later call starts a fresh thread.
			if(searchThread==null) {
				ThreadStart ts = new ThreadStart(search);
				searchThread = new Thread(ts);
				searchThread.Start(); 
			}
		}

		public void stopSearch() {
			searchThreadEnd = true;
			// Join is skipped when called on the search thread itself, as from a searchEvent
			// handler, because a thread cannot wait for its own end.
			if(searchThread != null && searchThread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId) {
				searchThread.Join();
			}
            searchThread = null;
		}

		public Boolean isSearching() {
			return !searchThreadEnd;
		}

		private void search() {
			System.Threading.Thread.CurrentThread.Name = "DeviceFinder-SearchThread";
			// The baud index persists across rounds. Without success it advances 115200, 38400,
			// 19200 and wraps back to 115200; after a success the same rate is probed again next
			// round.
			Int32 baudratebtindex = 0;
			while(!searchThreadEnd) {
				SerialPort port = null;
				Boolean success = false;
				try {
					port = new SerialPort(portName);
					port.BaudRate = BAUDRATE[baudratebtindex];
					port.DataBits = 8;
					port.StopBits = StopBits.One;
					port.Parity = Parity.None;
					port.Handshake = Handshake.None;
					port.DtrEnable = false;
					port.RtsEnable = false;
					port.ReadTimeout = 200;
					port.WriteTimeout = 200;
					port.Open();

					List<byte> data = new List<byte>();
					try {
						port.Write("v");
						// Reads until 100 bytes arrive or a 200 ms gap makes ReadByte throw a
						// timeout, which the empty catch turns into the end of the reply.
						while(data.Count < 100) {
							int c = port.ReadByte();
							if(c < 0) {
								break;
							}
							data.Add((byte)c);
						}
					}
					catch { }
					if(data.Count > 0) {
						string text = new ASCIIEncoding().GetString(data.ToArray());
						Boolean closePort = true;
						// Framed reply: the echoed "v" and a carriage return, a payload, then a
						// carriage return and "ok". For example, "v\rABC\rok" reports device
						// "ABC".
						if(text.StartsWith("v\r") && text.EndsWith("\rok")) {
							success = true;
							text = text.Substring(2);	//cut "v\r"
							text = text.Substring(0, text.Length - 3);	//cut "\rok"
							if(!searchThreadEnd) {
								closePort = fireEvent(new DeviceFinderEventArgs() { eventType = EventType.DEVICE_FOUND, baudrate = port.BaudRate, device = text, port = portName, serialport = port });
							}
						}
						else if(text.StartsWith("vERSC")) {
							success = true;
							text = "ERSC";
							closePort = fireEvent(new DeviceFinderEventArgs() { eventType = EventType.DEVICE_FOUND, baudrate = port.BaudRate, device = text, port = portName, serialport = port });
						}
						else if(text.StartsWith("vS") || text.StartsWith("vE")) {
							success = true;
							// Reports the single character after the echoed 'v', so a reply
							// starting "vS" gives "S".
							text = text.Substring(1, 1);
							if(!searchThreadEnd) {
								closePort = fireEvent(new DeviceFinderEventArgs() { eventType = EventType.DEVICE_FOUND, baudrate = port.BaudRate, device = text, port = portName, serialport = port });
							}
						}
						else if(text.StartsWith("vMULTImate")) {
							success = true;
							text = "MULTImate";
							if(!searchThreadEnd) {
								closePort = fireEvent(new DeviceFinderEventArgs() { eventType = EventType.DEVICE_FOUND, baudrate = port.BaudRate, device = text, port = portName, serialport = port });
							}
						}
						else if(text.Contains("ROYAL SX")) {
							success = true;
							text = "ROYALsx";
							if(!searchThreadEnd) {
								closePort = fireEvent(new DeviceFinderEventArgs() { eventType = EventType.DEVICE_FOUND, baudrate = port.BaudRate, device = text, port = portName, serialport = port });
							}
						}
						else if(text.Contains("ROYALpro")) {
							success = true;
							text = "ROYALpro";
							if(!searchThreadEnd) {
								closePort = fireEvent(new DeviceFinderEventArgs() { eventType = EventType.DEVICE_FOUND, baudrate = port.BaudRate, device = text, port = portName, serialport = port });
							}
						}
						else if(text.Contains("ROYALevo")) {
							success = true;
							text = "ROYALevo";
							if(!searchThreadEnd) {
								closePort = fireEvent(new DeviceFinderEventArgs() { eventType = EventType.DEVICE_FOUND, baudrate = port.BaudRate, device = text, port = portName, serialport = port });
							}
						}
						else if(text.StartsWith("SX7") || (text.Length > 3 && text[0] == 'S' && text[1] == 'X' && text[2] == '7' && text.EndsWith("\rok"))) {
							success = true;
							text = "Cockpit SX";
							if(!searchThreadEnd) {
								closePort = fireEvent(new DeviceFinderEventArgs() { eventType = EventType.DEVICE_FOUND, baudrate = port.BaudRate, device = text, port = portName, serialport = port });
							}
						}
						else if(!searchThreadEnd) {
							fireEvent(new DeviceFinderEventArgs() { eventType = EventType.NO_DEVICE, baudrate = port.BaudRate, port = portName });
						}
						if(closePort) {
							try {
								port.Close();
							}
							catch { }
						}
					}
					else {
						try {
							port.Close();
						}
						catch { }
						if(!searchThreadEnd) {
							fireEvent(new DeviceFinderEventArgs() { eventType = EventType.NO_DEVICE, baudrate = port.BaudRate, port = portName });
						}
					}
					if(!success) {
						baudratebtindex++;
						if(baudratebtindex >= BAUDRATE.Length) {
							baudratebtindex = 0;
						}
					}
					Thread.Sleep(10);
				}
				catch(Exception) {
					// Reached when the port cannot be created, configured or opened, and reported
					// as COMPORT_BUSY. The baud index does not advance, and the loop retries after
					// 100 ms.
					fireEvent(new DeviceFinderEventArgs() { eventType = EventType.COMPORT_BUSY, baudrate = port.BaudRate, port = portName });
					Thread.Sleep(100); 
				}
			}
			fireEvent(new DeviceFinderEventArgs() { eventType = EventType.TASK_END, baudrate = 0, port = portName });
		}

		/*
		 * for intern using only --> private!
		 */
		private bool fireEvent(DeviceFinderEventArgs args) {
			// Returns whether the caller should close the port. It is false only when a handler
			// exists and serialport is null afterwards; for events built without a port that is
			// always so, and the result is ignored there.
			Boolean closePort = true;
			if(searchEvent != null) {
				searchEvent(this, args);
				if(args.serialport == null) {
					closePort = false;
				}
			}
			return closePort;
		}
	}
}
