/*
 * Holds one settings record of 58 integer fields, one channel mapping and sixteen servo entries,
 * and converts it to and from a fixed 290-byte array. fromBuffer reads the fields in declaration
 * order through NumberConvert and hands the nested ChannelMapping and each ServoConfiguration
 * their own slice. getBuffer writes them back in the same order, so the two methods together
 * define the wire layout. The byte-array constructor checks the length and then calls fromBuffer,
 * the copy constructor builds new nested objects, and Equals compares every field. No offsets are
 * stored: each field's position is the sum of the widths before it, so reordering or resizing one
 * field shifts every later one.
 */
using System;
using System.Collections.Generic;

//
//  This file is auto-generated. Please don't modify it!
//

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// System settings of firmware 1.1.1 (layout version 9), 290 bytes. The fields follow the order of
    /// ConfigurationDefaultValues.init_system_configuration; each width is that of the same field in
    /// the 1.3.6 layout, and the 1.1.1-only fields take the width their values need (flap offsets are
    /// half microseconds like static_elevator_offset, mixes are signed percentages).
    /// </summary>
    public class SystemConfiguration
    {
        /// <summary>
        /// Four static byte values, 11 through 14, shared by every instance and not part of the
        /// serialized record. They are not readonly, so an assignment anywhere changes them for all
        /// users.
        /// </summary>
        public static byte GETCONFIG = 11;
        public static byte SETCONFIG = 12;
        public static byte SAVECONFIG = 13;
        public static byte RESETCONFIG = 14;
        /// <summary>
        /// Because version is initialized from this value when an instance is created, changing
        /// VERSION at run time affects only objects created afterwards.
        /// </summary>
        public static int VERSION = 9;
        /// <summary>
        /// A freshly built object starts with VERSION, but fromBuffer overwrites this field with
        /// whatever the first two bytes of the record hold. Nothing compares the result against
        /// VERSION, so a caller that needs a particular layout number must check it after parsing.
        /// </summary>
        public int version = VERSION;
        public int wingtype;
        public int rcin_receivertype;
        public int rcin_throttle_reverse;
        public int rcin_aileron_reverse;
        public int rcin_elevator_reverse;
        public int rcin_rudder_reverse;
        public int rcin_mode_1_234_reverse;
        public int rcin_mode_234_reverse;
        public int rcin_gain_aileron_reverse;
        public int rcin_gain_elevator_reverse;
        public int rcin_gain_rudder_reverse;
        public int rcin_flaps_reverse;
        public int rcin_dflaps_reverse;
        public int rcin_trimflight_reverse;
        public int rcin_trim_aileron_reverse;
        public int rcin_trim_elevator_reverse;
        public int rcin_trim_rudder_reverse;
        public int rcin_startup_delay;
        public int rcin_allow_trim_with_modeswitch;
        /// <summary>
        /// Created up front because fromBuffer fills this instance in place rather than replacing
        /// it. It must be non-null whenever fromBuffer, getBuffer or Equals runs.
        /// </summary>
        public ChannelMapping rcin_channelmapping = new ChannelMapping();
        public int rcin_modeswitch_delay_untilnewswitch;
        public int rcin_deadband;
        public int is_default;
        public int modeselect_on_error;
        public int modeselect_on_i2c_error;
        /// <summary>
        /// Exactly sixteen pre-built entries. fromBuffer, getBuffer, Equals and the copy
        /// constructor all loop over indexes 0 to 15 and call methods on each element, so the array
        /// must keep that length with no null slots.
        /// </summary>
        public ServoConfiguration[] rcout = new ServoConfiguration[]
        {
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration(),
            new ServoConfiguration()
        };
        /// <summary>
        /// From here to the end, the fields take 41 bytes on the wire. Twenty-five of them are
        /// one-byte fields, and eight are two-byte fields: the aileron and dflaps travel, throttle
        /// min and max, the sensor deadband and the three acc nulls.
        /// </summary>
        public int rcout_differentiation;
        public int rcout_mix_aileron;
        public int rcout_mix_elevator;
        public int rcout_mix_rudder;
        public int rcout_mix_elevator_on_aileron;
        public int rcout_aileron_flaps_mode;
        public int rcout_aileron_flaps_speed;
        public int rcout_aileron_flaps;
        public int rcout_dflaps_mode;
        public int rcout_dflaps_speed;
        public int rcout_dflaps;
        public int rcout_dedicatedflaps_aileronmix;
        public int rcout_throttle_min;
        public int rcout_throttle_max;
        public int sensor_orientation;
        public int sensor_deadband;
        public int sensor_lowpass;
        public int sensor_aileron_invert;
        public int sensor_elevator_invert;
        public int sensor_rudder_invert;
        public int acc_0_null;
        public int acc_1_null;
        public int acc_2_null;
        public int rcout_mix_flaps_on_elevator;
        public int rcout_mix_dflaps_on_elevator;
        public int telemetry_type;
        public int telemetry_addr_voltage1;
        public int telemetry_addr_voltage2;
        public int telemetry_addr_state;
        public int telemetry_addr_mode;
        public int telemetry_addr_gain_aileron;
        public int telemetry_addr_gain_elevator;
        public int telemetry_addr_gain_rudder;

        /// <summary>
        /// Leaves every integer at zero except version, which the field initializer sets to
        /// VERSION. The nested mapping and the servo entries are default-constructed.
        /// </summary>
        public SystemConfiguration()
        {
        }
        /// <summary>
        /// Accepts only a buffer of exactly getSize() bytes and parses it from offset 0, so a 289-
        /// or 291-byte array throws before any field is set. To read the record out of a larger
        /// array, call fromBuffer with an offset instead.
        /// </summary>
        public SystemConfiguration(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        /// <summary>
        /// Integers are copied by value, while the channel mapping and every servo entry are
        /// rebuilt through their own copy constructors. As a result, the new object holds its own
        /// nested instances rather than obj's. obj must be non-null.
        /// </summary>
        public SystemConfiguration(SystemConfiguration obj)
        {
            version = obj.version;
            wingtype = obj.wingtype;
            rcin_receivertype = obj.rcin_receivertype;
            rcin_throttle_reverse = obj.rcin_throttle_reverse;
            rcin_aileron_reverse = obj.rcin_aileron_reverse;
            rcin_elevator_reverse = obj.rcin_elevator_reverse;
            rcin_rudder_reverse = obj.rcin_rudder_reverse;
            rcin_mode_1_234_reverse = obj.rcin_mode_1_234_reverse;
            rcin_mode_234_reverse = obj.rcin_mode_234_reverse;
            rcin_gain_aileron_reverse = obj.rcin_gain_aileron_reverse;
            rcin_gain_elevator_reverse = obj.rcin_gain_elevator_reverse;
            rcin_gain_rudder_reverse = obj.rcin_gain_rudder_reverse;
            rcin_flaps_reverse = obj.rcin_flaps_reverse;
            rcin_dflaps_reverse = obj.rcin_dflaps_reverse;
            rcin_trimflight_reverse = obj.rcin_trimflight_reverse;
            rcin_trim_aileron_reverse = obj.rcin_trim_aileron_reverse;
            rcin_trim_elevator_reverse = obj.rcin_trim_elevator_reverse;
            rcin_trim_rudder_reverse = obj.rcin_trim_rudder_reverse;
            rcin_startup_delay = obj.rcin_startup_delay;
            rcin_allow_trim_with_modeswitch = obj.rcin_allow_trim_with_modeswitch;
            rcin_channelmapping = new ChannelMapping(obj.rcin_channelmapping);
            rcin_modeswitch_delay_untilnewswitch = obj.rcin_modeswitch_delay_untilnewswitch;
            rcin_deadband = obj.rcin_deadband;
            is_default = obj.is_default;
            modeselect_on_error = obj.modeselect_on_error;
            modeselect_on_i2c_error = obj.modeselect_on_i2c_error;
            // Replaces the array made by the field initializer with a fresh sixteen-slot one,
            // filled from the matching source entries. Only the first sixteen entries of obj.rcout
            // are read.
            rcout = new ServoConfiguration[16];
            for (int i = 0; i < 16; i++)
                rcout[i] = new ServoConfiguration(obj.rcout[i]);
            rcout_differentiation = obj.rcout_differentiation;
            rcout_mix_aileron = obj.rcout_mix_aileron;
            rcout_mix_elevator = obj.rcout_mix_elevator;
            rcout_mix_rudder = obj.rcout_mix_rudder;
            rcout_mix_elevator_on_aileron = obj.rcout_mix_elevator_on_aileron;
            rcout_aileron_flaps_mode = obj.rcout_aileron_flaps_mode;
            rcout_aileron_flaps_speed = obj.rcout_aileron_flaps_speed;
            rcout_aileron_flaps = obj.rcout_aileron_flaps;
            rcout_dflaps_mode = obj.rcout_dflaps_mode;
            rcout_dflaps_speed = obj.rcout_dflaps_speed;
            rcout_dflaps = obj.rcout_dflaps;
            rcout_dedicatedflaps_aileronmix = obj.rcout_dedicatedflaps_aileronmix;
            rcout_throttle_min = obj.rcout_throttle_min;
            rcout_throttle_max = obj.rcout_throttle_max;
            sensor_orientation = obj.sensor_orientation;
            sensor_deadband = obj.sensor_deadband;
            sensor_lowpass = obj.sensor_lowpass;
            sensor_aileron_invert = obj.sensor_aileron_invert;
            sensor_elevator_invert = obj.sensor_elevator_invert;
            sensor_rudder_invert = obj.sensor_rudder_invert;
            acc_0_null = obj.acc_0_null;
            acc_1_null = obj.acc_1_null;
            acc_2_null = obj.acc_2_null;
            rcout_mix_flaps_on_elevator = obj.rcout_mix_flaps_on_elevator;
            rcout_mix_dflaps_on_elevator = obj.rcout_mix_dflaps_on_elevator;
            telemetry_type = obj.telemetry_type;
            telemetry_addr_voltage1 = obj.telemetry_addr_voltage1;
            telemetry_addr_voltage2 = obj.telemetry_addr_voltage2;
            telemetry_addr_state = obj.telemetry_addr_state;
            telemetry_addr_mode = obj.telemetry_addr_mode;
            telemetry_addr_gain_aileron = obj.telemetry_addr_gain_aileron;
            telemetry_addr_gain_elevator = obj.telemetry_addr_gain_elevator;
            telemetry_addr_gain_rudder = obj.telemetry_addr_gain_rudder;
        }
        /// <summary>
        /// Returns a fixed count rather than summing the parts. The scalar fields here take 67
        /// bytes: 26 before the servo block, not counting the mapping, and 41 after it. That means
        /// ChannelMapping.getSize() plus sixteen times ServoConfiguration.getSize() must come to
        /// 223. If any field or nested size changes, this constant must change with it, or the
        /// length checks and the parse offsets will disagree.
        /// </summary>
        public static int getSize()
        {
            return 290;
        }
        /// <summary>
        /// Reads the record starting at position, advancing a local cursor by each field's width.
        /// position is passed by value, so the caller's offset does not move; to parse consecutive
        /// records, the caller adds getSize() itself. Any bytes after the record are ignored.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            // The whole record must fit after the start offset. With a 300-byte buffer, position
            // 10 passes (10 + 290 = 300) and position 11 throws (301 > 300). Because the check is
            // done once here, the reads below need no per-field checks.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            // Record offsets so far: version is at bytes 0 and 1, wingtype at byte 2 and
            // rcin_receivertype at byte 3. The fifteen reverse flags fill bytes 4 to 18,
            // rcin_startup_delay is byte 19 and rcin_allow_trim_with_modeswitch is byte 20.
            version = NumberConvert.getUInt16(buffer, position);
            position += 2;
            wingtype = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // Read with the signed reader, unlike its neighbours; getBuffer writes it with
            // toBufferInt8. The read and the write must keep the same signedness.
            rcin_receivertype = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcin_throttle_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_aileron_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_elevator_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_rudder_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_mode_1_234_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_mode_234_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_gain_aileron_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_gain_elevator_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_gain_rudder_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_flaps_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_dflaps_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_trimflight_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_trim_aileron_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_trim_elevator_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_trim_rudder_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_startup_delay = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_allow_trim_with_modeswitch = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // The mapping starts at record offset 21 and parses itself in place. The cursor then
            // advances by ChannelMapping.getSize(), so the mapping's actual read width and its
            // reported size must agree, or every later field is misread.
            rcin_channelmapping.fromBuffer(buffer, position);
            position += ChannelMapping.getSize();
            rcin_modeswitch_delay_untilnewswitch = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_deadband = NumberConvert.getUInt8(buffer, position);
            position += 1;
            is_default = NumberConvert.getUInt8(buffer, position);
            position += 1;
            modeselect_on_error = NumberConvert.getUInt8(buffer, position);
            position += 1;
            modeselect_on_i2c_error = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // Before this loop the cursor sits at 26 + ChannelMapping.getSize(). Entry i starts i
            // times ServoConfiguration.getSize() bytes later and parses its own slice.
            for (int i = 0; i < 16; i++)
            {
                rcout[i].fromBuffer(buffer, position);
                position += ServoConfiguration.getSize();
            }
            // Start of the 41-byte tail, at record offset 249 given the 290-byte total. The
            // differentiation and mix bytes use getInt8, while the mode, speed, sensor and
            // telemetry bytes use getUInt8.
            rcout_differentiation = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_mix_aileron = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_mix_elevator = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_mix_rudder = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_mix_elevator_on_aileron = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_aileron_flaps_mode = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcout_aileron_flaps_speed = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // Two-byte signed value, so the cursor moves by 2. getBuffer writes it with
            // toBufferInt16 in the same slot; rcout_aileron_flaps is at offsets 256 to 257 and
            // rcout_dflaps is at 260 to 261.
            rcout_aileron_flaps = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcout_dflaps_mode = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcout_dflaps_speed = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcout_dflaps = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcout_dedicatedflaps_aileronmix = NumberConvert.getInt8(buffer, position);
            position += 1;
            // The throttle limits occupy offsets 263 to 266, min before max. Both use the unsigned
            // 16-bit reader, as sensor_deadband does at offsets 268 to 269.
            rcout_throttle_min = NumberConvert.getUInt16(buffer, position);
            position += 2;
            rcout_throttle_max = NumberConvert.getUInt16(buffer, position);
            position += 2;
            sensor_orientation = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sensor_deadband = NumberConvert.getUInt16(buffer, position);
            position += 2;
            sensor_lowpass = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sensor_aileron_invert = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sensor_elevator_invert = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sensor_rudder_invert = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // The three acc null values are consecutive signed 16-bit fields at record offsets
            // 274, 276 and 278.
            acc_0_null = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc_1_null = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc_2_null = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcout_mix_flaps_on_elevator = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_mix_dflaps_on_elevator = NumberConvert.getInt8(buffer, position);
            position += 1;
            // telemetry_type sits at record offset 282, and the seven telemetry_addr bytes fill
            // offsets 283 to 289, the last byte of the record.
            telemetry_type = NumberConvert.getUInt8(buffer, position);
            position += 1;
            telemetry_addr_voltage1 = NumberConvert.getUInt8(buffer, position);
            position += 1;
            telemetry_addr_voltage2 = NumberConvert.getUInt8(buffer, position);
            position += 1;
            telemetry_addr_state = NumberConvert.getUInt8(buffer, position);
            position += 1;
            telemetry_addr_mode = NumberConvert.getUInt8(buffer, position);
            position += 1;
            telemetry_addr_gain_aileron = NumberConvert.getUInt8(buffer, position);
            position += 1;
            telemetry_addr_gain_elevator = NumberConvert.getUInt8(buffer, position);
            position += 1;
            telemetry_addr_gain_rudder = NumberConvert.getUInt8(buffer, position);
            // This final advance leaves the local cursor at the start offset plus 290, but it has
            // no effect outside the method.
            position += 1;
        }
        /// <summary>
        /// Serializes with exactly the order and widths that fromBuffer reads, so any edit to one
        /// method must be mirrored field for field in the other. The returned length is the sum of
        /// all widths: 290 only when the nested sizes total 223. Nothing here checks that length.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            // Written from the instance field, not from VERSION, so a record parsed from a buffer
            // is written back with the number it arrived with.
            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(NumberConvert.toBufferUInt8(wingtype));
            buffer.AddRange(NumberConvert.toBufferInt8(rcin_receivertype));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_throttle_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_aileron_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_elevator_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_rudder_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_mode_1_234_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_mode_234_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_gain_aileron_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_gain_elevator_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_gain_rudder_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_flaps_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_dflaps_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_trimflight_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_trim_aileron_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_trim_elevator_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_trim_rudder_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_startup_delay));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_allow_trim_with_modeswitch));
            // The nested mapping appends its own bytes. Their count must equal
            // ChannelMapping.getSize(), or fromBuffer will read this output at shifted offsets.
            buffer.AddRange(rcin_channelmapping.getBuffer());
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_modeswitch_delay_untilnewswitch));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_deadband));
            buffer.AddRange(NumberConvert.toBufferUInt8(is_default));
            buffer.AddRange(NumberConvert.toBufferUInt8(modeselect_on_error));
            buffer.AddRange(NumberConvert.toBufferUInt8(modeselect_on_i2c_error));
            // Servo entries are written in index order 0 to 15, matching the parse loop.
            for (int i = 0; i < 16; i++)
                buffer.AddRange(rcout[i].getBuffer());
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_differentiation));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_aileron));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_elevator));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_rudder));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_elevator_on_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcout_aileron_flaps_mode));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcout_aileron_flaps_speed));
            buffer.AddRange(NumberConvert.toBufferInt16(rcout_aileron_flaps));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcout_dflaps_mode));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcout_dflaps_speed));
            buffer.AddRange(NumberConvert.toBufferInt16(rcout_dflaps));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_dedicatedflaps_aileronmix));
            buffer.AddRange(NumberConvert.toBufferUInt16(rcout_throttle_min));
            buffer.AddRange(NumberConvert.toBufferUInt16(rcout_throttle_max));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_orientation));
            buffer.AddRange(NumberConvert.toBufferUInt16(sensor_deadband));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_lowpass));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_aileron_invert));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_elevator_invert));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_rudder_invert));
            buffer.AddRange(NumberConvert.toBufferInt16(acc_0_null));
            buffer.AddRange(NumberConvert.toBufferInt16(acc_1_null));
            buffer.AddRange(NumberConvert.toBufferInt16(acc_2_null));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_flaps_on_elevator));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_dflaps_on_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_type));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_voltage1));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_voltage2));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_state));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_mode));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_gain_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_gain_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_gain_rudder));
            return buffer.ToArray();
        }
        /// <summary>
        /// Compares this object field by field with another SystemConfiguration; obj must be
        /// non-null. Because the parameter type is SystemConfiguration, this overload is chosen
        /// only when the argument's static type is SystemConfiguration. Calls made with an
        /// object-typed argument resolve to object.Equals instead.
        /// </summary>
        public bool Equals(SystemConfiguration obj)
        {
            // The servo entries are checked first, and the method returns false on the first
            // mismatch. The scalar comparison below runs only when all sixteen match.
            for (int i = 0; i < 16; i++)
                if (!rcout[i].Equals(obj.rcout[i])) return false;
            // The && chain stops at the first differing field. The channel mapping is compared
            // through its own Equals and the integers by value, so an object equals its own copy
            // only if the nested Equals methods compare content.
            return version.Equals(obj.version) &&
                wingtype.Equals(obj.wingtype) &&
                rcin_receivertype.Equals(obj.rcin_receivertype) &&
                rcin_throttle_reverse.Equals(obj.rcin_throttle_reverse) &&
                rcin_aileron_reverse.Equals(obj.rcin_aileron_reverse) &&
                rcin_elevator_reverse.Equals(obj.rcin_elevator_reverse) &&
                rcin_rudder_reverse.Equals(obj.rcin_rudder_reverse) &&
                rcin_mode_1_234_reverse.Equals(obj.rcin_mode_1_234_reverse) &&
                rcin_mode_234_reverse.Equals(obj.rcin_mode_234_reverse) &&
                rcin_gain_aileron_reverse.Equals(obj.rcin_gain_aileron_reverse) &&
                rcin_gain_elevator_reverse.Equals(obj.rcin_gain_elevator_reverse) &&
                rcin_gain_rudder_reverse.Equals(obj.rcin_gain_rudder_reverse) &&
                rcin_flaps_reverse.Equals(obj.rcin_flaps_reverse) &&
                rcin_dflaps_reverse.Equals(obj.rcin_dflaps_reverse) &&
                rcin_trimflight_reverse.Equals(obj.rcin_trimflight_reverse) &&
                rcin_trim_aileron_reverse.Equals(obj.rcin_trim_aileron_reverse) &&
                rcin_trim_elevator_reverse.Equals(obj.rcin_trim_elevator_reverse) &&
                rcin_trim_rudder_reverse.Equals(obj.rcin_trim_rudder_reverse) &&
                rcin_startup_delay.Equals(obj.rcin_startup_delay) &&
                rcin_allow_trim_with_modeswitch.Equals(obj.rcin_allow_trim_with_modeswitch) &&
                rcin_channelmapping.Equals(obj.rcin_channelmapping) &&
                rcin_modeswitch_delay_untilnewswitch.Equals(obj.rcin_modeswitch_delay_untilnewswitch) &&
                rcin_deadband.Equals(obj.rcin_deadband) &&
                is_default.Equals(obj.is_default) &&
                modeselect_on_error.Equals(obj.modeselect_on_error) &&
                modeselect_on_i2c_error.Equals(obj.modeselect_on_i2c_error) &&
                rcout_differentiation.Equals(obj.rcout_differentiation) &&
                rcout_mix_aileron.Equals(obj.rcout_mix_aileron) &&
                rcout_mix_elevator.Equals(obj.rcout_mix_elevator) &&
                rcout_mix_rudder.Equals(obj.rcout_mix_rudder) &&
                rcout_mix_elevator_on_aileron.Equals(obj.rcout_mix_elevator_on_aileron) &&
                rcout_aileron_flaps_mode.Equals(obj.rcout_aileron_flaps_mode) &&
                rcout_aileron_flaps_speed.Equals(obj.rcout_aileron_flaps_speed) &&
                rcout_aileron_flaps.Equals(obj.rcout_aileron_flaps) &&
                rcout_dflaps_mode.Equals(obj.rcout_dflaps_mode) &&
                rcout_dflaps_speed.Equals(obj.rcout_dflaps_speed) &&
                rcout_dflaps.Equals(obj.rcout_dflaps) &&
                rcout_dedicatedflaps_aileronmix.Equals(obj.rcout_dedicatedflaps_aileronmix) &&
                rcout_throttle_min.Equals(obj.rcout_throttle_min) &&
                rcout_throttle_max.Equals(obj.rcout_throttle_max) &&
                sensor_orientation.Equals(obj.sensor_orientation) &&
                sensor_deadband.Equals(obj.sensor_deadband) &&
                sensor_lowpass.Equals(obj.sensor_lowpass) &&
                sensor_aileron_invert.Equals(obj.sensor_aileron_invert) &&
                sensor_elevator_invert.Equals(obj.sensor_elevator_invert) &&
                sensor_rudder_invert.Equals(obj.sensor_rudder_invert) &&
                acc_0_null.Equals(obj.acc_0_null) &&
                acc_1_null.Equals(obj.acc_1_null) &&
                acc_2_null.Equals(obj.acc_2_null) &&
                rcout_mix_flaps_on_elevator.Equals(obj.rcout_mix_flaps_on_elevator) &&
                rcout_mix_dflaps_on_elevator.Equals(obj.rcout_mix_dflaps_on_elevator) &&
                telemetry_type.Equals(obj.telemetry_type) &&
                telemetry_addr_voltage1.Equals(obj.telemetry_addr_voltage1) &&
                telemetry_addr_voltage2.Equals(obj.telemetry_addr_voltage2) &&
                telemetry_addr_state.Equals(obj.telemetry_addr_state) &&
                telemetry_addr_mode.Equals(obj.telemetry_addr_mode) &&
                telemetry_addr_gain_aileron.Equals(obj.telemetry_addr_gain_aileron) &&
                telemetry_addr_gain_elevator.Equals(obj.telemetry_addr_gain_elevator) &&
                telemetry_addr_gain_rudder.Equals(obj.telemetry_addr_gain_rudder);
        }
    }
}
