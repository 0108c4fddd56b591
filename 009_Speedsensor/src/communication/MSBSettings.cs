/*
 * Holds one 4-byte record made of two unsigned bytes and a signed 16-bit value, and converts it to
 * and from a byte buffer through NumberConvert, so the 16-bit field follows
 * NumberConvert.little_endian. A record is read either from an exact 4-byte array or in place from
 * a larger buffer at an offset, as StatusMessage does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Speedsensor.communication
{
    public class MSBSettings
    {
        public int msb_id = 0;
        public int msb_class = 0;
        public int data = 0;

        public MSBSettings()
        {

        }

        /// <summary>
        /// Requires exactly 4 bytes; use fromBuffer to read from a longer buffer at an offset.
        /// </summary>
        public MSBSettings(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        public MSBSettings(MSBSettings obj)
        {
            this.msb_id = obj.msb_id;
            this.msb_class = obj.msb_class;
            this.data = obj.data;
        }

        public static int getSize()
        {
            return 4;
        }

        /// <summary>
        /// With little_endian set, bytes 01 02 E8 03 give msb_id 1, msb_class 2 and data 0x03E8 =
        /// 1000; the advancing position fixes the field order, which must match getBuffer.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            this.msb_id = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.msb_class = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.data = NumberConvert.getInt16(buffer, position);
            position += 2;
        }

        /// <summary>
        /// Writes in the same order as fromBuffer; out-of-range values keep only their low bits, so
        /// msb_id 300 is written as 44.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt8(this.msb_id));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.msb_class));
            buffer.AddRange(NumberConvert.toBufferInt16(this.data));

            return buffer.ToArray();
        }

        public bool Equals(MSBSettings obj)
        {
            if ((msb_id.Equals(obj.msb_id)) && (msb_class.Equals(obj.msb_class)) && (data.Equals(obj.data)))
            {
                return true;
            }
            return false;
        }
    }
}
