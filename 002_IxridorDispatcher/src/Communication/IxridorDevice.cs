/*
 * Runs one serial link to the Ixridor through a single shared instance and frames every message as
 * a 5-byte header (sync byte, message ID, 16-bit little-endian length, CRC) followed by the
 * payload. sendMessage records the request, computes the CRC over the header with its CRC byte
 * zeroed plus the payload, and writes the bytes one at a time. readMessage searches for the sync
 * byte, reads the header and payload, and checks the CRC the same way; on a read error or a CRC
 * mismatch it resends the last request once and reads again. The link echoes what is sent:
 * writeBytes counts the bytes it sends, and readByte discards that many before it returns real
 * data. open must receive an already opened port, and any final failure closes the port and raises
 * ConnectionStateChanged.
 */
using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;

namespace Ixridor_Dispatcher.Communication
{
    /// <summary>
    /// Process-wide singleton wrapping one serial link to the Ixridor: the transport part of the
    /// versioned plug-ins' device class (framing, CRC check with one resend, echo skip).
    /// </summary>
    public class IxridorDevice
    {
        /// <summary>
        /// Created on the first getInstance call, and set back to null by dispose.
        /// </summary>
        private static IxridorDevice instance = null;
        private SerialPort port = null;
        /// <summary>
        /// Only set here, so echo counting is always on.
        /// </summary>
        private bool singleline = true;
        /// <summary>
        /// Number of bytes this side has sent whose echo has not yet been read and discarded.
        /// </summary>
        private int singleline_count = 0;
        private bool isconnected = false;
        /// <summary>
        /// Together with the next field, keeps the last request so readMessage can resend it after
        /// a failed read.
        /// </summary>
        private byte LastSendMessageID = 0;
        private byte[] LastSendMessageData = null;

        public event EventHandler ConnectionStateChanged;

        private IxridorDevice()
        {
            
        }

        /// <summary>
        /// Synchronized on a static method locks the type, so concurrent first calls still create
        /// only one instance.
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
        /// Drops the singleton. closePort false leaves the port open, so that the plug-in the
        /// device is handed to can adopt it.
        /// </summary>
        public static void dispose(bool closePort)
        {
            // After this, getInstance builds a fresh instance that holds no port.
            if (instance != null && closePort)
            {
                instance.close();
            }
            
            instance = null;
        }

        
        /// <summary>
        /// Adopts the port without opening it and returns its open state; the event fires only when
        /// the port is already open.
        /// </summary>
        public bool open(SerialPort serialport)
        {
            port = serialport;
            // 7 s is the default for long exchanges; the flashing drops to 2 s per acknowledgement.
            this.setTimeout(7000);
            this.isconnected = serialport.IsOpen;

            if(ConnectionStateChanged != null && serialport.IsOpen)
            {
                ConnectionStateChanged(this, EventArgs.Empty);
            }

            return serialport.IsOpen;
        }
        

        public void setTimeout(int timeout)
        {
            if(this.port != null)
            {
                port.ReadTimeout = timeout;
                port.WriteTimeout = timeout;
            }
        }

        public void close()
        {
            // Close errors are swallowed, and the event fires only if a port was actually held.
            this.isconnected = false;

            if(port != null)
            {
                try
                {
                    port.Close();
                } catch{}
                port = null;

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
        /// Synchronized instance methods share the instance lock, so sends, reads and byte I/O on
        /// one device never interleave across threads, and readMessage can call sendMessage while
        /// it holds that lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool sendMessage(byte messageID, byte[] data = null)
        {
            bool result = true;

            // Stored before the try, so even a failed send can be repeated by readMessage.
            this.LastSendMessageID = messageID;
            this.LastSendMessageData = data;

            try
            {
                // The header keeps only the low 16 bits of the length: a 70000-byte payload is
                // announced as 4464.
                int length = (data != null ? data.Length : 0);
                byte[] buffer = new byte[5];
                buffer[0] = Message.HEADERSYNC;
                buffer[1] = messageID;
                // The header is little-endian: a 300-byte payload gives buffer[2] = 0x2C and buffer[3]
                // = 0x01.
                buffer[2] = (byte)(length & 0xFF);
                buffer[3] = (byte)((length & 0xFF00) >> 8);
                // The CRC byte is zero while the CRC is computed; readMessage zeroes it the same
                // way before it checks.
                buffer[4] = 0;
                
                IButtonCRC crc = new IButtonCRC();
                crc.update(buffer);
                if (data != null)
                {
                    crc.update(data);
                }
                buffer[4] = crc.getCRC();
                // writeBytes swallows errors on each byte, so the catch below covers failures
                // outside those single writes.
                writeBytes(buffer);
                if (data != null)
                {
                    writeBytes(data);
                }
            }
            catch (Exception)
            {
                result = false;
                this.close();
            }

            return result;
        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        public Message readMessage(bool retry = true)
        {
            Message message = null;

            try
            {
                 // Bytes before the sync byte are dropped with a 10 ms pause between them; a read
                 // timeout ends the search in the catch.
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
                 // For example, header[2] = 0x2C and header[3] = 0x01 give 300.
                 int length = (header[3] << 8) | header[2];
                 // A zero length leaves data null, so no payload is read and none is added to the
                 // CRC.
                 if (length > 0)
                 {
                     message.data = new byte[length];
                 }
                 byte crc = header[4];
                 header[4] = 0;

                 if(message.data != null)
                      readBytes(message.data, message.data.Length);

                 IButtonCRC crccalc = new IButtonCRC();
                 crccalc.update(header);
                 if (message.data != null)
                     crccalc.update(message.data);

                 if (crccalc.getCRC() != crc)
                 {
                    byte temp = crccalc.getCRC();
                    throw new Exception("Error reading message: crc failed!");
                 }
            }
            catch (Exception e)
            {
                // Only one resend is made: the nested call passes retry as false, so a second
                // failure closes the port and returns null.
                if (retry == true)
                {
                    sendMessage(this.LastSendMessageID, this.LastSendMessageData);
                    return readMessage(false);
                }
                else
                {
                    this.close();
                    message = null;
                }
            }

            return message;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte readByte()
        {
            byte ret = 0;
            // Drains the echo of earlier writes; ReadByte blocks until a byte arrives or the
            // timeout throws.
            while (singleline_count > 0)
            {
                //consume
                if (port.ReadByte() != -1)
                {
                    singleline_count--;
                }
            }

            int res = port.ReadByte();
            // A -1 (end of stream) is returned as 0, which callers cannot tell apart from a real
            // zero byte.
            if (res != -1)
            {
                ret = (byte)res;
            }
            return ret;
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
            catch(Exception e)
            {
                // Sends any read failure on to readMessage's catch, which resends or closes.
                throw e;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void writeBytes(byte[] data)
        {
            // Counted before writing, so every byte of the frame is later skipped as echo even if
            // some writes fail.
            if (singleline)
            {
                singleline_count += data.Length;
            }
            for (int i = 0; i < data.Length; i++)
            {
                try
                {
                    // Writes one byte per call; a failed byte is dropped and the loop moves on to
                    // the next.
                    port.Write(data, i, 1);
                }
                catch
                { }               
            }
        }

    }
}
