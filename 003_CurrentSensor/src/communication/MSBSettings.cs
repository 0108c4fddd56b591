/*
 * Holds one 4-byte record made of two unsigned bytes and a signed 16-bit value, and converts it to
 * and from a byte array. fromBuffer reads msb_id, msb_class and data in that order from a given
 * offset, and getBuffer writes them back in the same order, so the two must change together.
 * getSize is the single length that the checks rely on, and StatusMessage stacks eight of these
 * records back to back.
 */
using System;
using System.Collections.Generic;

namespace CurrentSensor.communication
{
    public class MSBSettings
    {
        private const int UInt8Size = 1;
        private const int Int16Size = 2;

        public int msb_id;
        public int msb_class;
        public int data;

        public MSBSettings()
        { }

        public MSBSettings(byte[] buffer)
        {
            // Accepts only an array of exactly getSize() bytes (4); a longer array is rejected
            // here, although fromBuffer on its own would accept it.
            if (buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");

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
            int fieldsSizes =
                UInt8Size +
                UInt8Size +
                Int16Size;

            return fieldsSizes;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Offsets are relative to position, so with position 6 the buffer needs at least 10
            // bytes; bytes after the record are ignored.
            if (position + getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");

            msb_id = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            msb_class = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            data = NumberConvert.getInt16(buffer, position);
            position += Int16Size;
        }

        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt8(msb_id));
            buffer.AddRange(NumberConvert.toBufferUInt8(msb_class));
            buffer.AddRange(NumberConvert.toBufferInt16(data));

            return buffer.ToArray();
        }

        public bool Equals(MSBSettings obj)
        {
            if (this.msb_id.Equals(obj.msb_id) &&
                this.msb_class.Equals(obj.msb_class) &&
                this.data.Equals(obj.data))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
