/*
 * Drives a speed sensor over a serial port through one shared Device instance. open takes a port
 * the caller has already created, and the read and send methods then exchange commands with the
 * sensor and raise events when version, status, configuration, firmware progress or connection
 * state change. Binary commands pass through sendData, which appends an inverted-sum checksum, and
 * then sendDataEscaped, which wraps the bytes in STX…ETX and escapes control bytes; replies come
 * back through readBytes and readData, which undo both steps. Each write through writeBytes adds
 * its length to singleline_count, and readByte first swallows that many bytes as echo. Failures
 * are logged through ErrorLogger; readVersion and sendConfiguration also close the port, after
 * which connected returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using Speedsensor.communication;
using System.IO;
using System.Threading;
using Speedsensor.util;
using System.Runtime.CompilerServices;

namespace Speedsensor.communication
{
    public class Device
    {
        /// <summary>
        /// Handlers run synchronously on the thread that caused the change, and all six events pass
        /// EventArgs.Empty, so handlers read the new values from the public fields.
        /// </summary>
        public event EventHandler ConnectionStateChanged;
        public event EventHandler VersionInformationAvailable;
        public event EventHandler StatusInformationAvailable;
        public event EventHandler FirmwareUpdate;
        public event EventHandler SystemConfigAvailable;
        public event EventHandler SystemConfigChanged;

        /// <summary>
        /// Set by readVersion to the text between the expected prefix and the trailing "\rok";
        /// stays empty until a well-formed reply arrives.
        /// </summary>
        public String version = "";
        /// <summary>
        /// Replaced by each successful readStatus; keeps its previous value (null before the first
        /// success) when a read fails.
        /// </summary>
        public StatusData statusData;
        public int firmwareUpdateProgress = 0;
        public SetupMessage systemConfig;
        /// <summary>
        /// Baseline taken after the last successful read or save; isSystemConfigChanged compares
        /// systemConfig against it.
        /// </summary>
        public SetupMessage systemConfigOrginal;

        private SerialPort port;
        private Boolean isconnected = false;
        /// <summary>
        /// Becomes true after the first successful readStatus; from then on a failed status read
        /// closes the port, while earlier failures are only logged.
        /// </summary>
        private Boolean closeWhenNoStatus = false;

        private static Device instance = null;

        /// <summary>
        /// singleline is never changed in the shown code, so every writeBytes call adds its bytes
        /// to singleline_count for readByte to skip as echo.
        /// </summary>
        private Boolean singleline = true;
        private int singleline_count = 0;

        // special escape characters
        private byte SC_JUMP_BOOTLOADER = 0xF2;
        /// <summary>
        /// Frame delimiters. Any payload or checksum byte equal to STX, ETX or ESC is sent as ESC
        /// followed by that byte plus 0x20, so 0x02 becomes 0x1B 0x22.
        /// </summary>
        private byte STX = 0x02;
        private byte ETX = 0x03;
        private byte ESC = 0x1B;

        private Device()
        { }

        public static Device getInstance()
        {
            if (instance == null) {
                instance = new Device();
            }
            return instance;
        }

        /// <summary>
        /// Closes the current instance's port and drops the instance, so the next getInstance
        /// creates a fresh Device with no configuration, status or event subscribers.
        /// </summary>
        public static void dispose()
        {
            if (instance != null) {
                instance.close();
            }
            instance = null;
        }

        /// <summary>
        /// Expects a port the caller has already opened. It sets both timeouts to 1000 ms and
        /// raises ConnectionStateChanged only when the port is open; a closed port is still stored,
        /// and connected then reports false.
        /// </summary>
        public Boolean open(SerialPort serialport)
        {
            port = serialport;
            this.setTimeout(1000);

            isconnected = serialport.IsOpen;
            if (ConnectionStateChanged != null && serialport.IsOpen == true)
            {
                ConnectionStateChanged(this, EventArgs.Empty);
            }

            return serialport.IsOpen;
        }

        public void setTimeout(int timeout)
        {
            // A call before open does nothing, because there is no port to configure yet.
            if (port != null)
            {
                port.ReadTimeout = timeout;
                port.WriteTimeout = timeout;
            }
        }

        public int getTimeout()
        {
            return port.ReadTimeout;
        }

        /// <summary>
        /// Exceptions from SerialPort.Close are ignored so that the state still resets.
        /// ConnectionStateChanged fires only when a port was set, so repeated calls raise it once.
        /// </summary>
        public void close()
        {
            isconnected = false;
            if (this.port != null)
            {
                try
                {
                    port.Close();
                }
                catch { }
                port = null;

                if (ConnectionStateChanged != null)
                {
                    ConnectionStateChanged(this, EventArgs.Empty);
                }
            }
        }

        public Boolean connected()
        {
            return isconnected;
        }

        /// <summary>
        /// Writes the command straight to the port rather than through writeBytes, so no echo count
        /// is added and the reply is expected to begin with the command character itself. On a
        /// malformed reply it returns the raw reply text, and on a timeout it returns an empty
        /// string; both cases are logged and close the port.
        /// </summary>
        public String readVersion()
        {
            String result = "";
            try
            {
                byte[] data = new byte[100];

                port.Write(Encoding.ASCII.GetBytes("v"), 0, 1);
                // Lets the reply arrive before the first Read. Reading continues until "\rok" ends
                // the reply, the buffer is full or no more bytes arrive.
                Thread.Sleep(10);
                // This first Read sits outside the inner try, so a timeout here goes straight to
                // the outer catch rather than ending the loop.
                int len = port.Read(data, 0, data.Length);
                while (len > 0 && len < data.Length && !Encoding.ASCII.GetString(data, 0, len).EndsWith("\rok"))
                {
                    try
                    {
                        len += port.Read(data, len, data.Length - len);
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }
                }
                if (len > 0)
                {
                    result = Encoding.ASCII.GetString(data, 0, len);

                    if (result.StartsWith("v\rSNAS AV") && result.EndsWith("\rok"))
                    {
                        // Keeps only the text between the 9-character prefix and the 3-character
                        // "\rok" suffix; a 16-character reply leaves a 4-character version.
                        result = result.Substring("v\rSNAS AV".Length, result.Length - "v\rSNAS AV".Length - "\rok".Length);
                        this.version = result;
                        if (this.VersionInformationAvailable != null)
                        {
                            this.VersionInformationAvailable(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        throw new Exception("unknown reply from sensor: '" + result + "'");
                    }
                }
                else
                {
                    throw new Exception("No reply from sensor");
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.write(ex, "Error while reading sensor version");
                this.close();
            }
            return result;
        }

        /// <summary>
        /// Returns null until a configuration has been read or reset; otherwise reads the named
        /// attribute from systemConfig through ReflectionHelper.
        /// </summary>
        public long? getConfigValue(String attributeName)
        {
            if (systemConfig == null)
            {
                return null;
            }
            return ReflectionHelper.getAttribute(attributeName, systemConfig);
        }

        /// <summary>
        /// The single command byte goes through sendData, so it is framed and checksummed like
        /// every other command; no reply is read here.
        /// </summary>
        public void sendCommandJumpToBootloader()
        {
            byte[] data = new byte[] { SC_JUMP_BOOTLOADER };
            this.sendData(data);
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public long? getConfigDefaultValue(String attributeName)
        {
            if (!ConfigurationDefaultValues.getDefaults().ContainsKey(attributeName))
            {
                return null;
            }
            return ConfigurationDefaultValues.getDefaults()[attributeName];
        }

        /// <summary>
        /// Does nothing when no configuration is loaded. Otherwise SystemConfigChanged fires
        /// whatever setAttribute returns, and only the local copy changes until sendConfiguration
        /// runs.
        /// </summary>
        public void setConfigValue(String attributeName, long value)
        {
            if (systemConfig != null)
            {
                ReflectionHelper.setAttribute(attributeName, value, systemConfig);
                if (this.SystemConfigChanged != null)
                {
                    this.SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Relies on SetupMessage.Equals to compare against the baseline; systemConfig must not be
        /// null here.
        /// </summary>
        public Boolean isSystemConfigChanged()
        {
            return !systemConfig.Equals(this.systemConfigOrginal);
        }

        /// <summary>
        /// Synchronized locks on this Device, so a save cannot interleave with status reads or
        /// other synchronized calls made from another thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void sendConfiguration()
        {
            try
            {
                List<byte> list = new List<byte>();
                // The frame payload is the save command byte followed by the configuration buffer;
                // sendData adds the checksum.
                list.Add(SetupMessage.SETUP_SAVE);
                list.AddRange(systemConfig.getBuffer());
                sendData(list.ToArray());
                // Any valid frame counts as the acknowledgement and its content is not checked. A
                // bad checksum makes readData return null, and a missing reply makes it throw.
                if (readData() == null)
                {
                    throw new Exception("Invalid reply from sensor");
                }
                // Only after the acknowledgement does the sent state become the baseline for
                // isSystemConfigChanged.
                systemConfigOrginal = new SetupMessage(systemConfig);
                if (this.SystemConfigChanged != null)
                {
                    this.SystemConfigChanged(this, EventArgs.Empty);
                }
                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                // Failures are logged and close the port but are not rethrown, so callers notice
                // them only through connected and ConnectionStateChanged.
                ErrorLogger.write(ex, "Error while sending the sensor configuration");
                this.close();
            }
        }

        /// <summary>
        /// Unlike sendConfiguration, a failure here is logged and rethrown without closing the
        /// port.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readConfiguration()
        {
            try
            {
                byte[] data = new byte[] { SetupMessage.SETUP_READ };
                sendData(data);

                data = readData();
                if (data == null || data.Length == 0)
                {
                    throw new Exception("No reply from sensor");
                }
                data = data.Skip(1).ToArray(); //skip command
                systemConfig = new SetupMessage(data);
                // The baseline is built from the freshly read message before SystemConfigAvailable
                // fires, so handlers already see both values.
                systemConfigOrginal = new SetupMessage(systemConfig);
                if (this.SystemConfigAvailable != null)
                {
                    this.SystemConfigAvailable(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.write(ex, "Error while reading the sensor configuration");
                throw ex;
            }
        }

        /// <summary>
        /// Replaces only the working configuration with factory defaults and leaves the baseline as
        /// last read or saved, so isSystemConfigChanged compares the defaults against the sensor's
        /// state. Passing false skips both events.
        /// </summary>
        public void resetConfiguration(bool fireEvents = true)
        {
            systemConfig = getDefaultConfig();
            if (fireEvents)
            {
                if (this.SystemConfigAvailable != null)
                {
                    this.SystemConfigAvailable(this, EventArgs.Empty);
                }
                if (this.SystemConfigChanged != null)
                {
                    this.SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Starts from an empty SetupMessage and sets each default by name. Any key that
        /// setAttribute rejects throws, so every key in ConfigurationDefaultValues must name a
        /// settable attribute.
        /// </summary>
        public static SetupMessage getDefaultConfig()
        {
            SetupMessage _systemConfig = new SetupMessage();

            var attributes = ConfigurationDefaultValues.getDefaults().Keys;
            foreach (var item in attributes)
            {
                if (!ReflectionHelper.setAttribute(item, ConfigurationDefaultValues.getDefaults()[item], _systemConfig))
                {
                    throw new Exception("Error setting defaultvalue");
                }
            }

            return _systemConfig;
        }

        /// <summary>
        /// Scaled values derived by readStatus, kept next to the raw message in data.
        /// </summary>
        public class StatusData
        {
            public StatusMessage data;
            public double speed;
            public double speed_max;
            public double height;
            public double height_max;
            public double vario;
            public double vario_max;
            public double voltage;
            public double voltage_min;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readStatus()
        {
            try
            {
                byte[] data = new byte[] { StatusMessage.STATUS_READ };
                this.sendData(data);

                data = readData();
                if (data == null || data.Length == 0)
                {
                    throw new Exception("No reply from sensor");
                }
                data = data.Skip(1).ToArray(); //skip command

                var result = new StatusMessage(data);
                this.statusData = new StatusData();
                this.statusData.data = result;
                // Each raw value is shifted right one bit before scaling: a raw speed of 501 gives
                // 250, then 25.0 after dividing by ten. Height and height_max are only shifted,
                // not divided.
                this.statusData.speed = (result.speed.data >> 1) / 10.0;
                this.statusData.speed_max = (result.speed_max.data >> 1) / 10.0;
                this.statusData.height = (result.hight.data >> 1);
                this.statusData.height_max = (result.hight_max.data >> 1);
                this.statusData.vario = (result.vario.data >> 1) / 10.0;
                this.statusData.vario_max = (result.vario_max.data >> 1) / 10.0;
                closeWhenNoStatus = true;
            }
            catch (Exception ex)
            {
                ErrorLogger.write(ex, "Error while reading the sensor status");
                if (closeWhenNoStatus)
                {
                    this.close();
                }
           }

            // Raised even after a failed read, in which case statusData still holds the previous
            // result or null.
            if (this.StatusInformationAvailable != null)
            {
                this.StatusInformationAvailable(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the firmware file as text lines, sends "p", then sends each line followed by a
        /// newline and waits for a one-byte reply per line. It throws on the first line that gets
        /// no accepted reply. The 500 ms timeout set here stays in effect afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void updateFirmware(String firmwareFileName)
        {
            this.setTimeout(500); //500ms timeout

            String[] program = File.ReadAllLines(firmwareFileName);
            firmwareUpdateProgress = 0;
            sendString("p");
            // Even after this pause, the next readByte first skips the echoed "p" and line bytes,
            // because both went through writeBytes.
            Thread.Sleep(100);
            int counter = 0;
            byte chr, err;
            foreach (String line in program)
            {
                sendString(line + '\n');
                try
                {
                    chr = readByte();
                    switch (chr)
                    {
                        // 'G' and 'Z' both count as success for a line. Any other byte is followed
                        // by one more read taken as an error code, which stays 255 if that read
                        // fails.
                        case (byte)'G':
                        case (byte)'Z':
                            break;

                        default:
                            err = 0xFF;
                            try
                            {
                                err = readByte();
                            }
                            catch { }
                            throw new Exception("Error while flashing speedsensor, result was: " + (char)chr + err);
                    }
                }
                catch
                {
                    throw new Exception("Error while flashing speedsensor, no reply!");
                }
                counter++;
                firmwareUpdateProgress = (int)(100.0 / program.Length * counter);
                if (this.FirmwareUpdate != null)
                {
                    this.FirmwareUpdate(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns the unescaped payload without delimiters or checksum. It returns null when the
        /// frame lacks STX or ETX at its ends or the checksum fails, and throws when no byte
        /// arrived at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte[] readData()
        {
            byte[] data = readBytes();
            if (data == null || data.Length == 0)
            {
                throw new Exception("no reply from sensor");
            }
            List<byte> buf = new List<byte>();

            // unescape
            if (data[0] == STX && data[data.Length - 1] == ETX)
            {
                data = data.Skip(1).Take(data.Length - 2).ToArray();
                for (int i = 0; i < data.Length; i++)
                {
                    byte chr = data[i];
                    if (chr == ESC)
                    {
                        // ESC means the following byte was raised by 0x20, so 0x1B 0x23 decodes to
                        // 0x03.
                        i++;
                        chr = data[i];
                        buf.Add((byte)(chr - 0x20));
                    }
                    else
                    {
                        buf.Add(chr);
                    }
                }
                // The checksum is checked on the unescaped bytes, where the last byte is the
                // checksum itself.
                if (!isChecksumOK(buf.ToArray()))
                {
                    buf.Clear();
                }
                else
                {
                    buf.RemoveAt(buf.Count - 1);
                }
            }
            if (buf.Count <= 0)
            {
                return null;
            }
            return buf.ToArray();
        }

        /// <summary>
        /// computes checksum and compares it with the last byte in the given array
        /// </summary>
        /// <param name="buffer">data to compare for valid checksum</param>
        /// <returns>true if valid checksum found otherwise false</returns>
        private Boolean isChecksumOK(byte[] buffer)
        {
            byte checksum = 0;
            for (int i = 0; i < buffer.Length - 1; i++)
            {
                checksum += buffer[i];
            }
            // The sum wraps modulo 256 and is then inverted: bytes 0x10 and 0x20 sum to 0x30,
            // which becomes 0xCF.
            checksum = (byte)(checksum ^ 255);

            return checksum == buffer[buffer.Length - 1];
        }

        /// <summary>
        /// Appends the checksum the same way isChecksumOK expects it, before escaping, so the
        /// checksum byte is escaped too if it equals STX, ETX or ESC.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void sendData(byte[] buffer)
        {
            // compute checksum
            byte[] escaped = new byte[buffer.Length + 1];
            byte checksum = 0;
            int j = 0;
            foreach (byte chr in buffer)
            {
                escaped[j] = chr;
                checksum += chr;
                j++;
            }
            checksum = (byte)(checksum ^ 255);
            escaped[escaped.Length - 1] = checksum;
            this.sendDataEscaped(escaped);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void sendDataEscaped(byte[] buffer)
        {
            List<byte> data = new List<byte>();

            // add header
            data.Add(STX);

            // escape
            foreach (byte chr in buffer)
            {
                // Escaping happens after the checksum is added, so the frame body never holds a
                // bare STX, ETX or ESC and readBytes can stop at the first ETX.
                if (chr == STX || chr == ETX || chr == ESC)
                {
                    data.Add(ESC);
                    data.Add((byte)(chr + 0x20));
                }
                else
                {
                    data.Add(chr);
                }
            }

            // add termination
            data.Add(ETX);

            byte[] writeData = data.ToArray();
            this.writeBytes(writeData);
        }

        /// <summary>
        /// Sends raw ASCII without framing or checksum; the bytes still count as echo for readByte.
        /// </summary>
        public void sendString(String text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            writeBytes(data);
        }

        /// <summary>
        /// Consumes the pending echo count before returning a real reply byte. Timeouts surface as
        /// TimeoutException from SerialPort.ReadByte.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte readByte()
        {
            byte result = 0;

            // skip echoed characters in single-line mode
            while (singleline_count > 0)
            {
                int incoming = port.ReadByte();
                if (incoming != -1)
                {
                    // The echo count drops only for bytes actually read.
                    singleline_count--;
                }
            }

            int readbytes = port.ReadByte();
            if (readbytes != -1)
            {
                result = (byte)readbytes;
            }
            else
            {
                throw new Exception("read failed");
            }
            return result;
        }

        /// <summary>
        /// reads one raw frame from the sensor, from STX up to ETX
        /// </summary>
        /// <returns>buffer containing the received frame</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte[] readBytes()
        {
            // Bytes before the first STX are dropped. If a read fails before ETX, the bytes
            // gathered so far are returned: an empty result makes readData throw, and a frame
            // without ETX makes it return null.
            List<byte> buffer = new List<byte>();
            Boolean searchSTX = true;
            try
            {
                while (true)
                {
                    byte chr = this.readByte();

                    if (searchSTX && chr == STX)
                    {
                        buffer.Add(chr);
                        searchSTX = false;
                    }
                    else if (!searchSTX)
                    {
                        buffer.Add(chr);

                        if (chr == ETX)
                        {
                            break;
                        }
                    }
                }
            }
            catch
            { }

            return buffer.ToArray();
        }

        /// <summary>
        /// Fills the first length bytes of data one at a time and passes any read exception on to
        /// the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void readBytes(byte[] data, int length)
        {
            try
            {
                for (int i = 0; i < length; i++)
                {
                    data[i] = this.readByte();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Counts the whole buffer as expected echo before writing, then writes one byte per call.
        /// A failed single-byte write is ignored and the loop continues.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void writeBytes(byte[] data)
        {
            if (singleline)
            {
                singleline_count += data.Length;
            }

            for (int i = 0; i < data.Length; i++)
            {
                try
                {
                    port.Write(data, i, 1);
                }
                catch { }
            }
        }
    }
}
