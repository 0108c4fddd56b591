/*
 * A fixed 32-byte version report covering device id, hardware and bootloader versions, serial
 * number, eight option bytes, firmware major/minor/patch and a build timestamp. fromBuffer reads
 * the fields in a fixed order, and getBuffer writes them back in the same order with the same
 * widths through NumberConvert. getSize is the total of those widths, so adding or resizing a
 * field means updating getSize, fromBuffer, getBuffer, the copy constructor and Equals together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_1_1.communication.messages
{
    public class VersionMessage
    {
        public static byte GETVERSION = 0x01;        

        /// <summary>
        /// Read and written as four bytes.
        /// </summary>
        public long device;
        public int hardware_major;
        public int hardware_minor;
        public int bootloader_major;
        public int bootloader_minor;
        public long serialnumber;
        /// <summary>
        /// The copy constructor and Equals read entries 0 to 7 directly, so both need options
        /// arrays of at least eight entries.
        /// </summary>
        public int[] options = new int[8];
        public int major;
        public int minor;
        public int patch;
        public int timestamp_year;
        public int timestamp_month;
        public int timestamp_day;
        public int timestamp_hour;
        public int timestamp_minute;

        public VersionMessage()
        {
        }
        /// <summary>
        /// The buffer must be exactly getSize bytes, 32; any other length throws before parsing.
        /// </summary>
        public VersionMessage(byte[] buffer)
        {
            if(buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize().ToString() + " bytes) not equal to buffersize(" + buffer.Length.ToString() + " bytes)");
            fromBuffer(buffer, 0);
        }
        /// <summary>
        /// options is copied into a new array, so the copy does not share the array with obj and
        /// changing one leaves the other unchanged.
        /// </summary>
        public VersionMessage(VersionMessage obj)
        {
            this.device = obj.device;
            this.hardware_major = obj.hardware_major;
            this.hardware_minor = obj.hardware_minor;
            this.bootloader_major = obj.bootloader_major;
            this.bootloader_minor = obj.bootloader_minor;
            this.serialnumber = obj.serialnumber;
            this.options = new int[8];
            this.options[0] = obj.options[0];
            this.options[1] = obj.options[1];
            this.options[2] = obj.options[2];
            this.options[3] = obj.options[3];
            this.options[4] = obj.options[4];
            this.options[5] = obj.options[5];
            this.options[6] = obj.options[6];
            this.options[7] = obj.options[7];
            this.major = obj.major;
            this.minor = obj.minor;
            this.patch = obj.patch;
            this.timestamp_year = obj.timestamp_year;
            this.timestamp_month = obj.timestamp_month;
            this.timestamp_day = obj.timestamp_day;
            this.timestamp_hour = obj.timestamp_hour;
            this.timestamp_minute = obj.timestamp_minute;
        }
        /// <summary>
        /// Totals 32 bytes: two four-byte fields (device, serialnumber), four single bytes for
        /// hardware and bootloader versions, 8 option bytes, four two-byte fields (major, minor,
        /// patch, year) and four single bytes for month, day, hour and minute.
        /// </summary>
        public static int getSize()
        {
            return sizeof(uint)+
                   sizeof(byte)+
                   sizeof(byte)+
                   sizeof(byte)+
                   sizeof(byte)+
				   sizeof(uint)+
                   sizeof(byte)*8+
                   sizeof(ushort)+
                   sizeof(ushort)+
                   sizeof(ushort)+
                   sizeof(ushort)+
                   sizeof(byte)+
                   sizeof(byte)+
                   sizeof(byte)+
                   sizeof(byte);
        }
        /// <summary>
        /// Reads the fields in this order: device, hardware, bootloader, serial, options, major,
        /// minor, patch, then the timestamp. Each read advances position by the width that getSize
        /// counts for that field.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            // The check includes position, so a message can be read from inside a longer buffer;
            // reading from position 4 needs a buffer of at least 36 bytes.
            if (position + VersionMessage.getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + VersionMessage.getSize().ToString() + " bytes)");
            this.device = NumberConvert.getUInt32(buffer, position);
            position += sizeof(uint);

            this.hardware_major = NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);

            this.hardware_minor = NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);

            this.bootloader_major = NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);

			this.bootloader_minor = NumberConvert.getUInt8(buffer, position);
			position += sizeof(byte);

            this.serialnumber = NumberConvert.getUInt32(buffer, position);
            position += sizeof(uint);

            // Replaces the options array with the one returned for these 8 bytes instead of
            // filling the existing array.
            this.options = NumberConvert.getUInt8Array(buffer, position, 8);
            position += sizeof(byte) * 8;

            this.major = NumberConvert.getUInt16(buffer, position);
            position += sizeof(ushort);

            this.minor = NumberConvert.getUInt16(buffer, position);
            position += sizeof(ushort);

            this.patch = NumberConvert.getUInt16(buffer, position);
            position += sizeof(ushort);

            // The year takes two bytes, while month, day, hour and minute each take one.
            this.timestamp_year = NumberConvert.getUInt16(buffer, position);
            position += sizeof(ushort);

            this.timestamp_month =  NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);

            this.timestamp_day = NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);

            this.timestamp_hour = NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);

            this.timestamp_minute = NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);
        }
        /// <summary>
        /// Writes the fields in the same order and widths that fromBuffer reads, so a parsed
        /// message written back gives the same byte layout.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt32(this.device));

            buffer.AddRange(NumberConvert.toBufferUInt8(this.hardware_major));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.hardware_minor));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.bootloader_major));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.bootloader_minor));

			buffer.AddRange(NumberConvert.toBufferUInt32(this.serialnumber));

            // Writes the whole options array through the array form of toBufferUInt8.
            buffer.AddRange(NumberConvert.toBufferUInt8(this.options));

			buffer.AddRange(NumberConvert.toBufferUInt16(this.major));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.minor));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.patch));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.timestamp_year));

            buffer.AddRange(NumberConvert.toBufferUInt8(this.timestamp_month));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.timestamp_day));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.timestamp_hour));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.timestamp_minute));

            return buffer.ToArray();
        }
        /// <summary>
        /// True only when every scalar field and all eight option entries match. obj must not be
        /// null, because its fields are read directly.
        /// </summary>
        public bool Equals(VersionMessage obj) 
		{
			if (this.device.Equals(obj.device) && 
			    this.hardware_major.Equals(obj.hardware_major) && 
			    this.hardware_minor.Equals(obj.hardware_minor) && 
			    this.bootloader_major.Equals(obj.bootloader_major) && 
			    this.bootloader_minor.Equals(obj.bootloader_minor) && 
			    this.serialnumber.Equals(obj.serialnumber) && 
			    this.options[0].Equals(obj.options[0]) && 
			    this.options[1].Equals(obj.options[1]) && 
			    this.options[2].Equals(obj.options[2]) && 
			    this.options[3].Equals(obj.options[3]) && 
			    this.options[4].Equals(obj.options[4]) && 
			    this.options[5].Equals(obj.options[5]) && 
			    this.options[6].Equals(obj.options[6]) && 
			    this.options[7].Equals(obj.options[7]) && 
			    this.major.Equals(obj.major) && 
			    this.minor.Equals(obj.minor) && 
			    this.patch.Equals(obj.patch) && 
			    this.timestamp_year.Equals(obj.timestamp_year) && 
			    this.timestamp_month.Equals(obj.timestamp_month) && 
			    this.timestamp_day.Equals(obj.timestamp_day) && 
			    this.timestamp_hour.Equals(obj.timestamp_hour) && 
			    this.timestamp_minute.Equals(obj.timestamp_minute))
			{
				return true;
			}
			return false;
		}
    }
}
