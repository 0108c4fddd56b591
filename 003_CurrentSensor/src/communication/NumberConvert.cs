/*
 * Converts between raw message byte buffers and integer or string values, reading at a given byte
 * position and writing fixed-width byte arrays. Readers for 8, 16 and 32-bit signed and unsigned
 * values each have an Array variant that steps through consecutive values by the type's width, and
 * writers likewise have overloads taking an array of values and concatenating the results. Byte
 * order for all 16 and 32-bit conversions comes from the one static little_endian flag, so
 * changing it affects every caller at once. Strings are read and written as ASCII, with writes
 * truncated or zero-padded to a fixed size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CurrentSensor.communication
{


    class NumberConvert
    {
        /// <summary>
        /// Shared by every multi-byte reader and writer below; true puts the least significant byte
        /// first in the buffer.
        /// </summary>
        public static bool little_endian = true;

        /// <summary>
        /// Decodes size bytes from position as ASCII; because getBuffer is used, a range past the
        /// end of the buffer gives a shorter string instead of an exception.
        /// </summary>
        public static string getString(byte[] buffer, int position, int size)
        {
            byte[] data = getBuffer(buffer, position, size);
            ASCIIEncoding ascii = new ASCIIEncoding();
            return ascii.GetString(data);
        }
            
        /// <summary>
        /// Skip and Take clamp to the buffer, so a position or size past the end yields fewer
        /// bytes, possibly none, rather than throwing.
        /// </summary>
        public static byte[] getBuffer(byte[] buffer, int position, int size)
        {
            return buffer.Skip(position).Take(size).ToArray();
        }
            

        /// <summary>
        /// Returns the byte as 0..255; indexing past the buffer throws IndexOutOfRangeException, as
        /// in all single-value readers.
        /// </summary>
        public static int getUInt8(byte[] buffer, int position)
        {
            return buffer[position] & 0xff;
        }

        public static int[] getUInt8Array(byte[] buffer, int position, int count)
        {
            int[] result = new int[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = getUInt8(buffer, position + i);
            }
            return result;
        }


        /// <summary>
        /// The sbyte cast reinterprets the byte as two's complement, so 0xFF gives -1 and 0x80
        /// gives -128.
        /// </summary>
        public static int getInt8(byte[] buffer, int position)
        {
            return (sbyte)buffer[position];
        }

        public static int[] getInt8Array(byte[] buffer, int position, int count)
        {
            int[] result = new int[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = getInt8(buffer, position + i);
            }
            return result;
        }



        /// <summary>
        /// Builds a four-digit hex string with the high byte first and parses it. In little-endian
        /// mode bytes 34 12 at position give "1234", which is 0x1234 = 4660.
        /// </summary>
        public static int getUInt16(byte[] buffer, int position)
        {
            if (little_endian) {

                return Convert.ToUInt16(buffer[position + 1].ToString("X2") + buffer[position].ToString("X2"), 16);
            } else {
                return Convert.ToUInt16(buffer[position ].ToString("X2") + buffer[position + 1].ToString("X2"), 16);
            }
        }

        /// <summary>
        /// Reads count values at a stride of 2 bytes, so count values need 2*count bytes from
        /// position.
        /// </summary>
        public static int[] getUInt16Array(byte[] buffer, int position, int count)
        {
            int[] result = new int[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = getUInt16(buffer, position + i * 2);
            }
            return result;
        }

        /// <summary>
        /// Convert.ToInt16 with base 16 treats the hex digits as a 16-bit two's complement pattern,
        /// so bytes FF FF give -1 and, in little-endian order, 00 80 gives -32768.
        /// </summary>
        public static int getInt16(byte[] buffer, int position)
        {
            if (little_endian) {
                return Convert.ToInt16(buffer[position + 1].ToString("X2") + buffer[position].ToString("X2"), 16);
            } else {                
                return Convert.ToInt16(buffer[position].ToString("X2") + buffer[position + 1].ToString("X2"), 16);
            }
        }

        public static int[] getInt16Array(byte[] buffer, int position, int count)
        {
            int[] result = new int[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = getInt16(buffer, position + i * 2);
            }
            return result;
        }

        /// <summary>
        /// Returns long so that values above Int32.MaxValue, up to 4294967295, stay positive.
        /// </summary>
        public static long getUInt32(byte[] buffer, int position)
        {
            // The 32-bit readers follow little_endian like the 16-bit ones. For example,
            // 01 00 00 00 gives 1 in little-endian order.
            if (!little_endian)
                return Convert.ToUInt32(buffer[position].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 3].ToString("X2"), 16);
            return Convert.ToUInt32(buffer[position + 3].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position].ToString("X2"), 16);
        }

        public static long[] getUInt32Array(byte[] buffer, int position, int count)
        {
            long[] result = new long[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = getUInt32(buffer, position + i * 4);
            }
            return result;
        }

        /// <summary>
        /// As with the 16-bit reader, base-16 parsing yields two's complement, so FF FF FF FF gives
        /// -1.
        /// </summary>
        public static long getInt32(byte[] buffer, int position)
        {
            if (!little_endian)
                return Convert.ToInt32(buffer[position].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 3].ToString("X2"), 16);
            return Convert.ToInt32(buffer[position + 3].ToString("X2") + buffer[position + 2].ToString("X2") + buffer[position + 1].ToString("X2") + buffer[position].ToString("X2"), 16);
        }

        public static long[] getInt32Array(byte[] buffer, int position, int count)
        {
            long[] result = new long[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = getInt32(buffer, position + i * 4);
            }
            return result;
        }

        /// <summary>
        /// In an unchecked context the cast keeps only the low 8 bits of value; for example 0x12A
        /// is written as 0x2A.
        /// </summary>
        public static byte[] toBufferUInt8(int value)
        {
            byte[] result = new byte[1];

            byte b1 = (byte)(value);

            result[0] = b1;
            return result;
        }

        public static byte[] toBufferUInt8(int []values)
        {
            List<byte> result = new List<byte>();
            foreach (int value in values)
            {
                result.AddRange(toBufferUInt8(value));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The value passes through sbyte, so -1 is written as 0xFF and -128 as 0x80.
        /// </summary>
        public static byte[] toBufferInt8(int value)
        {
            byte[] result = new byte[1];

            sbyte b1 = (sbyte)(value);

            result[0] = (byte)b1;
            return result;
        }

        public static byte[] toBufferInt8(int []values)
        {
            List<byte> result = new List<byte>();
            foreach (int value in values)
            {
                result.AddRange(toBufferInt8(value));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Example in little-endian mode: 0x1234 becomes 34 12; with little_endian false it becomes
        /// 12 34.
        /// </summary>
        public static byte[] toBufferUInt16(int value)
        {
            byte[] result = new byte[2];


            UInt16 b1 = (UInt16)value;
            
            
            if (little_endian) {
                result[0] = (byte)(b1);
                result[1] = (byte)((b1 & (UInt16)0xff00) >> 8);
            }else {
                result[0] = (byte)((b1 & (UInt16)0xff00) >> 8);
                result[1] = (byte)(b1);
            }

            return result;
        }

        public static byte[] toBufferUInt16(int []values)
        {
            List<byte> result = new List<byte>();
            foreach (int value in values)
            {
                result.AddRange(toBufferUInt16(value));
            }
            return result.ToArray();
        }



        /// <summary>
        /// b1 is sign-extended to int before masking, but the mask keeps only bits 8 to 15, so -2
        /// becomes FE FF in little-endian order.
        /// </summary>
        public static byte[] toBufferInt16(int value)
        {
            byte[] result = new byte[2];


            Int16 b1 = (Int16)value;
            
            if (little_endian) {
                result[0] = (byte)(b1);
                result[1] = (byte)((b1 & 0xff00) >> 8);
            }else {
                result[0] = (byte)((b1 & 0xff00) >> 8);
                result[1] = (byte)(b1);
            }


            return result;
        }

        public static byte[] toBufferInt16(int []values)
        {
            List<byte> result = new List<byte>();
            foreach (int value in values)
            {
                result.AddRange(toBufferInt16(value));
            }
            return result.ToArray();
        }


        public static byte[] toBufferUInt32(long value)
        {
            byte[] result = new byte[4];


            // The 32-bit writers follow little_endian like the 16-bit ones. For example,
            // 0x01020304 gives 04 03 02 01 in little-endian order.
            uint val1 = (uint)value;

            result[0] = (byte)(val1);
            result[1] = (byte)((val1 & 0x0000ff00) >> 8);
            result[2] = (byte)((val1 & 0x00ff0000) >> 16);            
            result[3] = (byte)((val1 & 0xff000000) >> 24);
            // The bytes are always assembled least significant first and only reversed afterwards,
            // so both byte orders share one assembly step.
            if (!little_endian)
                Array.Reverse(result);

            return result;
        }

        /// <summary>
        /// Each int is widened to long for the call; a negative int then passes through the uint
        /// cast as its two's complement bit pattern, so -1 is written as FF FF FF FF.
        /// </summary>
        public static byte[] toBufferUInt32(int []values)
        {
            List<byte> result = new List<byte>();
            foreach (int value in values)
            {
                result.AddRange(toBufferUInt32(value));
            }
            return result.ToArray();
        }



        /// <summary>
        /// The top-byte mask 0xff000000L is a long, so val1 is sign-extended to long before
        /// masking; the mask still leaves only bits 24 to 31, so -1 is written as FF FF FF FF.
        /// </summary>
        public static byte[] toBufferInt32(long value)
        {
            byte[] result = new byte[4];


            Int32 val1 = (Int32)value;

            result[0] = (byte)(val1);
            result[1] = (byte)((val1 & (Int32)0x0000ff00) >> 8);
            result[2] = (byte)((val1 & (Int32)0x00ff0000) >> 16);
            result[3] = (byte)((val1 & 0xff000000L) >> 24);
            if (!little_endian)
                Array.Reverse(result);

            return result;
        }

        public static byte[] toBufferInt32(int []values)
        {
            List<byte> result = new List<byte>();
            foreach (int value in values)
            {
                result.AddRange(toBufferInt32(value));
            }
            return result.ToArray();
        }




        /// <summary>
        /// Encodes the text as ASCII and then fits it to exactly size bytes through toBuffer.
        /// </summary>
        public static byte[] toBufferString(string value, int size)
        {
            return toBuffer(new ASCIIEncoding().GetBytes(value),size);
        }




        /// <summary>
        /// Returns exactly size bytes for a non-negative size: longer input is cut to its first
        /// size bytes and shorter input is followed by zeros. For example, bytes 41 42 with size 4
        /// give 41 42 00 00, and with size 1 give 41.
        /// </summary>
        public static byte[] toBuffer(byte[] value, int size)
        {
            List<byte> result = new List<byte>();

            if (value.Length > size)
            {
                /* value buffer is too long, cut off */
                value = value.Take(size).ToArray();
            }

            result.AddRange(value);
            /* pad with zero bytes up to the requested size */
            while (result.Count < size)
            {
                result.Add(0x00);
            }
            return result.ToArray();
        }

    }
}
