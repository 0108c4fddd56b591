/*
 * Talks to the device over a serial port through one shared instance. open adopts or creates the
 * port, and sendMessage frames a request as a five-byte header plus payload, with a CRC over both.
 * readMessage waits for a reply frame, checks its CRC and resends the last request once if that
 * fails. The read methods pair one request with one reply, store the decoded result in a public
 * field and raise the matching event; a reply with an unexpected ID closes the connection.
 * Configuration is read as a system block plus four flight modes and kept beside a snapshot so
 * edits can be listed, then written back in the same order.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Runtime.CompilerServices;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;
using System.Collections.Generic;
using Launcher.Device;

namespace Ixridor_1_1_1.communication
{
    public class IxridorDevice
    {
        /// <summary>
        /// Created on the first getInstance call and dropped by dispose; all callers share its port
        /// and state.
        /// </summary>
        private static IxridorDevice instance;

        /// <summary>
        /// Values of system.wingtype: 1 and 2 show the delta layout, 3 the classic tail with
        /// four ailerons, 4 the V-tail (ModelSetupEasy, ModelSetupExpert, ModelType).
        /// </summary>
        public enum WingType { wtDeltaWing = 1, wtExtendedDeltaWing = 2, wtFourAileron = 3, wtVTail = 4 }

        /// <summary>
        /// Values of system.telemetry_type (ReceiverTelemetry: 1 shows the flight mode address, 2
        /// the state address).
        /// </summary>
        public enum TelemetryTypeSetting { ttNone = 0, ttSpotmodule = 1, ttFrsky = 2 }

        /// <summary>
        /// Values of system.rcout.N.function used apart from the plain ones: 255 is an unused output;
        /// 105 is the function that the servo page shows without end points.
        /// </summary>
        public enum RCOutFunction { roGainChannel = 105, roNotUsed = 255 }

        /// <summary>
        /// Null until open runs and again after close, so getTimeout and the byte reads and writes
        /// need an open call first.
        /// </summary>
        SerialPort port;

        public event EventHandler ConnectionStateChanged;

        public event EventHandler VersionInfoAvailable;

        public event EventHandler StatusDataAvailable;

        public event EventHandler ErrorLogAvailable;

        public event EventHandler RCInputAvailable;

        public event EventHandler SystemConfigAvailable;

        public event EventHandler SystemConfigChanged;
        
        /// <summary>
        /// The fields below are replaced by the matching read method before its event fires, and
        /// they keep their last value when a read fails.
        /// </summary>
        public VersionMessage versionInfo;

        public StatusMessage statusData;

        public ErrorLog errorLog;

        public RAWRCInputMessage rcInput;

        /// <summary>
        /// The working configuration that callers edit; systemConfigOrginal is the snapshot from
        /// the last successful read or full send, and isSystemConfigChanged and
        /// getSystemConfigChanges compare against it.
        /// </summary>
        public Configuration systemConfig;

        public Configuration systemConfigOrginal;

        /// <summary>
        /// Set by open and cleared by close; connected() reports it, and the read methods skip
        /// their exchange when it is false.
        /// </summary>
        private bool isconnected;

        // singleline support
        private bool singleline = true;
        /// <summary>
        /// Holds the count of bytes written but not yet skipped on the read side; writeBytes adds
        /// to it and readByte drains it before returning data.
        /// </summary>
        private int singleline_count = 0;

        /// <summary>
        /// Remembered by sendMessage so that readMessage can repeat the request after a bad or
        /// missing reply.
        /// </summary>
        private byte LastSendMessageID;
        private byte[] LastSendMessageData;

        private IxridorDevice()
        {

        }
        /// <summary>
        /// Creates the instance on the first call; later calls return the same object until
        /// dispose.
        /// </summary>
        public static IxridorDevice getInstance()
        {
            if (instance == null)
            {
                instance = new IxridorDevice();
            }
            return instance;

        }
        /// <summary>
        /// Adopts the device's port and asks the device: one in bootloader mode, one that does not
        /// answer, or one whose firmware is not exactly this version is refused.
        /// </summary>
        internal static bool accepts(DeviceInterface device)
        {
            // Takes over the device's port as given; open(SerialPort) does not call Open, so the
            // port is used in whatever state it arrives in.
            getInstance().open(device.port);

            try
            {
                // A mode of 0 is the refusal case; a missing reply or one with another ID falls
                // through to the version check.
                getInstance().sendMessage(DeviceModeMessage.GETDEVICEMODE);
                Message msg = getInstance().readMessage();
                if (msg != null && msg.messageID == DeviceModeMessage.GETDEVICEMODE)
                {
                    DeviceModeMessage bootloaderMessage = new DeviceModeMessage(msg.data);
                    if (bootloaderMessage.mode == 0)
                        throw new Exception("ixridor is in bootloader mode");
                }
            }
            catch
            {
                // Open or read failures land here too, so a device that does not answer is
                // turned away.
                return false;
            }

            try
            {
                getInstance().sendMessage(VersionMessage.GETVERSION);
                VersionMessage versionMessage;
                // A null reply makes .data throw, and the catch below turns that into false, as it
                // does any mismatch in major, minor or patch.
                versionMessage = new VersionMessage(getInstance().readMessage().data);
                if (versionMessage.major != Ixridor_1_1_1.Version.VERSION_INFO_SOFTWARE_MAJOR ||
                    versionMessage.minor != Ixridor_1_1_1.Version.VERSION_INFO_SOFTWARE_MINOR ||
                    versionMessage.patch != Ixridor_1_1_1.Version.VERSION_INFO_SOFTWARE_PATCH)
                    throw new Exception("invalid version - no match");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the port and forgets the instance, so the next getInstance starts with no port,
        /// no event handlers and no configuration.
        /// </summary>
        public static void dispose()
        {
            if (instance != null)
            {
                instance.close();
            }
            instance = null;
        }

        /// <summary>
        /// Adopts an existing port with a 7000 ms timeout. The connected flag, the event and the
        /// return value all follow the port's IsOpen.
        /// </summary>
        public bool open(SerialPort serialport)
        {            
            port = serialport;
            setTimeout(7000);
            isconnected = serialport.IsOpen;

            if (ConnectionStateChanged != null && serialport.IsOpen)
                ConnectionStateChanged(this, EventArgs.Empty);

            return serialport.IsOpen;
        }

        public bool open(String portName)
        {
            bool isOpen = true;
            try
            {
                // Fixed link settings: 115200 baud, 8 data bits, no parity, one stop bit, no
                // handshake, with DTR and RTS low.
                port = new SerialPort(portName);
                port.BaudRate = 115200;
                port.DataBits = 8;
                port.StopBits = StopBits.One;
                port.Parity = Parity.None;
                port.Handshake = Handshake.None;
                port.DtrEnable = false;
                port.RtsEnable = false;
                
                // The timeout is set before Open because setTimeout only writes to a non-null
                // port, and the port exists from the line above.
                setTimeout(7000);
                port.Open();
                isconnected = true;

                if (ConnectionStateChanged != null)
                    ConnectionStateChanged(this, EventArgs.Empty);
            }
            catch
            {
                // Any failure to create or open the port returns false without raising
                // ConnectionStateChanged, and isconnected keeps its previous value.
                isOpen = false;
            }
            return isOpen;
        }

        /// <summary>
        /// Applies the same value in milliseconds to reads and writes. With no port it does
        /// nothing, so the read methods can restore a timeout even after readMessage has closed the
        /// port.
        /// </summary>
        public void setTimeout(int timeout)
        {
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

        public void close()
        {
            // The flag is cleared first so connected() is false even when no port was set; the
            // event fires only when a port was actually released.
            isconnected = false;

            if (port != null)
            {
                try
                {
                    // Errors from Close are ignored, so the port reference is dropped in every
                    // case.
                    port.Close();
                }
                catch
                {
                }
                port = null;

                if (ConnectionStateChanged != null)
                    ConnectionStateChanged(this, EventArgs.Empty);
            }
        }
        public Boolean connected()
        {
            return isconnected;
        }

        public Boolean sendMessage(byte messageID)
        {
            return sendMessage(messageID, null);
        }
        
        /// <summary>
        /// Synchronized locks on the instance. The lock is reentrant, so readMessage can call back
        /// into sendMessage during a retry.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Boolean sendMessage(byte messageID, byte[] data)
        {
            Boolean result = true;

            // Stored before sending, so a later retry repeats exactly this request.
            LastSendMessageID = messageID;
            LastSendMessageData = data;

            try
            {
                // A null payload is sent as length 0 with no payload bytes.
                int dataLen = (data != null) ? data.Length : 0;

                byte[] headerbuffer = new byte[5];
                headerbuffer[0] = Message.HEADERSYNC;
                headerbuffer[1] = messageID;
                // The length is stored little-endian in two bytes, so 300 payload bytes give 0x2C
                // then 0x01, and the field holds 0 to 65535.
                headerbuffer[2] = (byte)(dataLen & 0xff);
                headerbuffer[3] = (byte)((dataLen >> 8) & 0xff);
                headerbuffer[4] = 0x00; // ucrc

                // The CRC covers the header with its CRC byte still zero, then the payload;
                // readMessage zeroes the received CRC byte the same way before it checks.
                IButtonCRC crc = new IButtonCRC();
                crc.update(headerbuffer);

                if (data != null)
                    crc.update(data);

                headerbuffer[4] = crc.getCRC();

                // Header and payload are written separately, and each call adds its length to
                // singleline_count.
                writeBytes(headerbuffer);

                if (data != null)
                    writeBytes(data);
            }
            catch (Exception)
            {
                // A failure closes the connection, so later read methods find connected() false.
                result = false;
                close();
            }

            return result;
        }

        public Message readMessage()
        {
            return readMessage(true);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Message readMessage(bool retry)
        {
            Message message = null;

            try
            {
                // Skips bytes until the sync byte, pausing 10 ms after each other byte; a read
                // timeout inside readByte ends this loop with an exception.
                while (readByte() != Message.HEADERSYNC)
                {
                    Thread.Sleep(10);
                }
                byte[] buffer = new byte[5];

                buffer[0] = Message.HEADERSYNC;
                buffer[1] = readByte();
                buffer[2] = readByte();
                buffer[3] = readByte();
                buffer[4] = readByte();

                message = new Message();

                message.messageID = buffer[1];

                // Rebuilds the little-endian length, so bytes 0x2C and 0x01 give 300. A length of
                // 0 leaves data null, which isMessageIDVersion then rejects.
                int datalen = (buffer[3] << 8) | buffer[2];

                if (datalen > 0)
                {
                    message.data = new byte[datalen];
                }

                // The received CRC is saved and its slot zeroed so the header is hashed exactly as
                // sendMessage hashed it.
                byte crc = buffer[4];
                buffer[4] = 0x00;

                if (message.data != null)
                {
                    readBytes(message.data, message.data.Length);
                }

                IButtonCRC crc1 = new IButtonCRC();
                crc1.update(buffer);

                if (message.data != null)
                    crc1.update(message.data);

                if (crc1.getCRC() != crc)
                {
                    // A CRC mismatch takes the same path as a timeout, into the catch below.
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                // On the first failure the last request is sent again and one more read is made
                // without retry. A second failure closes the port and returns null, so callers
                // only have to check for null.
                if (retry)
                {
                    sendMessage(LastSendMessageID, LastSendMessageData);
                    return readMessage(false);
                }
                else
                {
                    close();
                    message = null;
                }
            }

            return message;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte readByte()
        {
            byte result = 0;
            // Before returning data, consumes one received byte for each byte that writeBytes
            // counted, so a number of bytes equal to what was sent is skipped ahead of the reply.
            while (singleline_count > 0)
            {
                if (port.ReadByte() != -1)
                    singleline_count--;
            }

            int resout = port.ReadByte();
            // ReadByte gives -1 only at end of stream, and then 0 is returned; a timeout throws
            // instead and reaches readMessage's catch.
            if (resout != -1)
                result = (byte)resout;
            return result;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void readBytes(byte[] data, int length)
        {
            try
            {
                for (int i = 0; i < length; i++)
                {
                    data[i] = readByte();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void writeBytes(byte[] data)
        {
            // The whole array is counted up front, whether or not each single-byte write below
            // succeeds.
            if (singleline)
                singleline_count += data.Length;

            for (int ii = 0; ii < data.Length; ii++)
            {
                try
                {
                    // Bytes go out one at a time; a byte that fails is skipped and the rest are
                    // still written.
                    port.Write(data, ii, 1);
                }
                catch
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readVersion()
        {
            // Skipped when not connected. A null reply means readMessage has already closed the
            // port, while a reply with another ID is closed here.
            if (connected())
            {
                sendMessage(VersionMessage.GETVERSION);
                Message message = readMessage();

                if ((message != null) && (message.messageID == VersionMessage.GETVERSION))
                {
                    VersionMessage version = new VersionMessage(message.data);
                    versionInfo = version;

                    if (VersionInfoAvailable != null) VersionInfoAvailable(this, new EventArgs());
                }
                else if (message != null)
                {
                    close();
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readStatusData()
        {
            if (connected())
            {
                // The status request runs with a 400 ms timeout and then restores the previous
                // one; if the exchange closed the port, the restore does nothing.
                int timeout = getTimeout();
                setTimeout(400);

                sendMessage(StatusMessage.GETSTATUS);
                Message message = readMessage();

                // Accepted only when the ID matches and the payload starts with the version number
                // this code expects; any other non-null reply closes the connection.
                if ((message != null) && message.isMessageIDVersion(StatusMessage.GETSTATUS, StatusMessage.VERSION))
                {
                    StatusMessage status = new StatusMessage(message.data);
                    statusData = status;
                    if (StatusDataAvailable != null) StatusDataAvailable(this, EventArgs.Empty);
                }
                else if (message != null)
                {
                    close();
                }

                setTimeout(timeout);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readErrorLog()
        {

            if (connected())
            {
                // The same 400 ms exchange as readStatusData, here for the error log.
                int timeout = getTimeout();
                setTimeout(400);

                sendMessage(ErrorLog.GETERRORLOG);
                Message message = readMessage();

                if ((message != null) && message.isMessageIDVersion(ErrorLog.GETERRORLOG, ErrorLog.VERSION))
                {
                    ErrorLog log = new ErrorLog(message.data);
                    errorLog = log;
                    if (ErrorLogAvailable != null) ErrorLogAvailable(this, EventArgs.Empty);
                }
                else if (message != null)
                {
                    close();
                }

                setTimeout(timeout);
            }

        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readRCInput()
        {

            if (connected())
            {
                // The same 400 ms exchange, here for the raw RC input values.
                int timeout = getTimeout();
                setTimeout(400);

                sendMessage(RAWRCInputMessage.GETRAWRCINPUT);
                Message message = readMessage();

                if ((message != null) && message.isMessageIDVersion(RAWRCInputMessage.GETRAWRCINPUT, RAWRCInputMessage.VERSION))
                {
                    RAWRCInputMessage rawrc = new RAWRCInputMessage(message.data);
                    rcInput = rawrc;
                    if (RCInputAvailable != null) RCInputAvailable(this, EventArgs.Empty);
                }
                else if (message != null)
                {
                    close();
                }

                setTimeout(timeout);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void resetConfiguration(bool fireEvents = true)
        {
            // Only the working copy is reset; systemConfigOrginal keeps the last device snapshot,
            // so the defaults show as changes. Passing false for fireEvents resets without
            // notifying listeners.
            systemConfig = ConfigHelper.getDefaultConfig();
            if (fireEvents)
            {
                if (SystemConfigAvailable != null)
                {
                    SystemConfigAvailable(this, EventArgs.Empty);
                }
                if (SystemConfigChanged != null)
                {
                    SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readConfiguration()
        {
            try
            {
                sendMessage(SystemConfiguration.GETCONFIG);
                Message message = readMessage();

                if ((message != null) && message.isMessageIDVersion(SystemConfiguration.GETCONFIG, SystemConfiguration.VERSION))
                {
                    try
                    {
                        SystemConfiguration conf = new SystemConfiguration(message.data);

                        // One request object is reused for modes 1 to 4, changing only mode before
                        // each GETMODE. Each reply must carry the mode data version before the
                        // next mode is requested.
                        ModeConfigurationMessage msg = new ModeConfigurationMessage();
                        msg.version = ModeConfigurationMessage.VERSION;
                        msg.mode = 1;
                        sendMessage(ModeConfigurationMessage.GETMODE, msg.getBuffer());
                        message = readMessage();

                        if ((message != null) && message.isMessageIDVersion(ModeConfigurationMessage.GETMODE, ModeConfigurationDataMessage.VERSION))
                        {
                            ModeConfigurationDataMessage mode1 = new ModeConfigurationDataMessage(message.data);

                            msg.mode = 2;
                            sendMessage(ModeConfigurationMessage.GETMODE, msg.getBuffer());
                            message = readMessage();

                            if ((message != null) && message.isMessageIDVersion(ModeConfigurationMessage.GETMODE, ModeConfigurationDataMessage.VERSION))
                            {
                                ModeConfigurationDataMessage mode2 = new ModeConfigurationDataMessage(message.data);

                                msg.mode = 3;
                                sendMessage(ModeConfigurationMessage.GETMODE, msg.getBuffer());
                                message = readMessage();

                                if ((message != null) && message.isMessageIDVersion(ModeConfigurationMessage.GETMODE, ModeConfigurationDataMessage.VERSION))
                                {
                                    ModeConfigurationDataMessage mode3 = new ModeConfigurationDataMessage(message.data);

                                    msg.mode = 4;
                                    sendMessage(ModeConfigurationMessage.GETMODE, msg.getBuffer());
                                    message = readMessage();

                                    if ((message != null) && message.isMessageIDVersion(ModeConfigurationMessage.GETMODE, ModeConfigurationDataMessage.VERSION))
                                    {
                                        ModeConfigurationDataMessage mode4 = new ModeConfigurationDataMessage(message.data);

                                        // The working configuration is replaced only after all
                                        // four modes have arrived; a reply that fails a check
                                        // earlier leaves the previous configuration in place.
                                        this.systemConfig = new Configuration();
                                        this.systemConfig.system = conf;
                                        this.systemConfig.mode1 = mode1.settings;
                                        this.systemConfig.mode2 = mode2.settings;
                                        this.systemConfig.mode3 = mode3.settings;
                                        this.systemConfig.mode4 = mode4.settings;
                                        // The snapshot is a new Configuration built from the
                                        // working one, and later edits are compared against it.
                                        this.systemConfigOrginal = new Configuration(systemConfig);

                                        if (SystemConfigAvailable != null)
                                        {
                                            SystemConfigAvailable(this, EventArgs.Empty);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while decoding or exchanging the mode data closes the
                        // connection.
                        close();
                    }
                }
                else
                {
                    close();
                }
            }
            catch (Exception)
            {
                close();
            }

        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void sendConfiguration(bool systemConfigOnly = false)
        {
            // Needs systemConfig to be set. The system block is sent first, and any reply other
            // than an ERROR message counts as accepted.
            sendMessage(SystemConfiguration.SAVECONFIG, systemConfig.system.getBuffer());
            Message message = readMessage();
            if (message == null)
            {                
                // By the time readMessage returns null it has already closed the port.
                throw new Exception("NO_RESPONSE");
            }
            else if (message.messageID != ErrorMessage.ERROR)
            {
                // OK, continue with flight modes
            }
            else
            {
                string moreInfos = "";
                // try to get version message if possible
                sendMessage(VersionMessage.GETVERSION);
                message = readMessage();
                if ((message != null) && (message.messageID == VersionMessage.GETVERSION))
                {
                    try
                    {
                        VersionMessage wsVersion = new VersionMessage(message.data);

                        moreInfos += "\n\nDevice:";
                        moreInfos += "\n - Software: "+VersionHelper.getSoftwareVersionString(wsVersion);
                        moreInfos += "\n - Software Date: " + VersionHelper.getSoftwareDateString(wsVersion);
                        moreInfos += "\n - Software Timestamp: " + VersionHelper.getSoftwareTimestampString(wsVersion);
                        
                    }
                    catch
                    {
                    }
                }
                throw new Exception("DEVICE_VERSION_MISMATCH");
            }

            if (!systemConfigOnly)
            {
                // Modes 1 to 4 are saved in order, each in its own SAVEMODE message; an error on
                // one stops the loop, so the later modes are not sent.
                for (int i = 1; i <= 4; i++)
                {
                    ModeConfigurationDataMessage msg = new ModeConfigurationDataMessage();
                    msg.version = ModeConfigurationDataMessage.VERSION;
                    msg.mode = i;
                    // mode1 is the starting choice and is replaced for modes 2, 3 and 4.
                    msg.settings = systemConfig.mode1;

                    if (i == 2) msg.settings = systemConfig.mode2;
                    if (i == 3) msg.settings = systemConfig.mode3;
                    if (i == 4) msg.settings = systemConfig.mode4;

                    sendMessage(ModeConfigurationDataMessage.SAVEMODE, msg.getBuffer());
                    message = readMessage();
                    if (message == null)
                    {                        
                        throw new Exception("NO_RESPONSE");
                    }
                    else if (message.messageID != ErrorMessage.ERROR)
                    {
                        // continue with other flight modes
                    }
                    else
                    {
                        string moreInfos = "";
                        // try to get version message if possible
                        sendMessage(VersionMessage.GETVERSION);
                        message = readMessage();
                        if ((message != null) && (message.messageID == VersionMessage.GETVERSION))
                        {
                            try
                            {
                                VersionMessage wsVersion = new VersionMessage(message.data);

                                moreInfos += "\n\nDevice:";
                                moreInfos += "\n - Software: " + VersionHelper.getSoftwareVersionString(wsVersion);
                                moreInfos += "\n - Software Date: " + VersionHelper.getSoftwareDateString(wsVersion);
                                moreInfos += "\n - Software Timestamp: " + VersionHelper.getSoftwareTimestampString(wsVersion);

                            }
                            catch
                            {
                            }
                        }
                        throw new Exception("DEVICE_VERSION_MISMATCH");
                    }
                }

                // Only a full send refreshes the snapshot. With systemConfigOnly the old snapshot
                // stays, so isSystemConfigChanged can still report the system values as changed.
                systemConfigOrginal = new Configuration(systemConfig);
                if (SystemConfigChanged != null)
                {
                    SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void copyFlightMode(int from, int to)
        {
            // Copies by building a new ModeConfiguration from the source mode. If from equals to,
            // or either value is outside 1 to 4, nothing changes, yet the event below still fires.
            if (to == 1)
            {
                if (from == 2)
                    systemConfig.mode1 = new ModeConfiguration(systemConfig.mode2);
                if (from == 3)
                    systemConfig.mode1 = new ModeConfiguration(systemConfig.mode3);
                if (from == 4)
                    systemConfig.mode1 = new ModeConfiguration(systemConfig.mode4);
            }

            if (to == 2)
            {
                if (from == 1)
                    systemConfig.mode2 = new ModeConfiguration(systemConfig.mode1);
                if (from == 3)
                    systemConfig.mode2 = new ModeConfiguration(systemConfig.mode3);
                if (from == 4)
                    systemConfig.mode2 = new ModeConfiguration(systemConfig.mode4);
            }

            if (to == 3)
            {
                if (from == 1)
                    systemConfig.mode3 = new ModeConfiguration(systemConfig.mode1);
                if (from == 2)
                    systemConfig.mode3 = new ModeConfiguration(systemConfig.mode2);
                if (from == 4)
                    systemConfig.mode3 = new ModeConfiguration(systemConfig.mode4);
            }

            if (to == 4)
            {
                if (from == 1)
                    systemConfig.mode4 = new ModeConfiguration(systemConfig.mode1);
                if (from == 2)
                    systemConfig.mode4 = new ModeConfiguration(systemConfig.mode2);
                if (from == 3)
                    systemConfig.mode4 = new ModeConfiguration(systemConfig.mode3);
            }

            // Raises SystemConfigAvailable, not SystemConfigChanged, after a copy.
            if (SystemConfigAvailable != null)
            {
                SystemConfigAvailable(this, EventArgs.Empty);
            }
        }

        public long? getConfigValue(String attributeName)
        {
            // With no configuration loaded the value reads as 0 rather than null.
            if (systemConfig == null) return 0L;
            return ReflectionHelper.getAttribute(attributeName, systemConfig);
        }

        public void setConfigValue(String attributeName, long value)
        {
            if (systemConfig != null)
            {
                // Writes the value through ReflectionHelper by attribute name and then raises
                // SystemConfigChanged; with no configuration loaded nothing happens.
                ReflectionHelper.setAttribute(attributeName, value, systemConfig);
                if (SystemConfigChanged != null)
                {
                    SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool isSystemConfigChanged()
        {
            // Relies on Configuration.Equals against the snapshot and needs systemConfig to be
            // set.
            return !(systemConfig.Equals(systemConfigOrginal));
        }

        public List<String> getSystemConfigChanges()
        {
            List<String> result = new List<String>();

            // Both configurations are flattened into name/value pairs, and each name from the
            // working copy is looked up in the snapshot; a name missing there throws
            // KeyNotFoundException. Names come out in the working copy's enumeration order.
            Dictionary<String, long> newValues = ReflectionHelper.analyse("", systemConfig);
            Dictionary<String, long> orgValues = ReflectionHelper.analyse("", systemConfigOrginal);

            foreach (KeyValuePair<String, long> f in newValues)
            {
                if (f.Value != orgValues[f.Key])
                {
                    result.Add(f.Key);
                }
            }

            return result;
        }

        public void loadSystemConfigFromFile(String filename)
        {
            ConfigHelper helper = new ConfigHelper();
            Configuration conf = helper.loadFromFile(filename);
            // Marks the loaded configuration as not default. The snapshot is left alone, so the
            // file's values show as changes against the device.
            conf.system.is_default = 0;
            systemConfig = conf;

            if (SystemConfigAvailable != null)
            {
                SystemConfigAvailable(this, EventArgs.Empty);
            }
            if (SystemConfigChanged != null)
            {
                SystemConfigChanged(this, EventArgs.Empty);
            }

        }

        public void saveSystemConfigToFile(String filename)
        {
            // Passes the versionInfo last read from the device, which is null if readVersion never
            // succeeded.
            ConfigHelper.saveToFile(filename, systemConfig, versionInfo);
        }

        /// <summary>
        /// Lets other code notify SystemConfigAvailable listeners after changing systemConfig
        /// directly.
        /// </summary>
        public void fireSystemConfigAvailable()
        {
            if (SystemConfigAvailable != null)
            {
                SystemConfigAvailable(this, EventArgs.Empty);
            }
        }
    }
}
