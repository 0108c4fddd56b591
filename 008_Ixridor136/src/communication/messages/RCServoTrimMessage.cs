/*
 * Holds an eight-byte servo trim record and converts it to and from a byte array in a fixed order:
 * two 8-bit fields, servo and type, then three 16-bit fields, minimum, position and maximum, all
 * through NumberConvert. fromBuffer and getBuffer must keep the same order and widths, so that a
 * buffer from getBuffer parses back to a message that Equals the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class RCServoTrimMessage
    {
        public static byte RCSERVO_TRIM = 0x1C;

        public int servo;
        public int type;
        public int minimum;
        public int position;
        public int maximum;

        public RCServoTrimMessage()
        {
        }

        public RCServoTrimMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }

            fromBuffer(buffer, 0);
        }

        public RCServoTrimMessage(RCServoTrimMessage obj)
        {
            this.servo = obj.servo;
            this.type = obj.type;
            this.minimum = obj.minimum;
            this.position = obj.position;
            this.maximum = obj.maximum;
        }

        /// <summary>
        /// 1 + 1 + 2 + 2 + 2 = 8 bytes, the widths fromBuffer advances by.
        /// </summary>
        public static int getSize()
        {
            return 8;
        }

        /// <summary>
        /// The parameter position shadows the position field: inside this method the bare name is
        /// the read offset, and the field can be reached only as this.position.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            servo = NumberConvert.getUInt8(buffer, position);
            position += 1;
            type = NumberConvert.getUInt8(buffer, position);
            position += 1;
            minimum = NumberConvert.getUInt16(buffer, position);
            position += 2;
            // With a start of 0, this field comes from bytes 4-5, after servo (0), type (1) and
            // minimum (2-3); the offset is then advanced past it.
            this.position = NumberConvert.getUInt16(buffer, position);
            position += 2;
            maximum = NumberConvert.getUInt16(buffer, position);
            position += 2;
        }

        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt8(servo));
            buffer.AddRange(NumberConvert.toBufferUInt8(type));
            buffer.AddRange(NumberConvert.toBufferUInt16(minimum));
            // There is no parameter here, so position means the field.
            buffer.AddRange(NumberConvert.toBufferUInt16(position));
            buffer.AddRange(NumberConvert.toBufferUInt16(maximum));

            return buffer.ToArray();
        }

        /// <summary>
        /// An overload, not an override of object.Equals; a null obj throws NullReferenceException.
        /// </summary>
        public Boolean Equals(RCServoTrimMessage obj)
        {
            if (
                servo.Equals(obj.servo) &&
                type.Equals(obj.type) &&
                minimum.Equals(obj.minimum) &&
                position.Equals(obj.position) &&
                maximum.Equals(obj.maximum)
                )
                return true;

            return false;
        }
    }
}
