/*
 * Drives a configuration session with a device over a serial port. One shared instance opens the
 * port, exchanges framed request/reply messages and keeps the device's version, status, error log,
 * RC input, configuration and servo names in public fields, raising an event as each one is
 * updated. Each exchange writes a sync byte, message ID, little-endian length and CRC through
 * sendMessage; readMessage then waits for the sync byte, checks the CRC and resends the last
 * request once before closing the port. readConfiguration fills systemConfig and servoNames and
 * snapshots them as the *Orginal copies. Edits made through setConfigValue, the copy helpers or
 * file loading change only the working copies until sendConfiguration writes them back and
 * refreshes the snapshots. A separate STX/ETX framing, with an additive checksum and byte
 * escaping, carries the receiver factory-defaults command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;
using System.Threading;

namespace Ixridor_1_3_6.communication
{
    /// <summary>
    /// Methods marked Synchronized lock on the instance, so their exchanges with the port run one
    /// at a time. Nested calls, such as readMessage calling sendMessage, re-enter the lock already
    /// held.
    /// </summary>
    public class IxridorDevice
    {
        /// <summary>
        /// Receiver channel functions are zero-based: channel n is stored as n - 1, so channel 1 is
        /// 0 and channel 18 is 17. The value 18 is the disabled receiver channel.
        /// </summary>
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_1           = 0;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_2           = 1;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_3           = 2;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_4           = 3;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_5           = 4;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_6           = 5;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_7           = 6;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_8           = 7;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_9           = 8;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_10          = 9;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_11          = 10;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_12          = 11;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_13          = 12;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_14          = 13;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_15          = 14;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_16          = 15;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_17          = 16;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_18          = 17;
        public const int SERVO_FUNCTION_RECEIVERCHANNEL_DISABLED    = 18;

        /// <summary>
        /// Airframe functions start at 100, clear of the receiver channel range 0 to 18, so a servo
        /// output's function value can name either kind without overlap.
        /// </summary>
        public const int SERVO_FUNCTION_AILERON			            = 100;
        public const int SERVO_FUNCTION_AILERON_1					= 101;
        public const int SERVO_FUNCTION_AILERON_2					= 102;
        public const int SERVO_FUNCTION_ELEVATOR 					= 103;
        public const int SERVO_FUNCTION_RUDDER 		                = 104;
        public const int SERVO_FUNCTION_THROTTLE 		            = 105;
        public const int SERVO_FUNCTION_INNER_FLAPS 		        = 106;
        public const int SERVO_FUNCTION_INNER_FLAPS_1 		        = 107;
        public const int SERVO_FUNCTION_INNER_FLAPS_2 		        = 108;
        public const int SERVO_FUNCTION_MIDDLE_FLAPS 		        = 109;
        public const int SERVO_FUNCTION_MIDDLE_FLAPS_1 		        = 110;
        public const int SERVO_FUNCTION_MIDDLE_FLAPS_2 		        = 111;
        public const int SERVO_FUNCTION_AIRBRAKE					= 112;
        /// <summary>
        /// 255 is also the not-found result of findFirstServoFunctionMapped, so callers compare
        /// against it rather than against -1.
        /// </summary>
        public const int SERVO_FUNCTION_DISABLED                    = 255;

        public const int SERVO_MAXCOUNT                             = 16;
        /// <summary>
        /// These modes are numbered out of name order (disable all 0, no throttle 1, all 2, RX
        /// forward 3), so select them by constant and not by position.
        /// </summary>
        public const int SERVO_DISABLE_MESSAGE_DISABLE_ALL          = 0;
        public const int SERVO_DISABLE_MESSAGE_ENABLED_RXFORWARD    = 3;
        public const int SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE   = 1;
        public const int SERVO_DISABLE_MESSAGE_ENABLE_ALL           = 2;

        /// <summary>
        /// Receiver kinds start at 1; none of these constants uses 0.
        /// </summary>
        public const int RECEIVER_DISCRETE      = 1;
        public const int RECEIVER_PPM           = 2;
        public const int RECEIVER_SBUS          = 3;
        public const int RECEIVER_HOTT          = 4;
        public const int RECEIVER_SRXL          = 5;
        public const int RECEIVER_JETI          = 6;
        public const int RECEIVER_JR            = 7;
        public const int RECEIVER_HITEC         = 8;
        public const int RECEIVER_JETI_EXBUS    = 9;

        /// <summary>
        /// Singleton slot filled by getInstance and cleared by dispose.
        /// </summary>
        private static IxridorDevice instance = null;
        /// <summary>
        /// Null until an open call and null again after close. The read and write helpers use it
        /// without a null check.
        /// </summary>
        private SerialPort port = null;
        /// <summary>
        /// Command byte for the STX/ETX receiver frame built by sendRXCommandResetBinding.
        /// </summary>
        private byte SC_RECEIVER_FACTORY_DEFAULTS = 0xF0;
        /// <summary>
        /// Framing bytes of the receiver protocol. Any payload byte equal to one of these three is
        /// escaped by sendDataSTXETXEscaped.
        /// </summary>
        private byte STX = 0x02;
        private byte ETX = 0x03;
        private byte ESC = 0x1B;
        /// <summary>
        /// When true, writeBytes adds every written byte to singleline_count. The field is private
        /// and only set here, so counting is always on.
        /// </summary>
        private bool singleline = true;
        /// <summary>
        /// Number of incoming bytes still to discard. readByte drains this count to zero before
        /// returning a byte, so the first bytes received after a write, one per byte written, are
        /// dropped. Example: a request with a 3-byte payload writes 5 + 3 = 8 bytes, and the next
        /// read drops 8 bytes first.
        /// </summary>
        private int singleline_count = 0;
        /// <summary>
        /// Each read method replaces its field wholesale when it succeeds. The fields stay null
        /// until the first success.
        /// </summary>
        public VersionMessage versionInfo = null;
        public StatusMessage statusData = null;
        public ErrorLog errorLog = null;
        public RAWRCInputMessage rcInput = null;
        /// <summary>
        /// Working configuration edited by the helpers below. systemConfigOrginal is a snapshot
        /// taken after a full read or a successful send, and the pair drives isSystemConfigChanged
        /// and getSystemConfigChanges.
        /// </summary>
        public Configuration systemConfig = null;
        public Configuration systemConfigOrginal = null;
        /// <summary>
        /// Same working/snapshot pairing for servo names. sendConfiguration writes the names only
        /// when the two differ.
        /// </summary>
        public ServoNamesMessage servoNames = null;
        public ServoNamesMessage servoNamesOrginal = null;
        /// <summary>
        /// Set on a successful open and cleared on close, including the closes triggered by failed
        /// sends and reads.
        /// </summary>
        private bool isconnected = false;
        /// <summary>
        /// Remembered by sendMessage so that readMessage can resend the same request once after a
        /// bad or missing reply.
        /// </summary>
        private byte LastSendMessageID = 0;
        private byte[] LastSendMessageData = null;

        /// <summary>
        /// Raised after a port opens and after close releases a port. Handlers call connected() to
        /// tell which.
        /// </summary>
        public event EventHandler ConnectionStateChanged;

        /// <summary>
        /// Each is raised after its field has been replaced with freshly parsed data.
        /// </summary>
        public event EventHandler VersionInfoAvailable;
        public event EventHandler StatusDataAvailable;
        public event EventHandler ErrorLogAvailable;
        public event EventHandler RCInputAvailable;

        /// <summary>
        /// SystemConfigAvailable signals that a whole configuration was loaded or restructured;
        /// SystemConfigChanged signals that values were edited or written. Several methods raise
        /// both.
        /// </summary>
        public event EventHandler SystemConfigAvailable;
        public event EventHandler SystemConfigChanged;
        public event EventHandler ServonameChanged;

        private IxridorDevice()
        {
            // Created first when the plug-in takes a device. Servo names and .wcf files are code
            // page 1252, which .NET only has from this provider.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so two threads asking at once still
        /// get the same instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static IxridorDevice getInstance()
        {
            if (instance == null)
            {
                instance = new IxridorDevice();
            }

            return instance;
        }

        /// <summary>
        /// Closes the port if an instance exists, then clears the slot. A later getInstance builds
        /// a fresh object with no event subscribers and null data fields.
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
        /// Adopts a port the caller has already configured without opening it. It records whether
        /// the port is open and raises ConnectionStateChanged only in that case. The read and write
        /// timeouts are forced to 7000 ms.
        /// </summary>
        public bool open(SerialPort serialport)
        {
            port = serialport;
            this.setTimeout(7000);
            this.isconnected = serialport.IsOpen;

            if(ConnectionStateChanged != null && serialport.IsOpen)
            {
                ConnectionStateChanged(this, EventArgs.Empty);
            }

            return serialport.IsOpen;
        }
        

        /// <summary>
        /// Builds and opens a port at 115200 baud, 8 data bits, no parity, one stop bit and no
        /// handshake, with DTR and RTS low. Any failure, such as an unknown or busy port name,
        /// returns false without raising the event and leaves the unopened SerialPort in the port
        /// field.
        /// </summary>
        public bool open(String portName)
        {
            bool result = true;

            try
            {
                port = new SerialPort(portName);
                port.BaudRate = 115200;
                port.DataBits = 8;
                port.StopBits = StopBits.One;
                port.Parity = Parity.None;
                port.Handshake = Handshake.None;
                port.DtrEnable = false;
                port.RtsEnable = false;
                // Timeouts can be set on a SerialPort that is not yet open, so they are in place
                // before the first read.
                this.setTimeout(7000);
                port.Open();
                this.isconnected = true;

                if (ConnectionStateChanged != null)
                {
                    ConnectionStateChanged(this, EventArgs.Empty);
                }
            } catch { 
                result = false; 
            }

            return result;
        }

        /// <summary>
        /// Applies one value to both the read and the write timeout. It does nothing when no port
        /// exists, so a value set before open is lost; both open overloads set 7000 ms themselves.
        /// </summary>
        public void setTimeout(int timeout)
        {
            if(this.port != null)
            {
                port.ReadTimeout = timeout;
                port.WriteTimeout = timeout;
            }
        }

        /// <summary>
        /// Returns the read timeout only. With no port this throws a NullReferenceException, which
        /// is why callers check connected() first.
        /// </summary>
        public int getTimeout()
        {
            return this.port.ReadTimeout;
        }

        public void close()
        {
            // isconnected is cleared before closing so that it reads false even if Close throws.
            this.isconnected = false;

            if(port != null)
            {
                try
                {
                    port.Close();
                } catch{}
                port = null;

                // The event is raised only when a port was actually released, so a second close is
                // silent.
                if (ConnectionStateChanged != null)
                {
                    ConnectionStateChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool connected()
        {
            return this.isconnected;
        }

        /// <summary>
        /// Returns null when the request and its retry both failed. The bool from sendMessage is
        /// not checked here, so a failed send shows up as a failed read.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Message sendMessageAndReceive(byte messageID, byte[] data = null)
        {
            sendMessage(messageID, data);
            return readMessage();
        }

        /// <summary>
        /// Frame layout: sync byte, message ID, length low byte, length high byte, CRC, then the
        /// payload. The CRC covers the header, with its CRC byte at zero, plus the payload, which
        /// is exactly how readMessage checks it. Only the low 16 bits of the length are sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool sendMessage(byte messageID, byte[] data = null)
        {
            bool result = true;

            // Stored before writing, so a retry resends this exact request even if this send
            // itself fails.
            this.LastSendMessageID = messageID;
            this.LastSendMessageData = data;

            try
            {
                int length = (data != null ? data.Length : 0);
                byte[] buffer = new byte[5];
                buffer[0] = Message.HEADERSYNC;
                buffer[1] = messageID;
                // The 0xFF mask keeps the low byte of the length. The
                // header is little-endian: a 300-byte payload gives buffer[2] = 0x2C and buffer[3]
                // = 0x01.
                buffer[2] = (byte)(length & 0xFF);
                buffer[3] = (byte)((length & 0xFF00) >> 8);
                // Kept at zero while the CRC is computed, then overwritten with the result.
                buffer[4] = 0;
                
                IButtonCRC crc = new IButtonCRC();
                crc.update(buffer);
                if (data != null)
                {
                    crc.update(data);
                }
                buffer[4] = crc.getCRC();
                // Header and payload go out as two writes. Both pass through writeBytes, so both
                // count toward the bytes skipped on the next read.
                writeBytes(buffer);
                if (data != null)
                {
                    writeBytes(data);
                }
            }
            catch (Exception)
            {
                // Any exception closes the port, and connected() stays false until open is called
                // again.
                result = false;
                this.close();
            }

            return result;
        }


        /// <summary>
        /// Reads one frame: it skips bytes until the sync byte, reads the four remaining header
        /// bytes and the payload, then checks the CRC. On any exception (timeout, CRC mismatch,
        /// missing port) with retry true, it resends the stored request and reads once more with
        /// retry false. A second failure closes the port and returns null. A reply with an
        /// unexpected message ID is returned as is, and callers check the ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Message readMessage(bool retry = true)
        {
            Message message = null;

            try
            {
                 // Each non-sync byte costs a 10 ms pause. When nothing arrives,
                 // SerialPort.ReadByte throws a TimeoutException, which ends the wait through the
                 // catch below.
                 while (readByte() != Message.HEADERSYNC)
                 {
                     System.Threading.Thread.Sleep(10);
                 }

                 byte[] header = new byte[5];
                 header[0] = Message.HEADERSYNC;
                 header[1] = readByte();
                 header[2] = readByte();
                 header[3] = readByte();
                 header[4] = readByte();
                 message = new Message();
 
                 message.messageID = header[1];
                 // Little-endian length: header bytes 0x10 and 0x00 give 16, while 0x00 and 0x02
                 // give 512.
                 int length = (header[3] << 8) | header[2];
                 // A zero length leaves data null, matching a sender that passed no payload. Later
                 // code tests for null rather than for an empty array.
                 if (length > 0)
                 {
                     message.data = new byte[length];
                 }
                 byte crc = header[4];
                 // The sender computed the CRC with this byte at zero, so it must be zeroed again
                 // before recomputing.
                 header[4] = 0;

                 if(message.data != null)
                      readBytes(message.data, message.data.Length);

                 IButtonCRC crccalc = new IButtonCRC();
                 crccalc.update(header);
                 if (message.data != null)
                     crccalc.update(message.data);

                 if (crccalc.getCRC() != crc)
                 {
                    throw new Exception("Error reading message: crc failed!");
                 }
            }
            catch (Exception e)
            {
                // The inner call has retry false, so the recursion stops after one resend.
                if (retry == true)
                {
                    sendMessage(this.LastSendMessageID, this.LastSendMessageData);
                    return readMessage(false);
                }
                else
                {
                    // After the second failure the port is closed, and null tells the caller that
                    // no valid reply came.
                    this.close();
                    message = null;
                }
            }

            return message;
        }

        /// <summary>
        /// Before returning a byte, drains singleline_count by reading and dropping that many
        /// bytes. A ReadByte result of -1 (end of stream) comes back as 0; a timeout throws instead
        /// and reaches readMessage's catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte readByte()
        {
            byte ret = 0;
            // Example: after sendMessage writes a 5-byte header with no payload the count is 5,
            // and the first five bytes received are discarded here.
            while (singleline_count > 0)
            {
                //consume
                if (port.ReadByte() != -1)
                {
                    singleline_count--;
                }
            }

            int res = port.ReadByte();
            if (res != -1)
            {
                ret = (byte)res;
            }
            return ret;
        }

        /// <summary>
        /// Fills the first length bytes of data one readByte at a time. Any exception, including a
        /// timeout in the middle of the payload, passes on to readMessage.
        /// </summary>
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
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes one byte per call, and an exception from any single write is swallowed before the
        /// loop moves on, so callers get no error from here. The whole array length is added to
        /// singleline_count before the writes start.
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
                catch
                { }               
            }
        }

        /// <summary>
        /// Only runs while connected. A reply with the GETVERSION ID replaces versionInfo and
        /// raises VersionInfoAvailable, and a reply with any other ID throws. A null reply changes
        /// nothing, because readMessage has already closed the port.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readVersion()
        {
            if (this.connected())
            {
                Message message = sendMessageAndReceive(VersionMessage.GETVERSION);

                if (message != null && message.messageID == VersionMessage.GETVERSION)
                {
                    VersionMessage temp = new VersionMessage(message.data);
                    if (temp != null)
                    {
                        this.versionInfo = temp;
                        if(this.VersionInfoAvailable != null)
                        {
                            this.VersionInfoAvailable(this, new EventArgs());
                        }
                    }
                }
                else if(message != null)
                {
                    throw new Exception("VersionInfo version don't fits plugin version");
                }
            }
        }

        /// <summary>
        /// Uses a 400 ms timeout for this one exchange and restores the previous value before
        /// returning normally. Unlike readVersion, the reply must match both the message ID and
        /// StatusMessage.VERSION through isMessageIDVersion. A mismatch throws, and no reply leaves
        /// statusData unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readStatusData()
        {
            if (this.connected())
            {

                int oldtimeout = this.getTimeout();
                this.setTimeout(400);
                Message message = sendMessageAndReceive(StatusMessage.GETSTATUS);

                if (message != null && message.isMessageIDVersion(StatusMessage.GETSTATUS, StatusMessage.VERSION))
                {
                    this.statusData = new StatusMessage(message.data);
                    if (this.StatusDataAvailable != null)
                    {
                        this.StatusDataAvailable(this, EventArgs.Empty);
                    }
                }
                else if (message != null)
                {
                    throw new Exception("Statusmessage version don't fits plugin version");
                }
                this.setTimeout(oldtimeout);
            }
        }

        /// <summary>
        /// Follows the readStatusData pattern for the error log message and its version. The short
        /// timeout limits each read attempt to 400 ms instead of 7000 ms.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readErrorLog()
        {
            if (this.connected())
            {
                int oldtimeout = this.getTimeout();
                this.setTimeout(400);

                Message message = sendMessageAndReceive(ErrorLog.GETERRORLOG);

                if (message != null && message.isMessageIDVersion(ErrorLog.GETERRORLOG, ErrorLog.VERSION))
                {
                    this.errorLog = new ErrorLog(message.data);
                    if (this.ErrorLogAvailable != null)
                    {
                        this.ErrorLogAvailable(this, EventArgs.Empty);
                    }
                }
                else if (message != null)
                {
                    throw new Exception("Statusmessage version don't fits plugin version");
                }

                this.setTimeout(oldtimeout);
            }
        }

        /// <summary>
        /// Same request pattern for raw RC input, except that a reply with the wrong ID or version
        /// closes the connection instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readRCInput()
        {
            if (this.connected())
            {
                int oldtimeout = this.getTimeout();
                this.setTimeout(400);

                Message message = sendMessageAndReceive(RAWRCInputMessage.GETRAWRCINPUT);

                if (message != null && message.isMessageIDVersion(RAWRCInputMessage.GETRAWRCINPUT, RAWRCInputMessage.VERSION))
                {
                    this.rcInput = new RAWRCInputMessage(message.data);
                    if (this.RCInputAvailable != null)
                    {
                        this.RCInputAvailable(this, EventArgs.Empty);
                    }
                }
                else if (message != null)
                {
                    this.close();
                }

                this.setTimeout(oldtimeout);
            }
        }

        /// <summary>
        /// Replaces the working config and servo names with defaults without touching the *Orginal
        /// snapshots. isSystemConfigChanged then compares the defaults against what was last read
        /// from the device. With fireEvents false, no handler runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void resetConfiguration(bool fireEvents = true)
        {
            this.systemConfig = ConfigHelper.getDefaultConfig();
            this.servoNames = new ServoNamesMessage();
            if (fireEvents == true)
            {
                if (this.SystemConfigAvailable != null)
                {
                    this.SystemConfigAvailable(this, EventArgs.Empty);
                }
                if (this.SystemConfigChanged != null)
                {
                    this.SystemConfigChanged(this, EventArgs.Empty);
                }
                if (this.ServonameChanged != null)
                {
                    this.ServonameChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reads the servo names, then the system configuration, then flight modes 1 to 4, each
        /// with its own request; connected() is not checked. Servo names and their snapshot are
        /// stored as soon as they arrive. systemConfig and its snapshot are replaced, and
        /// SystemConfigAvailable raised, only when all four mode replies match. A bad names or
        /// system reply throws, while a bad mode reply returns quietly with the old systemConfig in
        /// place.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readConfiguration()
        {
            try
            {
                Message resp = sendMessageAndReceive(ServoNamesMessage.GET_SERVONAMES);
                
                if (resp != null && resp.isMessageIDVersion(ServoNamesMessage.GET_SERVONAMES, ServoNamesMessage.VERSION))
                {
                    this.servoNames = new ServoNamesMessage(resp.data);
                    this.servoNamesOrginal = new ServoNamesMessage(resp.data);
                }
                else
                {
                    throw new Exception("Error getting servo names");
                }

                resp = sendMessageAndReceive(SystemConfiguration.GETCONFIG);

                if (resp != null && resp.isMessageIDVersion(SystemConfiguration.GETCONFIG, SystemConfiguration.VERSION))
                {
                    try
                    {
                        SystemConfiguration systemConfig = new SystemConfiguration(resp.data);

                        // The request carries the ModeConfigurationMessage version and a mode
                        // number. The reply is checked against
                        // ModeConfigurationDataMessage.VERSION, a different message type.
                        ModeConfigurationMessage msg = new ModeConfigurationMessage();
                        msg.version = ModeConfigurationMessage.VERSION;

                        // Mode numbers are 1-based. The same request object is reused, with only
                        // mode changed before each send.
                        msg.mode = 1;
                        resp = sendMessageAndReceive(ModeConfigurationMessage.GETMODE, msg.getBuffer());
                        if (resp != null && resp.isMessageIDVersion(ModeConfigurationMessage.GETMODE, ModeConfigurationDataMessage.VERSION))
                        {
                            ModeConfigurationDataMessage m1 = new ModeConfigurationDataMessage(resp.data);
                            msg.mode = 2;
                            resp = sendMessageAndReceive(ModeConfigurationMessage.GETMODE, msg.getBuffer());

                            if (resp != null && resp.isMessageIDVersion(ModeConfigurationMessage.GETMODE, ModeConfigurationDataMessage.VERSION))
                            {
                                ModeConfigurationDataMessage m2 = new ModeConfigurationDataMessage(resp.data);

                                msg.mode = 3;
                                resp = sendMessageAndReceive(ModeConfigurationMessage.GETMODE, msg.getBuffer());

                                if (resp != null && resp.isMessageIDVersion(ModeConfigurationMessage.GETMODE, ModeConfigurationDataMessage.VERSION))
                                {
                                    ModeConfigurationDataMessage m3 = new ModeConfigurationDataMessage(resp.data);
                                    msg.mode = 4;
                                    resp = sendMessageAndReceive(ModeConfigurationMessage.GETMODE, msg.getBuffer());

                                    if (resp != null && resp.isMessageIDVersion(ModeConfigurationMessage.GETMODE, ModeConfigurationDataMessage.VERSION))
                                    {
                                        ModeConfigurationDataMessage m4 = new ModeConfigurationDataMessage(resp.data);
                                        // With all five parts in hand, the working configuration
                                        // is assembled and then copied into the snapshot.
                                        this.systemConfig = new Configuration();
                                        this.systemConfig.system = systemConfig;
                                        this.systemConfig.mode1 = m1.settings;
                                        this.systemConfig.mode2 = m2.settings;
                                        this.systemConfig.mode3 = m3.settings;
                                        this.systemConfig.mode4 = m4.settings;

                                        this.systemConfigOrginal = new Configuration(this.systemConfig);

                                        if (this.SystemConfigAvailable != null)
                                        {
                                            this.SystemConfigAvailable(this, EventArgs.Empty);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
                else
                {
                    throw new Exception("Ixridor communication version mismatch");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes the servo names (only when they differ from the snapshot), then the system part,
        /// then the four modes unless systemConfigOnly is true. A null reply throws NO_RESPONSE. An
        /// ERROR reply to the system or a mode write makes it request the device version and then
        /// throw DEVICE_VERSION_MISMATCH. Any other reply counts as success, and the configuration
        /// snapshot is refreshed only after every write has passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void sendConfiguration(bool systemConfigOnly = false)
        {
            Message resp;

            // servoNames must not be null here. Its Equals decides whether the name write is
            // needed.
            if(!this.servoNames.Equals(this.servoNamesOrginal))
            {
                resp = sendMessageAndReceive(ServoNamesMessage.SET_SERVONAMES, servoNames.getBuffer());
                if (resp == null)
                {
                    throw new Exception("NO_RESPONSE");
                }
                else
                {
                    // Fresh snapshot of the names just sent, so a later call skips the name write
                    // unless they change again.
                    this.servoNamesOrginal = new ServoNamesMessage(this.servoNames);
                }
            }

            // The reply ID is compared only against ErrorMessage.ERROR; any other ID is taken as
            // acknowledgement.
            resp = sendMessageAndReceive(SystemConfiguration.SAVECONFIG, systemConfig.system.getBuffer());
            if (resp == null)
            {
                throw new Exception("NO_RESPONSE");
            }
            else if (resp.messageID == ErrorMessage.ERROR)
            {
                String info = "";

                // A missing version reply or a parse failure is ignored; the throw below happens
                // either way.
                resp = sendMessageAndReceive(VersionMessage.GETVERSION);
                if (resp != null && resp.messageID == VersionMessage.GETVERSION)
                {
                    try
                    {
                        VersionMessage devicever = new VersionMessage(resp.data);
                        info += "\n\nDevice:";
                        info += "\n - Software: " + VersionHelper.getSoftwareVersionString(devicever);
                        info += "\n - Software Date: " + VersionHelper.getSoftwareDateString(devicever);
                        info += "\n - Software Timestamp: " + VersionHelper.getSoftwareTimestampString(devicever);
                    }
                    catch { }
                }
                
                throw new Exception("DEVICE_VERSION_MISMATCH");
            }
            
            if (systemConfigOnly == false)
            {
                // Slot 1 starts with mode1 and the ifs swap in mode2 to mode4, so slot n sends
                // modeN. For example, slot 3 sends systemConfig.mode3 with msg.mode = 3.
                for (int slot = 1; slot <= 4; slot++)
                {
                    ModeConfigurationDataMessage msg = new ModeConfigurationDataMessage();
                    msg.version = ModeConfigurationDataMessage.VERSION;
                    msg.mode = slot;
                    msg.settings = systemConfig.mode1;
                    if (slot == 2)
                        msg.settings = systemConfig.mode2;
                    if (slot == 3)
                        msg.settings = systemConfig.mode3;
                    if (slot == 4)
                        msg.settings = systemConfig.mode4;

                    resp = sendMessageAndReceive(ModeConfigurationDataMessage.SAVEMODE, msg.getBuffer());

                    if (resp == null)
                    {
                        throw new Exception("NO_RESPONSE");
                    }
                    else if (resp.messageID == ErrorMessage.ERROR)
                    {
                        String info = "";

                        resp = sendMessageAndReceive(VersionMessage.GETVERSION);
                        if (resp != null && resp.messageID == VersionMessage.GETVERSION)
                        {
                            try
                            {
                                VersionMessage devicever = new VersionMessage(resp.data);
                                info += "\n\nDevice:";
                                info += "\n - Software: " + VersionHelper.getSoftwareVersionString(devicever);
                                info += "\n - Software Date: " + VersionHelper.getSoftwareDateString(devicever);
                                info += "\n - Software Timestamp: " + VersionHelper.getSoftwareTimestampString(devicever);
                            }
                            catch { }
                        }

                        throw new Exception("DEVICE_VERSION_MISMATCH");
                    }
                }
            }

            // Reached only when every write was acknowledged.
            this.systemConfigOrginal = new Configuration(this.systemConfig);
            if (this.SystemConfigChanged != null)
            {
                this.SystemConfigChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Phase numbers are 1-based: copyFlapsPhase(2, 1) copies flaps_phase[1] into
        /// flaps_phase[0]. The target is filled from the source's getBuffer bytes through
        /// fromBuffer, so the two stay separate objects. Numbers outside the array's range throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void copyFlapsPhase(int from, int to)
        {
            byte[] temp = this.systemConfig.system.flaps_phase[from-1].getBuffer();
            this.systemConfig.system.flaps_phase[to-1].fromBuffer(temp, 0);

            if (this.SystemConfigChanged != null)
            {
                this.SystemConfigChanged(this, EventArgs.Empty);
            }
            if (this.SystemConfigAvailable != null)
            {
                this.SystemConfigAvailable(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Flight modes are numbered 1 to 4, and the target gets a new ModeConfiguration built from
        /// the source. Equal from and to values, or numbers outside 1 to 4, change nothing, but
        /// SystemConfigAvailable is still raised. SystemConfigChanged is not raised here.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void copyFlightMode(int from, int to)
        {
            if (to == 1)
            {
                if (from == 2)
                    this.systemConfig.mode1 = new ModeConfiguration(this.systemConfig.mode2);
                if (from == 3)
                    this.systemConfig.mode1 = new ModeConfiguration(this.systemConfig.mode3);
                if (from == 4)
                    this.systemConfig.mode1 = new ModeConfiguration(this.systemConfig.mode4);
            }
            if (to == 2)
            {
                if (from == 1)
                    this.systemConfig.mode2 = new ModeConfiguration(this.systemConfig.mode1);
                if (from == 3)
                    this.systemConfig.mode2 = new ModeConfiguration(this.systemConfig.mode3);
                if (from == 4)
                    this.systemConfig.mode2 = new ModeConfiguration(this.systemConfig.mode4);
            }
            if (to == 3)
            {
                if (from == 1)
                    this.systemConfig.mode3 = new ModeConfiguration(this.systemConfig.mode1);
                if (from == 2)
                    this.systemConfig.mode3 = new ModeConfiguration(this.systemConfig.mode2);
                if (from == 4)
                    this.systemConfig.mode3 = new ModeConfiguration(this.systemConfig.mode4);
            }
            if (to == 4)
            {
                if (from == 1)
                    this.systemConfig.mode4 = new ModeConfiguration(this.systemConfig.mode1);
                if (from == 2)
                    this.systemConfig.mode4 = new ModeConfiguration(this.systemConfig.mode2);
                if (from == 3)
                    this.systemConfig.mode4 = new ModeConfiguration(this.systemConfig.mode3);
            }

            if (this.SystemConfigAvailable != null)
            {
                this.SystemConfigAvailable(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Looks up a value by attribute path through ReflectionHelper. Without a loaded
        /// configuration it returns 0 rather than null.
        /// </summary>
        public long? getConfigValue(String attributeName)
        {
            if (this.systemConfig != null)
            {
                return ReflectionHelper.getAttribute(attributeName, this.systemConfig);
            }

            return 0;
        }

        /// <summary>
        /// Uses the same path format built in reverseServoFunctionMapped, for example
        /// "system.rcout.3.reverse". Does nothing without a configuration; otherwise it raises
        /// SystemConfigChanged after each write.
        /// </summary>
        public void setConfigValue(String attributeName, long value)
        {
            if (this.systemConfig != null)
            {
                ReflectionHelper.setAttribute(attributeName, value, this.systemConfig);
                if (this.SystemConfigChanged != null)
                {
                    this.SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Scans outputs 0 to servocount - 1, with servocount derived from versionInfo, for one
        /// whose function equals any of the three IDs. The loop stops at the first hit, so the
        /// array holds at most one index. Example: if rcout[2] and rcout[5] both have function 104,
        /// findServoFunctionMapped(104) returns {2}.
        /// </summary>
        public int[] findServoFunctionMapped(int functionID, int secondFunctionID = 254, int thirdFunctionID = 254)
        {
            List<int> temp = new List<int>();
            int servocount = VersionHelper.getDeviceServoCount(this.versionInfo);

            for (int i = 0; i < servocount; i++)
            {
                if (this.systemConfig.system.rcout[i].function == functionID || this.systemConfig.system.rcout[i].function == secondFunctionID || this.systemConfig.system.rcout[i].function == thirdFunctionID)
                {
                    temp.Add(i);
                    break;
                }
            }
            return temp.ToArray();
        }

        /// <summary>
        /// Same scan, returning the index itself or SERVO_FUNCTION_DISABLED (255) when no output
        /// matches. Example: if only rcout[0].function is 105, findFirstServoFunctionMapped(105)
        /// returns 0.
        /// </summary>
        public int findFirstServoFunctionMapped(int functionID, int secondFunctionID = 254, int thirdFunctionID = 254)
        {
            int ret = IxridorDevice.SERVO_FUNCTION_DISABLED;
            int servocount = VersionHelper.getDeviceServoCount(this.versionInfo);

            for (int i = 0; i < servocount; i++)
            {
                if (this.systemConfig.system.rcout[i].function == functionID || this.systemConfig.system.rcout[i].function == secondFunctionID || this.systemConfig.system.rcout[i].function == thirdFunctionID)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// True when some output below the device's servo count carries one of the given functions.
        /// </summary>
        public bool isServoFunctionMapped(int functionID, int secondFunctionID = 254, int thirdFunctionID = 254)
        {
            return (this.findFirstServoFunctionMapped(functionID, secondFunctionID, thirdFunctionID) != IxridorDevice.SERVO_FUNCTION_DISABLED);
        }

        /// <summary>
        /// Unlike the find methods, this visits every matching output. A reverse value of 1 becomes
        /// 0 and any other value becomes 1. Each change goes through setConfigValue, so
        /// SystemConfigChanged fires once per matching output.
        /// </summary>
        public void reverseServoFunctionMapped(int functionID, int secondFunctionID = 254, int thirdFunctionID = 254)
        {
            int servocount = VersionHelper.getDeviceServoCount(this.versionInfo);

            for (int i = 0; i < servocount; i++)
            {
                if (this.systemConfig.system.rcout[i].function == functionID || this.systemConfig.system.rcout[i].function == secondFunctionID || this.systemConfig.system.rcout[i].function == thirdFunctionID)
                {
                    this.setConfigValue("system.rcout." + i + ".reverse", systemConfig.system.rcout[i].reverse == 1 ? 0 : 1);
                }
            }
        }

        /// <summary>
        /// id is 0-based while the field names are 1-based, so id 0 sets servoname1. The event
        /// fires only when the new name differs from the one getServoName returns.
        /// </summary>
        public void setServoName(int id, String name)
        {
            if (this.getServoName(id) != name)
            {
                ReflectionHelper.ReflectionField field = ReflectionHelper.getField("servoname" + (id + 1), this.servoNames);
                field.field.SetValue(field.instance, name);

                if (this.ServonameChanged != null)
                {
                    this.ServonameChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Any failure, such as an id with no matching field or a null value, returns an empty
        /// string.
        /// </summary>
        public String getServoName(int id)
        {
            try
            {
                ReflectionHelper.ReflectionField field = ReflectionHelper.getField("servoname" + (id + 1), this.servoNames);
                return field.field.GetValue(field.instance).ToString();
            }
            catch { }
            return "";
        }

        /// <summary>
        /// True when either the configuration or the servo names differ from their snapshots, using
        /// each type's Equals.
        /// </summary>
        public bool isSystemConfigChanged()
        {
            return !(this.systemConfig.Equals(this.systemConfigOrginal) && this.servoNames.Equals(this.servoNamesOrginal));
        }

        /// <summary>
        /// Flattens both configurations into path-to-value dictionaries and returns the paths whose
        /// values differ; servo names are not in this list. Every path in the working copy must
        /// also exist in the snapshot, or the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public List<String> getSystemConfigChanges()
        {
            List<String> result = new List<string>();

            Dictionary<String, long> current = ReflectionHelper.analyse("", this.systemConfig);
            Dictionary<String, long> orginal = ReflectionHelper.analyse("", this.systemConfigOrginal);

            foreach (KeyValuePair<String, long> entry in current)
            {
                if (entry.Value != orginal[entry.Key])
                {
                    result.Add(entry.Key);
                }
            }

            return result;
        }

        /// <summary>
        /// Loads a configuration file and makes it the working copy, with is_default set to 0.
        /// Missing default values only produce a message box, and the load still goes ahead. The
        /// snapshots are not touched, so the loaded values count as changes until sendConfiguration
        /// writes them. All three configuration events are raised.
        /// </summary>
        public void loadSystemConfigFromFile(String filename)
        {
            ConfigHelper ch = new ConfigHelper();
            Configuration config = ch.loadFromFile(filename);

            if (ch.errorKeysSetMissingDefault.Count != 0)
            {
                   System.Windows.MessageBox.Show("Configuration default values missing!");
            }
            config.system.is_default = 0;
            this.systemConfig = config;
            this.servoNames = ch.servoNames;

            if (this.SystemConfigAvailable != null)
            {
                this.SystemConfigAvailable(this, EventArgs.Empty);
            }
            if (this.SystemConfigChanged != null)
            {
                this.SystemConfigChanged(this, EventArgs.Empty);
            }
            if (this.ServonameChanged != null)
            {
                this.ServonameChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes the working configuration, the servo names and the device version to the file
        /// through ConfigHelper.
        /// </summary>
        public void saveSystemConfigToFile(String filename)
        {
            ConfigHelper.saveToFile(filename, this.systemConfig, this.servoNames, this.versionInfo);
        }

        /// <summary>
        /// Lets other code raise SystemConfigAvailable without changing any data.
        /// </summary>
        public void fireSystemConfigAvailable()
        {
            if (this.SystemConfigAvailable != null)
            {
                this.SystemConfigAvailable(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sends the single command byte in the STX/ETX receiver frame, and no reply is read. For
        /// 0xF0 the checksum is 0x0F, so the wire bytes are 02 F0 0F 03.
        /// </summary>
        public void sendRXCommandResetBinding()
        {
            byte[] data = new byte[1];
            data[0] = SC_RECEIVER_FACTORY_DEFAULTS;

            sendDataSTXETX(data);
        }

        /// <summary>
        /// Appends a checksum: the payload bytes summed with byte wraparound, then inverted with
        /// XOR 0xFF. Example: 0x80 + 0x90 = 0x110, kept as 0x10, and 0x10 ^ 0xFF gives 0xEF. The
        /// checksum is computed over the unescaped bytes, before escaping.
        /// </summary>
        private void sendDataSTXETX(byte[] buffer)
        {
            byte[] temp = new byte[buffer.Length+1];
            byte crc = 0;
            int index = 0;

            foreach(byte b in buffer)
            {
                temp[index] = b;
                crc += b;
                index++;
            }
            
            crc ^= 0xFF;

            temp[temp.Length-1] = crc;

            sendDataSTXETXEscaped(temp);
        }

        /// <summary>
        /// Wraps the buffer in STX and ETX and replaces each STX, ETX or ESC inside it by ESC
        /// followed by the byte plus 0x20. So 0x02 becomes 1B 22, 0x03 becomes 1B 23 and 0x1B
        /// becomes 1B 3B, and the checksum byte is escaped the same way when it matches one of
        /// them.
        /// </summary>
        private void sendDataSTXETXEscaped(byte[] buffer)
        {            
            List<byte> temp = new List<byte>();

            temp.Add(this.STX);

            foreach (byte b in buffer)
            {
                if (b == STX || b == ETX || b == ESC)
                {
                    temp.Add(this.ESC);
                    temp.Add((byte)(b + 0x20));
                }
                else
                {
                    temp.Add(b);
                }
            }
            temp.Add(this.ETX);

            byte[] tosend = temp.ToArray(); 

            // Goes through writeBytes like the main protocol, so these bytes also add to
            // singleline_count and are skipped by the next readByte.
            this.writeBytes(tosend);
        }
    }
}
