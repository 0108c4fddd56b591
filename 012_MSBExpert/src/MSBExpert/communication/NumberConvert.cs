/*
 * Reads integers and ASCII text at given offsets in a byte buffer and turns numbers and strings
 * back into fixed-width byte arrays. Multi-byte readers join the bytes as hex text, in the order
 * little_endian selects, and parse that text. Writers take the bytes out by masking and shifting.
 * The array variants step through the buffer by the element width, and toBuffer pads or cuts
 * strings and raw data to a fixed size.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace MSBExpert.communication {
    /// <summary>
    /// Converts values to and from raw buffers. The 16-bit and 32-bit methods follow little_endian.
    /// </summary>
    class NumberConvert {
        /// <summary>
        /// Static and shared by every caller, so changing it switches the byte order for all
        /// readers and writers at once.
        /// </summary>
        public static bool little_endian = true;

        /// <summary>
        /// Zero padding is kept: [0x41, 0x00] with size 2 gives "A" followed by a NUL character.
        /// </summary>
        public static string getString(byte[] buffer, int position, int size) {
            byte[] tmp = getBuffer(buffer, position, size);
            return new ASCIIEncoding().GetString(tmp);
        }

        /// <summary>
        /// Skip and Take do not throw, so a position near or past the end gives a shorter or empty
        /// array.
        /// </summary>
        public static byte[] getBuffer(byte[] buffer, int position, int size) {
            return buffer.Skip(position).Take(size).ToArray();
        }

        public static int getUInt8(byte[] buffer, int position) {
            return (int)(buffer[position] & 0xFF);
        }

        public static int[] getUInt8Array(byte[] buffer, int position, int count) {
            int[] array = new int[count];
            for (int i = 0; i < count; i++) {
                array[i] = getUInt8(buffer, position + i);
            }
            return array;
        }

        /// <summary>
        /// Reads the byte as signed, so 0xFF gives -1 and 0x80 gives -128.
        /// </summary>
        public static int getInt8(byte[] buffer, int position) {
            return (int)((sbyte)buffer[position]);
        }

        public static int[] getInt8Array(byte[] buffer, int position, int count) {
            int[] array = new int[count];
            for (int i = 0; i < count; i++) {
                array[i] = getInt8(buffer, position + i);
            }
            return array;
        }

        /// <summary>
        /// In little-endian order the byte at position + 1 comes first in the hex text. [0x34,
        /// 0x12] becomes "1234", which parses to 4660.
        /// </summary>
        public static int getUInt16(byte[] buffer, int position) {
            if (little_endian)
                return Convert.ToUInt16(buffer[position + 1].ToString("X2") + buffer[position + 0].ToString("X2"), 16);
            else
                return Convert.ToUInt16(buffer[position + 0].ToString("X2") + buffer[position + 1].ToString("X2"), 16);
        }

        /// <summary>
        /// Element i starts at position + 2 * i.
        /// </summary>
        public static int[] getUInt16Array(byte[] buffer, int position, int count) {
            int[] array = new int[count];
            for (int i = 0; i < count; i++) {
                array[i] = getUInt16(buffer, position + i * 2);
            }
            return array;
        }

        /// <summary>
        /// Convert.ToInt16 with base 16 reads the text as two's complement, so [0xFF, 0xFF] gives
        /// "FFFF" and the result -1.
        /// </summary>
        public static int getInt16(byte[] buffer, int position) {
            if (little_endian)
                return Convert.ToInt16(buffer[position + 1].ToString("X2") + buffer[position + 0].ToString("X2"), 16);
            else
                return Convert.ToInt16(buffer[position + 0].ToString("X2") + buffer[position + 1].ToString("X2"), 16);
        }

        public static int[] getInt16Array(byte[] buffer, int position, int count) {
            int[] array = new int[count];
            for (int i = 0; i < count; i++) {
                array[i] = getInt16(buffer, position + i * 2);
            }
            return array;
        }

        /// <summary>
        /// Returned as a long so that values above 2147483647 stay positive; four 0xFF bytes give
        /// 4294967295.
        /// </summary>
        public static long getUInt32(byte[] buffer, int position) {
            if (!little_endian)
                return Convert.ToUInt32(buffer[position + 0].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 3].ToString("X2"), 16);
            return Convert.ToUInt32(buffer[position + 3].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position + 0].ToString("X2"), 16);
        }

        public static long[] getUInt32Array(byte[] buffer, int position, int count) {
            long[] array = new long[count];
            for (int i = 0; i < count; i++) {
                array[i] = getUInt32(buffer, position + i * 4);
            }
            return array;
        }

        /// <summary>
        /// Here "FFFFFFFF" parses to -1.
        /// </summary>
        public static long getInt32(byte[] buffer, int position) {
            if (!little_endian)
                return Convert.ToInt32(buffer[position + 0].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 3].ToString("X2"), 16);
            return Convert.ToInt32(buffer[position + 3].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position + 0].ToString("X2"), 16);
        }

        public static long[] getInt32Array(byte[] buffer, int position, int count) {
            long[] array = new long[count];
            for (int i = 0; i < count; i++) {
                array[i] = getInt32(buffer, position + i * 4);
            }
            return array;
        }

        /// <summary>
        /// Only the low 8 bits are kept: 300 (0x12C) becomes 0x2C, which is 44.
        /// </summary>
        public static byte[] toBufferUInt8(int value) {
            byte[] buffer = new byte[1];
            byte conv = (byte)value;
            buffer[0] = conv;
            return buffer;
        }

        public static byte[] toBufferUInt8(int[] values) {
            List<byte> l = new List<byte>();
            foreach (int value in values) {
                l.AddRange(toBufferUInt8(value));
            }
            return l.ToArray();
        }

        /// <summary>
        /// Negative values keep their two's complement byte, so -1 becomes 0xFF.
        /// </summary>
        public static byte[] toBufferInt8(int value) {
            byte[] buffer = new byte[1];
            sbyte conv = (sbyte)value;
            buffer[0] = (byte)conv;
            return buffer;
        }

        public static byte[] toBufferInt8(int[] values) {
            List<byte> l = new List<byte>();
            foreach (int value in values) {
                l.AddRange(toBufferInt8(value));
            }
            return l.ToArray();
        }

        /// <summary>
        /// The cast keeps the low 16 bits, so 70000 becomes 4464 (0x1170). In little-endian order
        /// that is written as [0x70, 0x11].
        /// </summary>
        public static byte[] toBufferUInt16(int value) {
            byte[] conv = new byte[2];
            UInt16 uix = (UInt16)value;
            if (little_endian) {
                conv[0] = (byte)uix;
                conv[1] = (byte)((uix & 0xFF00) >> 8);
            }
            else {
                conv[0] = (byte)((uix & 0xFF00) >> 8);
                conv[1] = (byte)uix;
            }
            return conv;
        }

        public static byte[] toBufferUInt16(int[] values) {
            List<byte> l = new List<byte>();
            foreach (int value in values) {
                l.AddRange(toBufferUInt16(value));
            }
            return l.ToArray();
        }

        /// <summary>
        /// -2 is 0xFFFE and is written as [0xFE, 0xFF] in little-endian order.
        /// </summary>
        public static byte[] toBufferInt16(int value) {
            byte[] conv = new byte[2];
            Int16 ix = (Int16)value;
            if (little_endian) {
                conv[0] = (byte)ix;
                conv[1] = (byte)((ix & 0xFF00) >> 8);
            }
            else {
                conv[0] = (byte)((ix & 0xFF00) >> 8);
                conv[1] = (byte)ix;
            }
            return conv;
        }

        public static byte[] toBufferInt16(int[] values) {
            List<byte> l = new List<byte>();
            foreach (int value in values) {
                l.AddRange(toBufferInt16(value));
            }
            return l.ToArray();
        }

        /// <summary>
        /// The bytes are built least significant first, and the whole array is reversed for big
        /// endian. 0x12345678 gives [0x78, 0x56, 0x34, 0x12] in little-endian order or [0x12, 0x34,
        /// 0x56, 0x78] in big-endian order.
        /// </summary>
        public static byte[] toBufferUInt32(long value) {
            byte[] buffer = new byte[4];
            UInt32 uix = (UInt32)value;
            buffer[0] = (byte)(uix);
            buffer[1] = (byte)((uix & 0xFF00) >> 8);
            buffer[2] = (byte)((uix & 0xFF0000) >> 16);
            buffer[3] = (byte)((uix & 0xFF000000) >> 24);
            if (!little_endian)
                Array.Reverse(buffer);
            return buffer;
        }

        public static byte[] toBufferUInt32(int[] values) {
            List<byte> l = new List<byte>();
            foreach (int value in values) {
                l.AddRange(toBufferUInt32(value));
            }
            return l.ToArray();
        }

        /// <summary>
        /// Same layout for signed values, so -1 gives four 0xFF bytes.
        /// </summary>
        public static byte[] toBufferInt32(long value) {
            byte[] buffer = new byte[4];
            Int32 ix = (Int32)value;
            buffer[0] = (byte)(ix);
            buffer[1] = (byte)((ix & 0xFF00) >> 8);
            buffer[2] = (byte)((ix & 0xFF0000) >> 16);
            buffer[3] = (byte)((ix & 0xFF000000) >> 24);
            if (!little_endian)
                Array.Reverse(buffer);
            return buffer;
        }

        public static byte[] toBufferInt32(int[] values) {
            List<byte> l = new List<byte>();
            foreach (int value in values) {
                l.AddRange(toBufferInt32(value));
            }
            return l.ToArray();
        }

        /// <summary>
        /// ASCIIEncoding replaces characters outside ASCII with '?', and the result is then fitted
        /// to size.
        /// </summary>
        public static byte[] toBufferString(string value, int size) {
            return toBuffer(new ASCIIEncoding().GetBytes(value), size);
        }

        /// <summary>
        /// Always returns exactly size bytes. "abc" with size 5 becomes [0x61, 0x62, 0x63, 0, 0],
        /// and with size 2 only [0x61, 0x62].
        /// </summary>
        public static byte[] toBuffer(byte[] value, int size) {
            List<byte> l = new List<byte>();
            if (value.Length > size)
                value = value.Take(size).ToArray();
            l.AddRange(value);
            while (l.Count < size)
                l.Add(0);

            return l.ToArray();
        }

    }
}
