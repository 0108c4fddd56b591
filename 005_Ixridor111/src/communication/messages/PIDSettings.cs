/*
 * Converts one axis's tuning values to and from a fixed 13-byte block. fromBuffer reads nine
 * unsigned bytes and one unsigned 32-bit max_i in declaration order, advancing a local offset.
 * getBuffer writes them back in that order. ModeConfiguration and SetupModeMessage embed this
 * block and call these methods at an offset. The copy constructor and Equals cover all ten fields.
 */
using System;
using System.Collections.Generic;

//
//  This file is auto-generated. Please don't modify it!
//

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// PID tuning for one axis of firmware 1.1.1: 13 bytes, max_i unsigned 32-bit, the rest one
    /// byte each, in the order of ConfigurationDefaultValues.
    /// </summary>
    public class PIDSettings
    {
        /// <summary>
        /// Every int field here is read as one unsigned byte, so after fromBuffer it holds a value
        /// from 0 to 255.
        /// </summary>
        public int rc_dual_rate;
        public int gain;
        public int gain_channel;
        public int gain_p;
        public int gain_i;
        /// <summary>
        /// Stored as long because an unsigned 32-bit value up to 4294967295 does not fit in an int.
        /// </summary>
        public long max_i;
        public int gain_d;
        public int gain_direct;
        public int decay;
        public int optimize;

        public PIDSettings()
        {
        }
        /// <summary>
        /// Standalone parse: the array must be exactly 13 bytes long. fromBuffer, by contrast, only
        /// needs 13 bytes from position onward.
        /// </summary>
        public PIDSettings(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        /// <summary>
        /// All fields are value types, so a field-by-field copy yields a fully independent object.
        /// </summary>
        public PIDSettings(PIDSettings obj)
        {
            rc_dual_rate = obj.rc_dual_rate;
            gain = obj.gain;
            gain_channel = obj.gain_channel;
            gain_p = obj.gain_p;
            gain_i = obj.gain_i;
            max_i = obj.max_i;
            gain_d = obj.gain_d;
            gain_direct = obj.gain_direct;
            decay = obj.decay;
            optimize = obj.optimize;
        }
        /// <summary>
        /// Five single bytes, 4 bytes for max_i, then four more single bytes: 5 + 4 + 4 = 13. This
        /// is a literal, so adding a field means updating it and every enclosing literal size, such
        /// as ModeConfiguration's 46.
        /// </summary>
        public static int getSize()
        {
            return 13;
        }
        /// <summary>
        /// Enclosing messages call this at an offset. Because position is local, they advance their
        /// own offset by getSize() after the call. Example: the aileron block of a
        /// ModeConfiguration starts at position 7, and the check is 7 + 13 = 20 &lt;= 46.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            rc_dual_rate = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_channel = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_p = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_i = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // max_i sits at offset 5 within the block, between gain_i and gain_d, and takes four
            // bytes, so gain_d lands at offset 9.
            max_i = NumberConvert.getUInt32(buffer, position);
            position += 4;
            gain_d = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_direct = NumberConvert.getUInt8(buffer, position);
            position += 1;
            decay = NumberConvert.getUInt8(buffer, position);
            position += 1;
            optimize = NumberConvert.getUInt8(buffer, position);
            position += 1;
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt8(rc_dual_rate));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_channel));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_p));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_i));
            // Written at the same point where fromBuffer reads it, which keeps gain_d,
            // gain_direct, decay and optimize at offsets 9 to 12.
            buffer.AddRange(NumberConvert.toBufferUInt32(max_i));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_d));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_direct));
            buffer.AddRange(NumberConvert.toBufferUInt8(decay));
            buffer.AddRange(NumberConvert.toBufferUInt8(optimize));
            return buffer.ToArray();
        }
        /// <summary>
        /// Compares values across all ten fields and stops at the first mismatch. A null obj throws
        /// NullReferenceException.
        /// </summary>
        public bool Equals(PIDSettings obj)
        {
            return rc_dual_rate.Equals(obj.rc_dual_rate) &&
                gain.Equals(obj.gain) &&
                gain_channel.Equals(obj.gain_channel) &&
                gain_p.Equals(obj.gain_p) &&
                gain_i.Equals(obj.gain_i) &&
                max_i.Equals(obj.max_i) &&
                gain_d.Equals(obj.gain_d) &&
                gain_direct.Equals(obj.gain_direct) &&
                decay.Equals(obj.decay) &&
                optimize.Equals(obj.optimize);
        }
    }
}
