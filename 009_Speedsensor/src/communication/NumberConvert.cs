/*
 * Reads and writes fixed-size integers and ASCII strings in byte buffers, and the shared static
 * little_endian flag picks the byte order of every 16-bit and 32-bit value. Readers take a buffer
 * and a start position and return int or Int64, and the array readers call them at a stride of 1,
 * 2 or 4 bytes. Writers return new arrays, and their array overloads join the results for each
 * value. The flag is global, so every message class that uses these helpers works with whatever
 * order was last set, and it must be set before any conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Speedsensor.communication
{
    class NumberConvert
    {
        /// <summary>
        /// Shared switch for all 16-bit and 32-bit reads and writes.
        /// </summary>
        public static bool little_endian = true;

        /// <summary>
        /// Takes up to size bytes from position and decodes them as ASCII, so bytes above 0x7F come
        /// back as '?' and zero padding from toBufferString stays in the string as '\0' characters.
        /// </summary>
        public static string getString(byte[] buffer, int position, int size)
        {
            byte[] new_buffer = getBuffer(buffer, position, size);

            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            return enc.GetString(new_buffer);
        }

        /// <summary>
        /// Skip and Take do not throw on a short buffer; they return fewer than size bytes, or none
        /// when position is past the end.
        /// </summary>
        public static byte[] getBuffer(byte[] buffer, int position, int size)
        {
            return buffer.Skip(position).Take(size).ToArray();
        }

        public static int getUInt8(byte[] buffer, int position)
        {
            return ((int)buffer[position] & 0xFF);
        }

        /// <summary>
        /// Reads count consecutive bytes; a count of zero returns an empty array.
        /// </summary>
        public static int[] getUInt8Array(byte[] buffer, int position, int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getUInt8(buffer , position + i);
            }
            return values;
        }

        /// <summary>
        /// The cast to sbyte gives the two's-complement value, so 0xFF reads as -1 and 0x80 as
        /// -128.
        /// </summary>
        public static int getInt8(byte[] buffer, int position)
        {
            return (sbyte)buffer[position];
        }

        public static int[] getInt8Array(byte[] buffer, int position, int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getInt8(buffer, position + i);
            }
            return values;
        }

        /// <summary>
        /// Builds a four-digit hex string with the high byte first and parses it: little-endian
        /// bytes 0x34,0x12 give "1234", which is 4660, and results range from 0 to 65535.
        /// </summary>
        public static int getUInt16(byte[] buffer, int position)
        {
            if (little_endian)
            {
                return System.Convert.ToUInt16((((uint)buffer[position + 1]).ToString("X2") + ((uint)buffer[position]).ToString("X2")), 16);
            }
            return System.Convert.ToUInt16((((uint)buffer[position]).ToString("X2") + ((uint)buffer[position + 1]).ToString("X2")), 16);
        }

        /// <summary>
        /// Each element is two bytes wide, so element i starts at position + 2*i.
        /// </summary>
        public static int[] getUInt16Array(byte[] buffer, int position, int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getUInt16(buffer, position + (i * 2));
            }
            return values;
        }

        /// <summary>
        /// Convert.ToInt16 with base 16 reads the hex digits as a two's-complement bit pattern, so
        /// bytes 0xFF,0xFF give "FFFF" and read as -1, and little-endian 0x00,0x80 read as -32768.
        /// </summary>
        public static int getInt16(byte[] buffer, int position)
        {
            if (little_endian)
            {
                return System.Convert.ToInt16((((uint)buffer[position + 1]).ToString("X2") + ((uint)buffer[position]).ToString("X2")), 16);
            }
            return System.Convert.ToInt16((((uint)buffer[position]).ToString("X2") + ((uint)buffer[position + 1]).ToString("X2")), 16); ;
        }

        public static int[] getInt16Array(byte[] buffer, int position, int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getInt16(buffer, position + (i * 2));
            }
            return values;
        }

        public static Int64 getUInt32(byte[] buffer, int position)
        {
            // Little-endian: bytes 0x78,0x56,0x34,0x12 become "12345678", which is
            // 305419896. The result is widened to Int64 so values above int.MaxValue fit.
            if (!little_endian)
                return System.Convert.ToUInt32(buffer[position].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 3].ToString("X2"), 16);
            return System.Convert.ToUInt32((((uint)buffer[position + 3]).ToString("X2") + ((uint)buffer[position + 2]).ToString("X2") +
                ((uint)buffer[position + 1]).ToString("X2") + ((uint)buffer[position]).ToString("X2")), 16);
        }

        public static Int64[] getUInt32Array(byte[] buffer, int position, int count)
        {
            Int64[] values = new Int64[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getUInt32(buffer, position + (i * 4));
            }
            return values;
        }

        /// <summary>
        /// Uses the same byte order as getUInt32, but Convert.ToInt32 reads the hex as two's
        /// complement, so "FFFFFFFF" is -1 and the result stays within int range despite the Int64
        /// return type.
        /// </summary>
        public static Int64 getInt32(byte[] buffer, int position)
        {
            if (!little_endian)
                return System.Convert.ToInt32(buffer[position].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 3].ToString("X2"), 16);
            return System.Convert.ToInt32((((uint)buffer[position + 3]).ToString("X2") + ((uint)buffer[position + 2]).ToString("X2") +
                ((uint)buffer[position + 1]).ToString("X2") + ((uint)buffer[position]).ToString("X2")), 16);
        }

        public static Int64[] getInt32Array(byte[] buffer, int position, int count)
        {
            Int64[] values = new Int64[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getInt32(buffer, position + (i * 4));
            }
            return values;
        }

        /// <summary>
        /// The cast keeps only the low 8 bits, so 300 is written as 44 and -1 as 255.
        /// </summary>
        public static byte[] toBufferUInt8(int value)
        {
            byte[] buffer = new byte[1];
            byte val = (byte)value;

            buffer[0] = val;

            return buffer;
        }

        public static byte[] toBufferUInt8(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferUInt8(value));
            }
            return buffer.ToArray();
        }

        public static byte[] toBufferInt8(int value)
        {
            byte[] buffer = new byte[1];
            sbyte val = (sbyte)value;

            buffer[0] = (byte)val;

            return buffer;
        }

        public static byte[] toBufferInt8(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferInt8(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Little-endian puts the low byte first, so 4660 (0x1234) becomes 0x34,0x12, and
        /// big-endian gives 0x12,0x34; values above 65535 keep only their low 16 bits.
        /// </summary>
        public static byte[] toBufferUInt16(int value)
        {
            byte[] buffer = new byte[2];
            UInt16 val = (UInt16)value;

            if (little_endian)
            {
                buffer[0] = (byte)val;
                buffer[1] = (byte)((val & 0xFF00) >> 8);
            }
            else
            {
                buffer[0] = (byte)((val & 0xFF00) >> 8);
                buffer[1] = (byte)val;
            }

            return buffer;
        }

        public static byte[] toBufferUInt16(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferUInt16(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// For negative values the masks still pick the two's-complement bytes, so -1 becomes
        /// 0xFF,0xFF, which getInt16 reads back as -1.
        /// </summary>
        public static byte[] toBufferInt16(int value)
        {
            byte[] buffer = new byte[2];
            Int16 val = (Int16)value;

            if (little_endian)
            {
                buffer[0] = (byte)val;
                buffer[1] = (byte)((val & 0xFF00) >> 8);
            }
            else
            {
                buffer[0] = (byte)((val & 0xFF00) >> 8);
                buffer[1] = (byte)val;
            }

            return buffer;
        }

        public static byte[] toBufferInt16(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferInt16(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Bytes are filled from low to high and reversed for big-endian, so 305419896 (0x12345678)
        /// becomes 78 56 34 12 little-endian or 12 34 56 78 big-endian, which is the inverse of
        /// getUInt32.
        /// </summary>
        public static byte[] toBufferUInt32(Int64 value)
        {
            byte[] buffer = new byte[4];
            // Follows little_endian, matching getUInt32 and getInt32.
            UInt32 val = (UInt32)value;

            buffer[0] = (byte)val;
            buffer[1] = (byte)((val & 0xFF00) >> 8);
            buffer[2] = (byte)((val & 0xFF0000) >> 16);
            buffer[3] = (byte)((val & 0xFF000000) >> 24);
            if (!little_endian)
                Array.Reverse(buffer);

            return buffer;
        }

        /// <summary>
        /// Each int widens to Int64 before conversion; a negative int keeps its two's-complement
        /// bits through the cast to UInt32, so -1 writes FF FF FF FF.
        /// </summary>
        public static byte[] toBufferUInt32(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferUInt32(value));
            }
            return buffer.ToArray();
        }

        public static byte[] toBufferInt32(Int64 value)
        {
            byte[] buffer = new byte[4];
            Int32 val = (Int32)value;

            buffer[0] = (byte)val;
            buffer[1] = (byte)((val & 0xFF00) >> 8);
            buffer[2] = (byte)((val & 0xFF0000) >> 16);
            buffer[3] = (byte)((val & 0xFF000000) >> 24);
            if (!little_endian)
                Array.Reverse(buffer);

            return buffer;
        }

        public static byte[] toBufferInt32(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferInt32(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Encodes the string as ASCII, with non-ASCII characters becoming '?', and fits the result
        /// to exactly size bytes through toBuffer.
        /// </summary>
        public static byte[] toBufferString(string value, int size)
        {
            return toBuffer(new System.Text.ASCIIEncoding().GetBytes(value), size);
        }

        /// <summary>
        /// Truncates to the first size bytes or pads with zeros, so "AB" with size 4 gives 41 42 00
        /// 00, "ABCDEF" with size 4 gives 41 42 43 44, and size 0 gives an empty array.
        /// </summary>
        public static byte[] toBuffer(byte[] value, int size)
        {
            List<byte> buffer = new List<byte>();

            if (value.Length > size)
            {
                value = value.Take(size).ToArray();
            }
            buffer.AddRange(value);

            while (buffer.Count < size)
            {
                buffer.Add(0);
            }
            return buffer.ToArray();
        }
    }
}
