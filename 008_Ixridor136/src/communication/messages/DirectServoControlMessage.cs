/*
 * Packs a servo command into a 5-byte record: an unsigned 8-bit servo value at offset 0, a signed
 * 16-bit relative position at offsets 1–2 and an unsigned 16-bit absolute position at offsets 3–4.
 * fromBuffer and getBuffer walk these fields in the same order, and the byte-array constructor
 * requires exactly getSize() bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class DirectServoControlMessage
    {
        public static byte DIRECTSERVO_CONTROL = 19;

        public int servo;
        public int position_relative;
        public int position_absolute;

        public DirectServoControlMessage()
        {
        }
        public DirectServoControlMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        public DirectServoControlMessage(DirectServoControlMessage obj)
        {
            servo = obj.servo;
            position_relative = obj.position_relative;
            position_absolute = obj.position_absolute;
        }
        public static int getSize()
        {
            // 1 + 2 + 2 = 5 bytes, one term per field in the order fromBuffer reads them.
            return 1 + 2 + 2; ;
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            servo = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // The relative position uses the signed 16-bit reader and the absolute one the
            // unsigned reader; getBuffer must pair each field with the writer of the same
            // signedness.
            position_relative = NumberConvert.getInt16(buffer, position);
            position += 2;
            position_absolute = NumberConvert.getUInt16(buffer, position);
            position += 2;
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt8(servo));
            buffer.AddRange(NumberConvert.toBufferInt16(position_relative));
            buffer.AddRange(NumberConvert.toBufferUInt16(position_absolute ));
            return buffer.ToArray();
        }
        /// <summary>
        /// Returns true only when all three fields match; obj must not be null.
        /// </summary>
        public bool Equals(DirectServoControlMessage obj)
        {
            if( servo.Equals(obj.servo) &&
                position_relative.Equals(obj.position_relative) &&
                position_absolute.Equals(obj.position_absolute )

                )
            {
                return true;
            }
            return false;
        }
    }
}
