/*
 * Holds a 32-byte version and identity record and converts it to and from a byte array. The fields
 * are: 32-bit device and serialnumber values, 8-bit hardware and bootloader numbers, an array of
 * eight 8-bit options, 16-bit major, minor, patch and year, and 8-bit month, day, hour and minute.
 * fromBuffer and getBuffer walk the same fields in the same order through NumberConvert, so they
 * must change together. The byte-array constructor demands exactly getSize() bytes and parses from
 * offset 0, while fromBuffer can read at any offset in a larger buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class VersionMessage
    {
        public static byte GETVERSION = 0x01;

        /// <summary>
        /// device and serialnumber are read as unsigned 32-bit values; a long holds their full
        /// range.
        /// </summary>
        public long device;
        public int hardware_major;
        public int hardware_minor;
        public int bootloader_major;
        public int bootloader_minor;
        public long serialnumber;
        /// <summary>
        /// The constructors allocate eight entries, and the copy constructor and Equals index 0
        /// through 7, so any array assigned here needs at least eight.
        /// </summary>
        public int[] options;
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
            options = new int[8];
        }

        public VersionMessage(byte[] buffer)
        {
            // The length is checked first, so a wrong-sized buffer throws before options is
            // allocated or any field is set.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }

            options = new int[8];

            fromBuffer(buffer, 0);
        }

        public VersionMessage(VersionMessage obj)
        {
            this.device = obj.device;
            this.hardware_major = obj.hardware_major;
            this.hardware_minor = obj.hardware_minor;
            this.bootloader_major = obj.bootloader_major;
            this.bootloader_minor = obj.bootloader_minor;
            this.serialnumber = obj.serialnumber;
            // A fresh array, so the copy does not share options with obj; obj.options must hold at
            // least eight entries or the indexing throws IndexOutOfRangeException.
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
        /// 4 + 1 + 1 + 1 + 1 + 4 + 8 + 2 + 2 + 2 + 2 + 1 + 1 + 1 + 1 = 32 bytes, the widths
        /// fromBuffer advances by.
        /// </summary>
        public static int getSize()
        {
            return 32;
        }

        /// <summary>
        /// The offset is a local copy, so callers stepping through consecutive records must add
        /// getSize() themselves; a start with fewer than 32 bytes remaining throws before any field
        /// is set.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            device = NumberConvert.getUInt32(buffer, position);
            position += 4;
            hardware_major = NumberConvert.getUInt8(buffer, position);
            position += 1;
            hardware_minor = NumberConvert.getUInt8(buffer, position);
            position += 1;
            bootloader_major = NumberConvert.getUInt8(buffer, position);
            position += 1;
            bootloader_minor = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // serialnumber sits at offsets 8-11, after device (0-3) and the four single-byte
            // hardware and bootloader numbers (4-7).
            serialnumber = NumberConvert.getUInt32(buffer, position);
            position += 4;
            // options fills offsets 12-19 and replaces the array the constructor allocated with
            // the one getUInt8Array returns.
            options = NumberConvert.getUInt8Array(buffer, position, 8);
            position += 8;
            // major, minor and patch take the two-byte slots at 20-21, 22-23 and 24-25.
            major = NumberConvert.getUInt16(buffer, position);
            position += 2;
            minor = NumberConvert.getUInt16(buffer, position);
            position += 2;
            patch = NumberConvert.getUInt16(buffer, position);
            position += 2;
            // timestamp_year is two bytes at 26-27; month, day, hour and minute follow as single
            // bytes at 28-31.
            timestamp_year = NumberConvert.getUInt16(buffer, position);
            position += 2;
            timestamp_month = NumberConvert.getUInt8(buffer, position);
            position += 1;
            timestamp_day = NumberConvert.getUInt8(buffer, position);
            position += 1;
            timestamp_hour = NumberConvert.getUInt8(buffer, position);
            position += 1;
            timestamp_minute = NumberConvert.getUInt8(buffer, position);
            position += 1;
        }

        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt32(device));
            buffer.AddRange(NumberConvert.toBufferUInt8(hardware_major));
            buffer.AddRange(NumberConvert.toBufferUInt8(hardware_minor));
            buffer.AddRange(NumberConvert.toBufferUInt8(bootloader_major));
            buffer.AddRange(NumberConvert.toBufferUInt8(bootloader_minor));
            buffer.AddRange(NumberConvert.toBufferUInt32(serialnumber));
            // The whole options array is passed in one call, matching the single getUInt8Array
            // read at offset 12.
            buffer.AddRange(NumberConvert.toBufferUInt8(options));
            buffer.AddRange(NumberConvert.toBufferUInt16(major));
            buffer.AddRange(NumberConvert.toBufferUInt16(minor));
            buffer.AddRange(NumberConvert.toBufferUInt16(patch));
            buffer.AddRange(NumberConvert.toBufferUInt16(timestamp_year));
            buffer.AddRange(NumberConvert.toBufferUInt8(timestamp_month));
            buffer.AddRange(NumberConvert.toBufferUInt8(timestamp_day));
            buffer.AddRange(NumberConvert.toBufferUInt8(timestamp_hour));
            buffer.AddRange(NumberConvert.toBufferUInt8(timestamp_minute));

            return buffer.ToArray();
        }

        /// <summary>
        /// Compares options element by element rather than by reference, so a message made by the
        /// copy constructor compares equal to its source. This is not an override of object.Equals,
        /// and a null obj throws NullReferenceException.
        /// </summary>
        public Boolean Equals(VersionMessage obj)
        {
            if (
                device.Equals(obj.device) &&
                hardware_major.Equals(obj.hardware_major) &&
                hardware_minor.Equals(obj.hardware_minor) &&
                bootloader_major.Equals(obj.bootloader_major) &&
                bootloader_minor.Equals(obj.bootloader_minor) &&
                serialnumber.Equals(obj.serialnumber) &&
                options[0].Equals(obj.options[0]) &&
                options[1].Equals(obj.options[1]) &&
                options[2].Equals(obj.options[2]) &&
                options[3].Equals(obj.options[3]) &&
                options[4].Equals(obj.options[4]) &&
                options[5].Equals(obj.options[5]) &&
                options[6].Equals(obj.options[6]) &&
                options[7].Equals(obj.options[7]) &&
                major.Equals(obj.major) &&
                minor.Equals(obj.minor) &&
                patch.Equals(obj.patch) &&
                timestamp_year.Equals(obj.timestamp_year) &&
                timestamp_month.Equals(obj.timestamp_month) &&
                timestamp_day.Equals(obj.timestamp_day) &&
                timestamp_hour.Equals(obj.timestamp_hour) &&
                timestamp_minute.Equals(obj.timestamp_minute)
                )
                return true;

            return false;
        }
    }
}
