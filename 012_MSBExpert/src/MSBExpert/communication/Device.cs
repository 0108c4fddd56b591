/*
 * Keeps one shared connection to a device on a serial port and moves its setup data between the
 * port, files and the program. Callers pass a port they have already opened to open. readVersion
 * and readConfiguration then fill version, type and systemConfig, and sendConfiguration writes
 * systemConfig back. systemConfigOrginal holds the baseline from the last read or acknowledged
 * send, and isSystemConfigChanged compares against it. Config frames are a command byte, the
 * payload and a trailing checksum; writeBytes counts the bytes it sends so that readByte skips
 * that many incoming bytes before the reply. Communication failures mostly end in close, which
 * raises ConnectionStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using MSBExpert.util;
using System.Windows;
using System.IO.Ports;
using System.Threading;

namespace MSBExpert.communication {
    public class Device {

        public event EventHandler ConnectionStateChanged;
        public event EventHandler VersionInformationAvailable;
        public event EventHandler SystemConfigAvailable;
        public event EventHandler SystemConfigChanged;

        /// <summary>
        /// Both stay empty strings until readVersion gets a valid reply, and saveSystemConfigToFile
        /// writes them as they are.
        /// </summary>
        public string version = "", type = "";
        public SetupMessage systemConfig;
        /// <summary>
        /// Baseline for change detection, replaced after readConfiguration and after a send the
        /// device acknowledged.
        /// </summary>
        public SetupMessage systemConfigOrginal;
        private SerialPort port;
        private bool isconnected;
        /// <summary>
        /// While true, every written byte is added to singleline_count, and readByte discards that
        /// many received bytes before it returns data.
        /// </summary>
        private bool singleline = true;
        private int singleline_count;
        /// <summary>
        /// Created lazily by getInstance; dispose only drops this reference and leaves the port
        /// untouched.
        /// </summary>
        private static Device instance;

        private Device() {
        }

        public static Device getInstance() {
            if (instance == null) {
                instance = new Device();
            }
            return instance;
        }

        public static void dispose() {
            if (instance != null) {
                instance = null;
            }
        }

        /// <summary>
        /// Adopts a port the caller opened. Both timeouts are set to 1500 ms before any read, and
        /// the device counts as connected, with ConnectionStateChanged raised, only if the port is
        /// already open.
        /// </summary>
        public bool open(SerialPort serialport) {
            port = serialport;
            setTimeout(1500);
            isconnected = serialport.IsOpen;
            if (ConnectionStateChanged != null && serialport.IsOpen) {
                ConnectionStateChanged(this, EventArgs.Empty);
            }
            return serialport.IsOpen;
        }

        public void setTimeout(int timeout) {
            if (port != null) {
                port.ReadTimeout = timeout;
                port.WriteTimeout = timeout;
            }
        }

        /// <summary>
        /// Throws when no port is attached, whereas setTimeout ignores that case.
        /// </summary>
        public int getTimeout() {
            return port.ReadTimeout;
        }

        /// <summary>
        /// Errors from Close are ignored, and the event fires only when a port was attached, so a
        /// second close raises nothing.
        /// </summary>
        public void close() {
            isconnected = false;
            if (port != null) {
                try {
                    port.Close();
                }
                catch {
                }
                port = null;
                if (ConnectionStateChanged != null) {
                    ConnectionStateChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool connected() {
            return this.isconnected;
        }

        /// <summary>
        /// Writes the single byte 'v' straight to the port, so singleline_count does not grow.
        /// After a 10 ms pause it reads whatever has arrived, up to 100 bytes.
        /// </summary>
        public void readVersion(bool retry = true) {
            string text = "";
            try {
                byte[] buffer = new byte[100];
                buffer[0] = (byte)'v';
                port.Write(buffer, 0, 1);
                Thread.Sleep(10);
                int count = port.Read(buffer, 0, buffer.Length);
                // A reply of zero or one byte counts as a failure and takes the retry path.
                if (count <= 1) {
                    throw new Exception("No reply from esc!");
                }
                text = Encoding.ASCII.GetString(buffer, 0, count);
                // Only a reply that starts with "vERSC" sets the fields, taking type, major and
                // minor from bytes 6, 7 and 8. The version is printed in hex, so major 0x12 and
                // minor 0x0A give "12.A".
                if (text.StartsWith("vERSC") && count >= 8) {
                    int deviceType = buffer[6];
                    int major = buffer[7];
                    int minor = buffer[8];
                    this.type = deviceType.ToString();
                    text = major.ToString("X") + "." + minor.ToString("X");
                    this.version = text;
                    if (VersionInformationAvailable != null) {
                        VersionInformationAvailable(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception) {
                // A failure retries once with retry false, and a second failure closes the
                // connection.
                if (retry) {
                    readVersion(false);
                }
                else {
                    close();
                }
            }
        }

        /// <summary>
        /// attributeName is a dotted field path resolved by ReflectionHelper. The result is null
        /// when no config is loaded or the path does not reach an int or long field.
        /// </summary>
        public long? getConfigValue(string attributeName) {
            return this.systemConfig == null ? null : ReflectionHelper.getAttribute(attributeName, this.systemConfig);
        }

        public long? getConfigDefaultValue(string attributeName) {
            return !ConfigurationDefaultValues.getDefaults().ContainsKey(attributeName) ? null : new long?(ConfigurationDefaultValues.getDefaults()[attributeName]);
        }

        /// <summary>
        /// Does nothing when no config is loaded. Otherwise SystemConfigChanged fires after the set
        /// attempt, whether or not the path matched a field.
        /// </summary>
        public void setConfigValue(string attributeName, long value) {
            if (this.systemConfig != null) {
                ReflectionHelper.setAttribute(attributeName, value, this.systemConfig);
                if (SystemConfigChanged != null) {
                    SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Needs systemConfig to be set; the result comes from SetupMessage.Equals against the
        /// baseline.
        /// </summary>
        public bool isSystemConfigChanged() {
            return !this.systemConfig.Equals(this.systemConfigOrginal);
        }

        /// <summary>
        /// Synchronized takes a lock on this instance, so this method does not interleave with
        /// other methods marked the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool sendConfiguration() {
            try {
                List<byte> list = new List<byte>();
                list.Add(SetupMessage.SETUP_SAVE);
                list.AddRange(this.systemConfig.getBuffer());
                sendData(list.ToArray());
                try {
                    // The device answers with one byte, 0 meaning accepted. A nonzero byte or a
                    // failed read returns false but keeps the connection open, and the baseline
                    // stays as it was.
                    byte b = readByte();
                    if (b != 0) {
                        throw new Exception("Error while sending data");
                    }
                }
                catch {
                    return false;
                }
                // Only after the acknowledgement does the sent config become the new baseline.
                this.systemConfigOrginal = new SetupMessage(this.systemConfig);
                if (this.SystemConfigChanged != null) {
                    this.SystemConfigChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception) {
                // Other exceptions, for example while the frame is built, close the connection.
                close();
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readConfiguration() {
            try {
                byte[] buffer = new byte[1];
                buffer[0] = SetupMessage.SETUP_READ;
                this.port.Write(buffer, 0, 1);
                buffer = readData();
                // readData has already removed the checksum, and dropping the first byte leaves
                // the payload: the frame [cmd, p1, p2, sum] becomes [p1, p2].
                buffer = buffer.Skip(1).ToArray();
                this.systemConfig = new SetupMessage(buffer);
                this.systemConfigOrginal = new SetupMessage(this.systemConfig);
                if (this.SystemConfigAvailable != null) {
                    this.SystemConfigAvailable(this, EventArgs.Empty);
                }
            }
            catch (Exception) {
                close();
            }
        }

        /// <summary>
        /// Replaces the working config with defaults and keeps the device baseline. Passing
        /// fireEvents false resets without notifying listeners.
        /// </summary>
        public void resetConfiguration(bool fireEvents = true) {
            this.systemConfig = ConfigHelper.getDefaultConfig();
            if (fireEvents) {
                if (this.SystemConfigAvailable != null) {
                    this.SystemConfigAvailable(this, EventArgs.Empty);
                }
                if (this.SystemConfigChanged != null) {
                    this.SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        public void loadSystemConfigFromFile(string filename) {
            ConfigHelper ch = new ConfigHelper();
            SetupMessage loadFromFile = ch.loadFromFile(filename);
            // Missing defaults only raise a warning; the loaded config is still used, and the
            // baseline is not touched.
            if (ch.errorKeysSetMissingDefault.Count != 0) {
                MessageBox.Show("Configuration default values missing!");
            }
            this.systemConfig = loadFromFile;
            if (this.SystemConfigAvailable != null) {
                this.SystemConfigAvailable(this, EventArgs.Empty);
            }
            if (this.SystemConfigChanged != null) {
                this.SystemConfigChanged(this, EventArgs.Empty);
            }
        }

        public void saveSystemConfigToFile(string filename) {
            ConfigHelper.saveToFile(filename, this.systemConfig, this.version, this.type);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte[] readData() {
            byte[] buffer = readBytes();
            if (!isChecksumOK(buffer))
                return null;
            else
                return buffer.Take(buffer.Length - 1).ToArray();

        }

        /// <summary>
        /// Adds every byte except the first and the last into a byte, which wraps at 256, and
        /// compares the total with the last byte. For [0x10, 0x01, 0x02, 0x03] the sum is 1 + 2 =
        /// 3, so the check passes.
        /// </summary>
        private bool isChecksumOK(byte[] buffer) {
            byte check = 0;
            for (int i = 1; i < buffer.Length - 1; i++)
                check += buffer[i];
            return check == buffer[buffer.Length - 1];
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void sendData(byte[] buffer) {
            byte[] b = new byte[buffer.Length + 1];
            byte check = 0;
            int p = 0;
            foreach (byte data in buffer) {
                b[p] = data;
                p++;
            }

            for (int i = 1; i < buffer.Length; i++)
                check += buffer[i];

            b[b.Length - 1] = check;

            writeBytes(b);
        }

        private void sendString(string text) {
            // The bytes go through writeBytes, so they also count toward singleline_count.
            byte[] buffer = Encoding.ASCII.GetBytes(text);
            writeBytes(buffer);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte readByte() {
            byte data = 0;

            while (singleline_count > 0) {
                if (port.ReadByte() != -1)
                    singleline_count--;
            }

            // A -1 from ReadByte is turned into an exception, so callers see a single failure
            // path.
            int value = port.ReadByte();
            if (value != -1)
                data = (byte)value;
            else
                throw new Exception("read failed");
            return data;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte[] readBytes() {
            List<byte> read = new List<byte>();

            try {
                while (true)
                    read.Add(readByte());
            }
            catch { }

            return read.ToArray();

        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void readBytes(byte[] data, int length) {
            try {
                for (int i = 0; i < length; i++) {
                    data[i] = readByte();
                }
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void writeBytes(byte[] data) {
            // The counter grows by the full length even when some single-byte writes fail, because
            // failed writes are skipped silently.
            if (singleline)
                singleline_count += data.Length;

            for (int i = 0; i < data.Length; i++) {
                try {
                    port.Write(data, i, 1);
                }
                catch {
                }
            }
        }
    }
}
