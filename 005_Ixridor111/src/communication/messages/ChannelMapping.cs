/*
 * Holds the 15 one-byte channel values of the receiver channel assignment and moves them to and
 * from their wire form. fromBuffer reads the bytes in declaration order and getBuffer writes them
 * in the same order, so the two methods and the byte count in getSize must change together. An
 * instance can be empty, built from a buffer of exactly 15 bytes, or copied field by field from
 * another instance.
 */
using System;
using System.Collections.Generic;

//
//  This file is auto-generated. Please don't modify it!
//

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// Receiver channel assignment of firmware 1.1.1: one unsigned byte per function, 15 bytes,
    /// in the order of ConfigurationDefaultValues (18 = not assigned).
    /// </summary>
    public class ChannelMapping
    {
        /// <summary>
        /// Each field sits at the byte offset of its place in the list: throttle at offset 0,
        /// rudder at offset 3, and trim_rudder at offset 14.
        /// </summary>
        public int throttle;
        public int aileron;
        public int elevator;
        public int rudder;
        public int mode_1_234;
        public int mode_234;
        public int gain_aileron;
        public int gain_elevator;
        public int gain_rudder;
        public int flaps;
        public int dflaps;
        public int trimflight;
        public int trim_aileron;
        public int trim_elevator;
        public int trim_rudder;

        public ChannelMapping()
        {
        }
        public ChannelMapping(byte[] buffer)
        {
            // This constructor needs a buffer of exactly 15 bytes. Callers holding a longer buffer
            // with the mapping inside it use fromBuffer with an offset instead.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        public ChannelMapping(ChannelMapping obj)
        {
            throttle = obj.throttle;
            aileron = obj.aileron;
            elevator = obj.elevator;
            rudder = obj.rudder;
            mode_1_234 = obj.mode_1_234;
            mode_234 = obj.mode_234;
            gain_aileron = obj.gain_aileron;
            gain_elevator = obj.gain_elevator;
            gain_rudder = obj.gain_rudder;
            flaps = obj.flaps;
            dflaps = obj.dflaps;
            trimflight = obj.trimflight;
            trim_aileron = obj.trim_aileron;
            trim_elevator = obj.trim_elevator;
            trim_rudder = obj.trim_rudder;
        }
        public static int getSize()
        {
            return 15;
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            // The range check runs before any field is changed, so a buffer that is too short
            // leaves the object as it was. Example: position 10 in a 20-byte buffer needs bytes up
            // to offset 24, so it throws.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            // Every read uses getUInt8, so each field gets a value from 0 to 255.
            throttle = NumberConvert.getUInt8(buffer, position);
            position += 1;
            aileron = NumberConvert.getUInt8(buffer, position);
            position += 1;
            elevator = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rudder = NumberConvert.getUInt8(buffer, position);
            position += 1;
            mode_1_234 = NumberConvert.getUInt8(buffer, position);
            position += 1;
            mode_234 = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_aileron = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_elevator = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_rudder = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flaps = NumberConvert.getUInt8(buffer, position);
            position += 1;
            dflaps = NumberConvert.getUInt8(buffer, position);
            position += 1;
            trimflight = NumberConvert.getUInt8(buffer, position);
            position += 1;
            trim_aileron = NumberConvert.getUInt8(buffer, position);
            position += 1;
            trim_elevator = NumberConvert.getUInt8(buffer, position);
            position += 1;
            trim_rudder = NumberConvert.getUInt8(buffer, position);
            position += 1;
        }
        /// <summary>
        /// Writes the fields in the same order fromBuffer reads them, which gives 15 bytes that new
        /// ChannelMapping(bytes) can parse again.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            // toBufferUInt8 keeps only the low 8 bits, so a field set to 256 is written as 0, and
            // a round trip then differs from the original under Equals.
            buffer.AddRange(NumberConvert.toBufferUInt8(throttle));
            buffer.AddRange(NumberConvert.toBufferUInt8(aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(rudder));
            buffer.AddRange(NumberConvert.toBufferUInt8(mode_1_234));
            buffer.AddRange(NumberConvert.toBufferUInt8(mode_234));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_rudder));
            buffer.AddRange(NumberConvert.toBufferUInt8(flaps));
            buffer.AddRange(NumberConvert.toBufferUInt8(dflaps));
            buffer.AddRange(NumberConvert.toBufferUInt8(trimflight));
            buffer.AddRange(NumberConvert.toBufferUInt8(trim_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(trim_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(trim_rudder));
            return buffer.ToArray();
        }
        /// <summary>
        /// Compares all 15 fields by value. This overload takes a ChannelMapping, so calls typed as
        /// object go to the default reference comparison, and a null obj throws
        /// NullReferenceException on the first field access.
        /// </summary>
        public bool Equals(ChannelMapping obj)
        {
            return throttle.Equals(obj.throttle) &&
                aileron.Equals(obj.aileron) &&
                elevator.Equals(obj.elevator) &&
                rudder.Equals(obj.rudder) &&
                mode_1_234.Equals(obj.mode_1_234) &&
                mode_234.Equals(obj.mode_234) &&
                gain_aileron.Equals(obj.gain_aileron) &&
                gain_elevator.Equals(obj.gain_elevator) &&
                gain_rudder.Equals(obj.gain_rudder) &&
                flaps.Equals(obj.flaps) &&
                dflaps.Equals(obj.dflaps) &&
                trimflight.Equals(obj.trimflight) &&
                trim_aileron.Equals(obj.trim_aileron) &&
                trim_elevator.Equals(obj.trim_elevator) &&
                trim_rudder.Equals(obj.trim_rudder);
        }
    }
}
