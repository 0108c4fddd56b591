/*
 * Converts one servo's settings to and from a 14-byte record that mixes signed, unsigned, one-byte
 * and two-byte fields. fromBuffer reads them at a running offset, and getBuffer appends them in
 * the same order. getSize fixes the total that the byte-array constructor and the bounds check
 * compare against.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ServoConfiguration
    {      
        /// <summary>
        /// Offsets within the record: middlepos 0–1, endpos_a 2–3, endpos_b 4–5, reverse 6,
        /// frequency 7–8, function 9, mode_enable 10, failsafe_type 11, failsafe_position 12–13.
        /// </summary>
        public int middlepos;
        public int endpos_a;
        public int endpos_b;
        public int reverse;
        public int frequency;
        public int function;
        public int mode_enable;
        public int failsafe_type;
        public int failsafe_position;

        public ServoConfiguration()
        {
        }
        public ServoConfiguration(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        /// <summary>
        /// Copies all nine int fields, so the new instance is independent of obj.
        /// </summary>
        public ServoConfiguration(ServoConfiguration obj)
        {
            middlepos = obj.middlepos;
            endpos_a = obj.endpos_a;
            endpos_b = obj.endpos_b;
            reverse = obj.reverse;
            frequency = obj.frequency;
            function = obj.function;
            mode_enable = obj.mode_enable;
            failsafe_type = obj.failsafe_type;
            failsafe_position = obj.failsafe_position;
        }

        public static int getSize()
        {
            // 2 + 2 + 2 + 1 + 2 + 1 + 1 + 1 + 2 = 14 bytes, summed in field order so each term
            // lines up with the width read in fromBuffer.
            return 2 + 2 + 2 + 1 + 2 + 1 + 1 + 1 + 2;
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            // The first three fields use the signed 16-bit reader, while frequency and
            // failsafe_position use the unsigned one; getBuffer must pair each field with the same
            // signedness.
            middlepos = NumberConvert.getInt16(buffer, position);
            position += 2;
            endpos_a = NumberConvert.getInt16(buffer, position);
            position += 2;
            endpos_b = NumberConvert.getInt16(buffer, position);
            position += 2;
            // The single reverse byte sits between 16-bit fields, so frequency starts at the odd
            // offset 7; removing or widening reverse shifts every later field.
            reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            frequency = NumberConvert.getUInt16(buffer, position);
            position += 2;
            function = NumberConvert.getUInt8(buffer, position);
            position += 1;
            mode_enable = NumberConvert.getUInt8(buffer, position);
            position += 1;
            failsafe_type = NumberConvert.getUInt8(buffer, position);
            position += 1;
            failsafe_position = NumberConvert.getUInt16(buffer, position);
            position += 2;
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferInt16(middlepos));
            buffer.AddRange(NumberConvert.toBufferInt16(endpos_a));
            buffer.AddRange(NumberConvert.toBufferInt16(endpos_b));
            buffer.AddRange(NumberConvert.toBufferUInt8(reverse));
            buffer.AddRange(NumberConvert.toBufferUInt16(frequency));
            buffer.AddRange(NumberConvert.toBufferUInt8(function));
            buffer.AddRange(NumberConvert.toBufferUInt8(mode_enable));
            buffer.AddRange(NumberConvert.toBufferUInt8(failsafe_type));
            buffer.AddRange(NumberConvert.toBufferUInt16(failsafe_position));
            return buffer.ToArray();
        }

        /// <summary>
        /// Returns true only when all nine fields match; a null obj throws NullReferenceException
        /// on the first access.
        /// </summary>
        public bool Equals(ServoConfiguration obj)
        {
            if (
                middlepos.Equals(obj.middlepos) &&
                endpos_a.Equals(obj.endpos_a) &&
                endpos_b.Equals(obj.endpos_b) &&
                reverse.Equals(obj.reverse) &&
                frequency.Equals(obj.frequency) &&
                function.Equals(obj.function) &&
                mode_enable.Equals(obj.mode_enable) &&
                failsafe_type.Equals(obj.failsafe_type) &&
                failsafe_position.Equals(obj.failsafe_position))
            {
                return true;
            }
            return false;
        }

    }
}
