/*
 * Converts between byte arrays and numbers or strings, in little-endian order. The get methods
 * read a value at a byte offset, and their Array variants read count consecutive values of the
 * same width. The toBuffer methods produce the matching bytes, and their array variants
 * concatenate the per-value results. Strings use code page 1252 in a fixed-size slot padded with
 * zeros. The message classes pair a reader and a writer of the same width for each field, so
 * fromBuffer and getBuffer agree on layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ixridor_1_3_6.communication
{
    class NumberConvert
    {
        /// <summary>
        /// Reads size bytes at position and decodes up to the first zero byte. Example: bytes 41 42
        /// 00 43 with size 4 give "AB".
        /// </summary>
        public static string getString(byte[] buffer, int position, int size)
        {
            string str;
            byte[] tempBuffer = getBuffer(buffer, position, size);
            // A zero first byte gives an empty string without decoding.
            if (tempBuffer[0] == 0)
            {
                str = "";
            }
            else
            {
                int i;
                for (i = 0; i < size; i++)
                {
                    if (tempBuffer[i] == 0)
                        break;
                }
                str = Encoding.GetEncoding(1252).GetString(tempBuffer, 0, i);
            }
            return str;
        }

        /// <summary>
        /// Skip/Take copies the bytes and returns fewer than size of them when the slot runs past
        /// the end, rather than throwing.
        /// </summary>
        public static byte[] getBuffer(byte[] buffer, int position, int size)
        {
            return buffer.Skip(position).Take(size).ToArray();
        }

        public static int getUInt8(byte[] buffer, int position)
        {
            return buffer[position] & 0xFF;
        }

        public static int[] getUInt8Array(byte[] buffer, int position, int count)
        {
            int[] array = new int[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = NumberConvert.getUInt8(buffer, position + i);
            }
            return array;
        }

        public static int getInt8(byte[] buffer, int position)
        {
            // The sbyte cast sign-extends, so 0xFF reads as -1.
            return (sbyte)buffer[position];
        }

        public static int[] getInt8Array(byte[] buffer, int position, int count)
        {
            int[] array = new int[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = NumberConvert.getInt8(buffer, position + i);
            }
            return array;
        }

        /// <summary>
        /// The hex string puts the higher-address byte first, so the bytes 0x34, 0x12 give "1234",
        /// which parses to 4660.
        /// </summary>
        public static int getUInt16(byte[] buffer, int position)
        {
            return Convert.ToUInt16(buffer[position + 1].ToString("X2") + buffer[position].ToString("X2"), 16);
        }

        public static int[] getUInt16Array(byte[] buffer, int position, int count)
        {
            int[] array = new int[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = NumberConvert.getUInt16(buffer, position + i * 2);
            }
            return array;
        }

        public static int getInt16(byte[] buffer, int position)
        {
            // Convert.ToInt16 with base 16 reads four hex digits as two's complement, so FF FF
            // gives -1.
            return Convert.ToInt16(buffer[position + 1].ToString("X2") + buffer[position].ToString("X2"), 16);
        }

        public static int[] getInt16Array(byte[] buffer, int position, int count)
        {
            int[] array = new int[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = NumberConvert.getInt16(buffer, position + i * 2);
            }
            return array;
        }

        /// <summary>
        /// The result is returned as long, so values up to 4294967295 stay non-negative.
        /// </summary>
        public static long getUInt32(byte[] buffer, int position)
        {
            return Convert.ToUInt32(
                buffer[position + 3].ToString("X2") +
                buffer[position + 2].ToString("X2") +
                buffer[position + 1].ToString("X2") +
                buffer[position].ToString("X2"), 
                16
            );
        }

        public static long[] getUInt32Array(byte[] buffer, int position, int count)
        {
            long[] array = new long[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = NumberConvert.getUInt32(buffer, position + i * 4);
            }
            return array;
        }

        /// <summary>
        /// Eight hex digits parse as two's complement, so FF FF FF FF gives -1, widened to long.
        /// </summary>
        public static long getInt32(byte[] buffer, int position)
        {
            return Convert.ToInt32(
                buffer[position + 3].ToString("X2") +
                buffer[position + 2].ToString("X2") +
                buffer[position + 1].ToString("X2") +
                buffer[position].ToString("X2"),
                16
            );
        }

        public static long[] getInt32Array(byte[] buffer, int position, int count)
        {
            long[] array = new long[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = NumberConvert.getInt32(buffer, position + i * 4);
            }
            return array;
        }
        public static byte[] toBufferUInt8(int value)
        {
            byte[] buffer = new byte[1];

            // The cast keeps the low 8 bits: 256 becomes 0 and -1 becomes 0xFF.
            byte switchValue = (byte)value;

            buffer[0] = switchValue;

            return buffer;
        }

        public static byte[] toBufferUInt8(int[] values)
        {
            List<byte> result = new List<byte>();

            foreach (int value in values)
            {
                result.AddRange(NumberConvert.toBufferUInt8(value));
            }

            return result.ToArray();
        }

        public static byte[] toBufferInt8(int value)
        {
            byte[] buffer = new byte[1];

            // Out-of-range values wrap: 200 becomes -56 and is written as 0xC8.
            sbyte switchValue = (sbyte)value;

            buffer[0] = (byte)(switchValue);

            return buffer;
        }

        public static byte[] toBufferInt8(int[] values)
        {
            List<byte> result = new List<byte>();

            foreach (int value in values)
            {
                result.AddRange(NumberConvert.toBufferInt8(value));
            }

            return result.ToArray();
        }

        public static byte[] toBufferUInt16(int value)
        {
            byte[] buffer = new byte[2];

            // Truncates to 16 bits and writes the low byte first: 0x1234 gives 34 12.
            UInt16 switchValue = (UInt16)value;

            buffer[0] = (byte)(switchValue);
            buffer[1] = (byte)((switchValue & 0xFF00) >> 8);

            return buffer;
        }

        public static byte[] toBufferUInt16(int[] values)
        {
            List<byte> result = new List<byte>();

            foreach (int value in values)
            {
                result.AddRange(NumberConvert.toBufferUInt16(value));
            }

            return result.ToArray();
        }

        public static byte[] toBufferInt16(int value)
        {
            byte[] buffer = new byte[2];

            // For a negative value the int promotion sign-extends, so -2 gives FE FF.
            Int16 switchValue = (Int16)value;

            buffer[0] = (byte)(switchValue);
            buffer[1] = (byte)((switchValue & 0xFF00) >> 8);

            return buffer;
        }

        public static byte[] toBufferInt16(int[] values)
        {
            List<byte> result = new List<byte>();

            foreach (int value in values)
            {
                result.AddRange(NumberConvert.toBufferInt16(value));
            }

            return result.ToArray();
        }

        public static byte[] toBufferUInt32(long value)
        {
            byte[] buffer = new byte[4];

            // Low byte first: 0x12345678 gives 78 56 34 12.
            UInt32 switchValue = (UInt32)value;

            buffer[0] = (byte)(switchValue);
            buffer[1] = (byte)((switchValue & (UInt32)0x0000FF00) >> 8);
            buffer[2] = (byte)((switchValue & (UInt32)0x00FF0000) >> 16);
            buffer[3] = (byte)((switchValue & (UInt32)0xFF000000) >> 24);

            return buffer;
        }

        /// <summary>
        /// Each int is widened to long and then cast to UInt32, so -1 is written as FF FF FF FF.
        /// </summary>
        public static byte[] toBufferUInt32(int[] values)
        {
            List<byte> result = new List<byte>();

            foreach (long value in values)
            {
                result.AddRange(NumberConvert.toBufferUInt32(value));
            }

            return result.ToArray();
        }

        public static byte[] toBufferInt32(long value)
        {
            byte[] buffer = new byte[4];

            // The top-byte mask is a long because 0xFF000000 does not fit in int; the
            // sign-extended value still yields the top byte, so -1 gives FF FF FF FF.
            Int32 switchValue = (Int32)value;

            buffer[0] = (byte)(switchValue);
            buffer[1] = (byte)((switchValue & (int)0x0000FF00) >> 8);
            buffer[2] = (byte)((switchValue & (int)0x00FF0000) >> 16);
            buffer[3] = (byte)((switchValue & (long)0xFF000000) >> 24);

            return buffer;
        }

        public static byte[] toBufferInt32(int[] values)
        {
            List<byte> result = new List<byte>();

            foreach (long value in values)
            {
                result.AddRange(NumberConvert.toBufferInt32(value));
            }

            return result.ToArray();
        }

        /// <summary>
        /// A string encoding to exactly size bytes gets no terminating zero; getString still stops
        /// after size bytes.
        /// </summary>
        public static byte[] toBufferString(string value, int size)
        {
            return NumberConvert.toBuffer(Encoding.GetEncoding(1252).GetBytes(value), size);
        }

        /// <summary>
        /// Truncates when longer and zero-pads when shorter, so the output is always size bytes.
        /// Example: 3 bytes with size 5 gives those 3 bytes plus 00 00.
        /// </summary>
        public static byte[] toBuffer(byte[] value, int size)
        {
            List<byte> result = new List<byte>();

            if (value.Length > size)
                value = value.Take(size).ToArray();

            result.AddRange(value);

            while (result.Count < size)
            {
                result.Add(0x00);
            }

            return result.ToArray();
        }
    }
}
