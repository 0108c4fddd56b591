/*
 * Reads and writes one mode's settings block: four scalar values followed by three nested
 * PIDSettings blocks for aileron, elevator and rudder. fromBuffer checks the full length once,
 * then advances its local offset field by field and passes each nested block to
 * PIDSettings.fromBuffer at the offset reached so far. getBuffer concatenates the same parts in
 * the same order. The copy constructor and Equals recurse into the nested settings in the same
 * way.
 */
using System;
using System.Collections.Generic;

//
//  This file is auto-generated. Please don't modify it!
//

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// Settings of one flight mode of firmware 1.1.1: 46 bytes. aileron_flaps and dflaps hold a
    /// flap offset (half microseconds) or, in flap mode 2, a disable flag.
    /// </summary>
    public class ModeConfiguration
    {
        /// <summary>
        /// Read and written as a signed 8-bit value, so it takes one byte, unlike the three 16-bit
        /// values after it.
        /// </summary>
        public int aileron_to_rudder_mix;
        public int aileron_flaps;
        public int dflaps;
        public int static_elevator_offset;
        /// <summary>
        /// Each nested settings object is created by its initializer, so fromBuffer on a
        /// default-constructed instance can fill them in place.
        /// </summary>
        public PIDSettings aileron = new PIDSettings();
        public PIDSettings elevator = new PIDSettings();
        public PIDSettings rudder = new PIDSettings();

        public ModeConfiguration()
        {
        }
        public ModeConfiguration(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        public ModeConfiguration(ModeConfiguration obj)
        {
            aileron_to_rudder_mix = obj.aileron_to_rudder_mix;
            aileron_flaps = obj.aileron_flaps;
            dflaps = obj.dflaps;
            static_elevator_offset = obj.static_elevator_offset;
            // The copy builds new PIDSettings objects, so editing the copy's aileron, elevator or
            // rudder leaves the source unchanged.
            aileron = new PIDSettings(obj.aileron);
            elevator = new PIDSettings(obj.elevator);
            rudder = new PIDSettings(obj.rudder);
        }
        /// <summary>
        /// Scalars take 1 + 2 + 2 + 2 = 7 bytes, plus 3 × PIDSettings.getSize() (13) = 39, for 46
        /// in total. Because the value is a literal, any change in PIDSettings' size must be made
        /// here too.
        /// </summary>
        public static int getSize()
        {
            return 46;
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            aileron_to_rudder_mix = NumberConvert.getInt8(buffer, position);
            position += 1;
            aileron_flaps = NumberConvert.getInt16(buffer, position);
            position += 2;
            dflaps = NumberConvert.getInt16(buffer, position);
            position += 2;
            static_elevator_offset = NumberConvert.getInt16(buffer, position);
            position += 2;
            // PIDSettings.fromBuffer cannot advance this method's position, so each nested call is
            // followed by an explicit step of PIDSettings.getSize().
            aileron.fromBuffer(buffer, position);
            position += PIDSettings.getSize();
            elevator.fromBuffer(buffer, position);
            position += PIDSettings.getSize();
            rudder.fromBuffer(buffer, position);
            position += PIDSettings.getSize();
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferInt8(aileron_to_rudder_mix));
            buffer.AddRange(NumberConvert.toBufferInt16(aileron_flaps));
            buffer.AddRange(NumberConvert.toBufferInt16(dflaps));
            buffer.AddRange(NumberConvert.toBufferInt16(static_elevator_offset));
            buffer.AddRange(aileron.getBuffer());
            buffer.AddRange(elevator.getBuffer());
            buffer.AddRange(rudder.getBuffer());
            return buffer.ToArray();
        }
        /// <summary>
        /// The &amp;&amp; chain stops at the first differing field. Nested settings are compared
        /// through PIDSettings.Equals. A null obj, or a null nested field on this side, throws
        /// NullReferenceException.
        /// </summary>
        public bool Equals(ModeConfiguration obj)
        {
            return aileron_to_rudder_mix.Equals(obj.aileron_to_rudder_mix) &&
                aileron_flaps.Equals(obj.aileron_flaps) &&
                dflaps.Equals(obj.dflaps) &&
                static_elevator_offset.Equals(obj.static_elevator_offset) &&
                aileron.Equals(obj.aileron) &&
                elevator.Equals(obj.elevator) &&
                rudder.Equals(obj.rudder);
        }
    }
}
