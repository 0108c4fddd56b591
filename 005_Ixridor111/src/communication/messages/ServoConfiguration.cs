/*
 * Converts one servo output's settings to and from a 13-byte block: three signed 16-bit positions,
 * followed by a mix of unsigned 8-bit and 16-bit values. fromBuffer reads them in declaration
 * order from an offset. getBuffer writes them in the same order with the matching conversions, and
 * Equals compares all eight. The fields are public ints, so the width limits apply only when
 * converting to or from bytes.
 */
using System;
using System.Collections.Generic;

//
//  This file is auto-generated. Please don't modify it!
//

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// Setup for one servo output of firmware 1.1.1: 13 bytes. Positions are in half
    /// microseconds (3000 = 1500 us), hence signed 16-bit.
    /// </summary>
    public class ServoConfiguration
    {
        /// <summary>
        /// Read as signed 16-bit, like endpos_a and endpos_b. Together they fill offsets 0 to 5.
        /// </summary>
        public int middlepos;
        public int endpos_a;
        public int endpos_b;
        /// <summary>
        /// An unsigned byte at offset 6, unlike the three 16-bit positions before it.
        /// </summary>
        public int reverse;
        public int frequency;
        public int function;
        public int failsafe_type;
        /// <summary>
        /// Read and written as unsigned 16-bit at offsets 11 to 12, whereas middlepos and the end
        /// positions are signed.
        /// </summary>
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
        /// A plain value copy, so the copy and obj share no references.
        /// </summary>
        public ServoConfiguration(ServoConfiguration obj)
        {
            middlepos = obj.middlepos;
            endpos_a = obj.endpos_a;
            endpos_b = obj.endpos_b;
            reverse = obj.reverse;
            frequency = obj.frequency;
            function = obj.function;
            failsafe_type = obj.failsafe_type;
            failsafe_position = obj.failsafe_position;
        }
        public static int getSize()
        {
            // 2 + 2 + 2 + 1 + 2 + 1 + 1 + 2 = 13.
            return 13;
        }
        /// <summary>
        /// position stays local, so callers reading several servo blocks in a row must step by
        /// getSize() themselves. Example: a 26-byte buffer holds two blocks, at 0 and 13. Position
        /// 14 gives 27 &gt; 26 and throws.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            middlepos = NumberConvert.getInt16(buffer, position);
            position += 2;
            endpos_a = NumberConvert.getInt16(buffer, position);
            position += 2;
            endpos_b = NumberConvert.getInt16(buffer, position);
            position += 2;
            reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // frequency takes two bytes at offset 7. That puts function at 9, failsafe_type at 10
            // and failsafe_position at 11.
            frequency = NumberConvert.getUInt16(buffer, position);
            position += 2;
            function = NumberConvert.getUInt8(buffer, position);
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
            buffer.AddRange(NumberConvert.toBufferUInt8(failsafe_type));
            buffer.AddRange(NumberConvert.toBufferUInt16(failsafe_position));
            return buffer.ToArray();
        }
        /// <summary>
        /// Short-circuits on the first differing field. A null obj throws NullReferenceException.
        /// </summary>
        public bool Equals(ServoConfiguration obj)
        {
            return middlepos.Equals(obj.middlepos) &&
                endpos_a.Equals(obj.endpos_a) &&
                endpos_b.Equals(obj.endpos_b) &&
                reverse.Equals(obj.reverse) &&
                frequency.Equals(obj.frequency) &&
                function.Equals(obj.function) &&
                failsafe_type.Equals(obj.failsafe_type) &&
                failsafe_position.Equals(obj.failsafe_position);
        }
    }
}
