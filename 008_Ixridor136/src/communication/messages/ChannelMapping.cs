/*
 * Holds nineteen one-byte channel assignments and converts them to and from a fixed 19-byte
 * record. fromBuffer reads each field at a running offset through NumberConvert.getUInt8, and
 * getBuffer appends the fields in the same order. The byte-array constructor insists on an
 * exact-length buffer, while fromBuffer accepts a longer one at any offset, so the record can sit
 * inside a larger message. The field order in fromBuffer, getBuffer, the copy constructor and
 * Equals must stay in step with getSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ChannelMapping
    {
        /// <summary>
        /// Each field takes one byte on the wire: throttle at offset 0, aileron at 1, and so on
        /// down to snapflap at 18. Only the read order in fromBuffer and the write order in
        /// getBuffer set this layout; the declaration order here does not.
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
        public int trimflight;
        public int trim_aileron;
        public int trim_elevator;
        public int trim_rudder;
        public int flapsphase_switch;
        public int flapsphase_switch1234;
        public int flaps_proportional_flaps;
        public int flaps_proportional_spoiler;
        public int airbrake;
        public int snapflap;


        /// <summary>
        /// Leaves every field at 0, the int default, for callers that set the fields before calling
        /// getBuffer.
        /// </summary>
        public ChannelMapping()
        {
        }
        /// <summary>
        /// Parses a complete record only: a 20-byte array is rejected here, even though fromBuffer
        /// alone would read its first 19 bytes and ignore the rest.
        /// </summary>
        public ChannelMapping(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        /// <summary>
        /// Copies every field one by one; since all are ints, the copy shares no state with obj,
        /// and a null obj throws on the first read.
        /// </summary>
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
            trimflight = obj.trimflight;
            trim_aileron = obj.trim_aileron;
            trim_elevator = obj.trim_elevator;
            trim_rudder = obj.trim_rudder;
            flapsphase_switch = obj.flapsphase_switch;
            flapsphase_switch1234 = obj.flapsphase_switch1234;
            flaps_proportional_flaps = obj.flaps_proportional_flaps;
            flaps_proportional_spoiler = obj.flaps_proportional_spoiler;
            airbrake = obj.airbrake;
            snapflap = obj.snapflap;
        }
        /// <summary>
        /// One byte per field gives 19. It is static so callers can size buffers without an
        /// instance, and it must change whenever a field is added or widened.
        /// </summary>
        public static int getSize()
        {
            return 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1;
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            // Checks the whole read up front so no field changes when the record does not fit:
            // position 5 with a 20-byte buffer gives 5 + 19 = 24 > 20, and the method throws
            // before assigning anything.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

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
            trimflight = NumberConvert.getUInt8(buffer, position);
            position += 1;
            trim_aileron = NumberConvert.getUInt8(buffer, position);
            position += 1;
            trim_elevator = NumberConvert.getUInt8(buffer, position);
            position += 1;
            trim_rudder = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flapsphase_switch = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flapsphase_switch1234 = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flaps_proportional_flaps = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flaps_proportional_spoiler = NumberConvert.getUInt8(buffer, position);
            position += 1;
            airbrake = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // The final increment leaves position at the end of the record, so a field appended
            // below would start at the right offset.
            snapflap = NumberConvert.getUInt8(buffer, position);
            position += 1;
        }
        /// <summary>
        /// Appends each field's bytes in exactly the order fromBuffer reads them; any mismatch
        /// would make parsed values land in the wrong fields.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt8(throttle));
            buffer.AddRange(NumberConvert.toBufferUInt8(aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(rudder));
            buffer.AddRange(NumberConvert.toBufferUInt8(mode_1_234));
            buffer.AddRange(NumberConvert.toBufferUInt8(mode_234));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_rudder));
            buffer.AddRange(NumberConvert.toBufferUInt8(trimflight));
            buffer.AddRange(NumberConvert.toBufferUInt8(trim_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(trim_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(trim_rudder));
            buffer.AddRange(NumberConvert.toBufferUInt8(flapsphase_switch));
            buffer.AddRange(NumberConvert.toBufferUInt8(flapsphase_switch1234));
            buffer.AddRange(NumberConvert.toBufferUInt8(flaps_proportional_flaps));
            buffer.AddRange(NumberConvert.toBufferUInt8(flaps_proportional_spoiler));
            buffer.AddRange(NumberConvert.toBufferUInt8(airbrake));
            buffer.AddRange(NumberConvert.toBufferUInt8(snapflap));
            return buffer.ToArray();
        }
        /// <summary>
        /// Returns true only when all nineteen fields match. It is an overload taking
        /// ChannelMapping, so comparisons typed as object still use the inherited reference
        /// equality, and a null obj throws NullReferenceException.
        /// </summary>
        public bool Equals(ChannelMapping obj)
        {
            if (
            throttle.Equals(obj.throttle) &&
            aileron.Equals(obj.aileron) &&
            elevator.Equals(obj.elevator) &&
            rudder.Equals(obj.rudder) &&
            mode_1_234.Equals(obj.mode_1_234) &&
            mode_234.Equals(obj.mode_234) &&
            gain_aileron.Equals(obj.gain_aileron) &&
            gain_elevator.Equals(obj.gain_elevator) &&
            gain_rudder.Equals(obj.gain_rudder) &&
            trimflight.Equals(obj.trimflight) &&
            trim_aileron.Equals(obj.trim_aileron) &&
            trim_elevator.Equals(obj.trim_elevator) &&
            trim_rudder.Equals(obj.trim_rudder) &&
            flapsphase_switch.Equals(obj.flapsphase_switch) &&
            flapsphase_switch1234.Equals(obj.flapsphase_switch1234) &&
            flaps_proportional_flaps.Equals(obj.flaps_proportional_flaps) &&
            flaps_proportional_spoiler.Equals(obj.flaps_proportional_spoiler) &&
            airbrake.Equals(obj.airbrake) &&
            snapflap.Equals(obj.snapflap))
            {
                return true;
            }
            return false;
        }
    }
}
