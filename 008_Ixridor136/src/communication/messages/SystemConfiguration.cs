/*
 * Holds one complete configuration record as plain public fields and converts it to and from a
 * fixed 403-byte layout. fromBuffer moves a read position through the bytes in field order. It
 * decodes each scalar with NumberConvert at a set width and signedness, and hands each nested
 * ChannelMapping, ServoConfiguration and FlapsConfiguration block its own slice. getBuffer appends
 * the same fields in the same order. The byte-array constructor checks the length and then calls
 * fromBuffer, the copy constructor builds independent nested instances, and Equals compares field
 * by field. The field order in fromBuffer, getBuffer, Equals and the copy constructor must stay
 * the same, or the layout and comparisons stop lining up.
 */
using System;
using System.Collections.Generic;
using System.Linq;

//
//  This file is auto-generated. Please don't modify it!
//

namespace Ixridor_1_3_6.communication.messages
{
    /// <summary>
    /// A mutable message object whose public fields callers read and write directly. Nothing here
    /// checks a value when a field is assigned, so a field's wire width only matters once getBuffer
    /// encodes it. Scalars start at zero, version starts at VERSION, and the nested blocks are
    /// allocated up front so that decoding can fill them in place.
    /// </summary>
    public class SystemConfiguration
    {
        /// <summary>
        /// Byte codes kept with the message type. getBuffer never writes them, so they lie outside
        /// the 403-byte layout. They are static and not readonly, so an assignment to one of them
        /// is seen by every user of the class.
        /// </summary>
        public static byte GETCONFIG = 11;
        public static byte SETCONFIG = 12;
        public static byte SAVECONFIG = 13;
        public static byte RESETCONFIG = 14;

        /// <summary>
        /// The layout number that the field initialiser below copies into each new instance.
        /// fromBuffer overwrites version with whatever the first two bytes decode to and never
        /// compares it with this constant. A caller that wants to reject other layouts has to test
        /// version after decoding.
        /// </summary>
        public static int VERSION = 19;
        /// <summary>
        /// Set at construction. The default constructor keeps this value, the copy constructor
        /// replaces it with the source's value, and fromBuffer replaces it with the decoded one.
        /// </summary>
        public int version = VERSION;
        /// <summary>
        /// From here on, every setting is stored as int, whatever its size on the wire. Each
        /// field's width and signedness are chosen only by the matching NumberConvert calls in
        /// fromBuffer and getBuffer, not by the declared type.
        /// </summary>
        public int wingtype;
        public int is_default;
        public int modeselect_on_error;
        public int modeselect_on_i2c_error;
        /// <summary>
        /// One of the few rcin_ values decoded with getInt8 and encoded with toBufferInt8 rather
        /// than the unsigned pair. Changing one side without the other would change how its bytes
        /// are read back.
        /// </summary>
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
        public int rcin_trimflight_reverse;
        public int rcin_trim_aileron_reverse;
        public int rcin_trim_elevator_reverse;
        public int rcin_trim_rudder_reverse;
        public int rcin_flapsphase_switch_reverse;
        public int rcin_flapsphase_switch1234_reverse;
        public int rcin_flaps_proportional_inner_reverse;
        public int rcin_flaps_proportional_outer_reverse;
        public int rcin_startup_delay;
        public int rcin_allow_trim_with_modeswitch;
        public int rcin_allow_trim_with_modeswitch_trimmed_axes;
        /// <summary>
        /// A nested block with its own layout. With position 0 it is decoded at byte offset 27:
        /// version takes 2 bytes and the 25 one-byte settings before it take 25. It is allocated
        /// here so that fromBuffer can call into it without a null check.
        /// </summary>
        public ChannelMapping rcin_channelmapping = new ChannelMapping();
        /// <summary>
        /// Two single bytes follow the channel mapping, so from the start of the message rcout[0]
        /// begins at 29 + ChannelMapping.getSize().
        /// </summary>
        public int rcin_modeswitch_delay_untilnewswitch;
        public int rcin_deadband;
        /// <summary>
        /// Sixteen servo blocks laid out back to back. The count is also fixed by the sixteen
        /// explicit element reads and writes in fromBuffer, getBuffer, Equals and the copy
        /// constructor, so it cannot change here alone.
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
        /// Decoded as unsigned 16-bit, 2 bytes each, directly after the sixteenth servo block.
        /// </summary>
        public int rcout_throttle_min;
        public int rcout_throttle_max;
        public int sensor_orientation;
        public int sensor_deadband;
        public int sensor_lowpass;
        public int sensor_aileron_invert;
        public int sensor_elevator_invert;
        public int sensor_rudder_invert;
        /// <summary>
        /// The three acc_ values are signed 16-bit, 6 bytes together, so negative values survive a
        /// decode and re-encode.
        /// </summary>
        public int acc_0_null;
        public int acc_1_null;
        public int acc_2_null;
        /// <summary>
        /// Signed byte fields: fromBuffer uses getInt8 and getBuffer uses toBufferInt8, so these
        /// mix and differentiation settings keep their sign on the wire.
        /// </summary>
        public int rcout_mix_aileron;
        public int rcout_mix_elevator;
        public int rcout_mix_rudder;
        public int rcout_differentiation;
        public int rcout_differentiation_spoiler_suppression;
        public int rcout_snapflap_function;
        public int rcout_snapflap_aileron_up;
        public int rcout_snapflap_aileron_down;
        /// <summary>
        /// Eight consecutive one-byte settings, from telemetry_type through
        /// telemetry_addr_gain_rudder.
        /// </summary>
        public int telemetry_type;
        public int telemetry_addr_voltage1;
        public int telemetry_addr_voltage2;
        public int telemetry_addr_state;
        public int telemetry_addr_mode;
        public int telemetry_addr_gain_aileron;
        public int telemetry_addr_gain_elevator;
        public int telemetry_addr_gain_rudder;
        public int flaps_phase_switch;
        public int flaps_speed;
        public int flaps_elevatormix_up;
        public int flaps_elevatormix_down;
        public int spoiler_speed;
        public int spoiler_elevatormix_half;
        public int spoiler_elevatormix;
        public int airbrake_speed;
        public int airbrake_elevatormix;
        /// <summary>
        /// The inner and middle groups share one 10-byte pattern: two proportional values, a
        /// spoiler value, an aileron mix, a 2-byte signed offset, a differentiation, its
        /// suppression, and two snapflap values. The outer group has only the proportional, spoiler
        /// and offset parts, 5 bytes in all.
        /// </summary>
        public int flaps_proportional_inner_up;
        public int flaps_proportional_inner_down;
        public int spoiler_proportional_inner;
        public int flaps_aileronmix_inner;
        public int flaps_offset_inner;
        public int flaps_differentiation_inner;
        public int flaps_differentiation_spoiler_suppression_inner;
        public int flaps_snapflap_inner_up;
        public int flaps_snapflap_inner_down;
        public int flaps_proportional_middle_up;
        public int flaps_proportional_middle_down;
        public int spoiler_proportional_middle;
        public int flaps_aileronmix_middle;
        public int flaps_offset_middle;
        public int flaps_differentiation_middle;
        public int flaps_differentiation_spoiler_suppression_middle;
        public int flaps_snapflap_middle_up;
        public int flaps_snapflap_middle_down;
        public int flaps_proportional_outer_up;
        public int flaps_proportional_outer_down;
        public int spoiler_proportional_outer;
        public int flaps_offset_outer;
        /// <summary>
        /// Four flap phase blocks placed after flaps_offset_outer. As with rcout, the count is tied
        /// to the four explicit reads, writes, copies and comparisons further down.
        /// </summary>
        public FlapsConfiguration[] flaps_phase = new FlapsConfiguration[]
        {
            new FlapsConfiguration(),
            new FlapsConfiguration(),
            new FlapsConfiguration(),
            new FlapsConfiguration()
        };
        /// <summary>
        /// The tail after the flap phases is 16 bytes: two 2-byte throttle limits, a signed byte
        /// mix, a one-byte address, a 2-byte maximum and four 2-byte voltage thresholds.
        /// </summary>
        public int throttle_minimum;
        public int throttle_maximum;
        public int throttle_elevatormix;
        public int speedsensor_addr;
        public int speedsensor_maxspeed;
        /// <summary>
        /// The four voltage thresholds are unsigned 16-bit and make up the last 8 bytes of the 403.
        /// </summary>
        public int voltage_alarm1_on;
        public int voltage_alarm1_off;
        public int voltage_alarm2_on;
        public int voltage_alarm2_off;

        /// <summary>
        /// Leaves every field at its initialiser: zero for scalars, VERSION for version, and fresh
        /// nested objects. This is the state that fromBuffer expects to fill.
        /// </summary>
        public SystemConfiguration()
        {

        }

        /// <summary>
        /// Decodes a buffer that must hold exactly one message starting at index 0. Unlike
        /// fromBuffer, it rejects larger buffers as well. A null buffer throws
        /// NullReferenceException at the Length check, before any field is set.
        /// </summary>
        public SystemConfiguration(byte[] buffer)
        {
            // The test is exact equality, so a 404-byte buffer fails here even though fromBuffer
            // alone would accept it and read only the first 403 bytes.
            if(buffer.Length != getSize())	// check to make sure we got a complete message, otherwise decoding will fail with index out of bounds
            {
                throw new System.Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            // Calls fromBuffer at position 0. The exact length check above already guarantees that
            // fromBuffer's own size check passes.
            fromBuffer(buffer);
        }

        /// <summary>
        /// Copy constructor. Scalars are copied by value and every nested block is rebuilt through
        /// its own copy constructor, so the arrays and elements are not shared with obj and later
        /// edits on one side do not reach the other. obj.version is copied as it is, not reset to
        /// VERSION. A null obj, or a source array shorter than 16 or 4 elements, throws before the
        /// copy completes.
        /// </summary>
        public SystemConfiguration(SystemConfiguration obj)
        {
            version = obj.version;
            wingtype = obj.wingtype;
            is_default = obj.is_default;
            modeselect_on_error = obj.modeselect_on_error;
            modeselect_on_i2c_error = obj.modeselect_on_i2c_error;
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
            rcin_trimflight_reverse = obj.rcin_trimflight_reverse;
            rcin_trim_aileron_reverse = obj.rcin_trim_aileron_reverse;
            rcin_trim_elevator_reverse = obj.rcin_trim_elevator_reverse;
            rcin_trim_rudder_reverse = obj.rcin_trim_rudder_reverse;
            rcin_flapsphase_switch_reverse = obj.rcin_flapsphase_switch_reverse;
            rcin_flapsphase_switch1234_reverse = obj.rcin_flapsphase_switch1234_reverse;
            rcin_flaps_proportional_inner_reverse = obj.rcin_flaps_proportional_inner_reverse;
            rcin_flaps_proportional_outer_reverse = obj.rcin_flaps_proportional_outer_reverse;
            rcin_startup_delay = obj.rcin_startup_delay;
            rcin_allow_trim_with_modeswitch = obj.rcin_allow_trim_with_modeswitch;
            rcin_allow_trim_with_modeswitch_trimmed_axes = obj.rcin_allow_trim_with_modeswitch_trimmed_axes;
            // Building a new ChannelMapping from the source, instead of copying the reference,
            // keeps the two configurations from sharing one mapping object.
            rcin_channelmapping = new ChannelMapping(obj.rcin_channelmapping);
            rcin_modeswitch_delay_untilnewswitch = obj.rcin_modeswitch_delay_untilnewswitch;
            rcin_deadband = obj.rcin_deadband;
            // Replaces the array made by the field initialiser. Each of the 16 slots is filled
            // from the matching source slot, in index order.
            rcout = new ServoConfiguration[16];
            rcout[0] = new ServoConfiguration(obj.rcout[0]);
            rcout[1] = new ServoConfiguration(obj.rcout[1]);
            rcout[2] = new ServoConfiguration(obj.rcout[2]);
            rcout[3] = new ServoConfiguration(obj.rcout[3]);
            rcout[4] = new ServoConfiguration(obj.rcout[4]);
            rcout[5] = new ServoConfiguration(obj.rcout[5]);
            rcout[6] = new ServoConfiguration(obj.rcout[6]);
            rcout[7] = new ServoConfiguration(obj.rcout[7]);
            rcout[8] = new ServoConfiguration(obj.rcout[8]);
            rcout[9] = new ServoConfiguration(obj.rcout[9]);
            rcout[10] = new ServoConfiguration(obj.rcout[10]);
            rcout[11] = new ServoConfiguration(obj.rcout[11]);
            rcout[12] = new ServoConfiguration(obj.rcout[12]);
            rcout[13] = new ServoConfiguration(obj.rcout[13]);
            rcout[14] = new ServoConfiguration(obj.rcout[14]);
            rcout[15] = new ServoConfiguration(obj.rcout[15]);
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
            rcout_mix_aileron = obj.rcout_mix_aileron;
            rcout_mix_elevator = obj.rcout_mix_elevator;
            rcout_mix_rudder = obj.rcout_mix_rudder;
            rcout_differentiation = obj.rcout_differentiation;
            rcout_differentiation_spoiler_suppression = obj.rcout_differentiation_spoiler_suppression;
            rcout_snapflap_function = obj.rcout_snapflap_function;
            rcout_snapflap_aileron_up = obj.rcout_snapflap_aileron_up;
            rcout_snapflap_aileron_down = obj.rcout_snapflap_aileron_down;
            telemetry_type = obj.telemetry_type;
            telemetry_addr_voltage1 = obj.telemetry_addr_voltage1;
            telemetry_addr_voltage2 = obj.telemetry_addr_voltage2;
            telemetry_addr_state = obj.telemetry_addr_state;
            telemetry_addr_mode = obj.telemetry_addr_mode;
            telemetry_addr_gain_aileron = obj.telemetry_addr_gain_aileron;
            telemetry_addr_gain_elevator = obj.telemetry_addr_gain_elevator;
            telemetry_addr_gain_rudder = obj.telemetry_addr_gain_rudder;
            flaps_phase_switch = obj.flaps_phase_switch;
            flaps_speed = obj.flaps_speed;
            flaps_elevatormix_up = obj.flaps_elevatormix_up;
            flaps_elevatormix_down = obj.flaps_elevatormix_down;
            spoiler_speed = obj.spoiler_speed;
            spoiler_elevatormix_half = obj.spoiler_elevatormix_half;
            spoiler_elevatormix = obj.spoiler_elevatormix;
            airbrake_speed = obj.airbrake_speed;
            airbrake_elevatormix = obj.airbrake_elevatormix;
            flaps_proportional_inner_up = obj.flaps_proportional_inner_up;
            flaps_proportional_inner_down = obj.flaps_proportional_inner_down;
            spoiler_proportional_inner = obj.spoiler_proportional_inner;
            flaps_aileronmix_inner = obj.flaps_aileronmix_inner;
            flaps_offset_inner = obj.flaps_offset_inner;
            flaps_differentiation_inner = obj.flaps_differentiation_inner;
            flaps_differentiation_spoiler_suppression_inner = obj.flaps_differentiation_spoiler_suppression_inner;
            flaps_snapflap_inner_up = obj.flaps_snapflap_inner_up;
            flaps_snapflap_inner_down = obj.flaps_snapflap_inner_down;
            flaps_proportional_middle_up = obj.flaps_proportional_middle_up;
            flaps_proportional_middle_down = obj.flaps_proportional_middle_down;
            spoiler_proportional_middle = obj.spoiler_proportional_middle;
            flaps_aileronmix_middle = obj.flaps_aileronmix_middle;
            flaps_offset_middle = obj.flaps_offset_middle;
            flaps_differentiation_middle = obj.flaps_differentiation_middle;
            flaps_differentiation_spoiler_suppression_middle = obj.flaps_differentiation_spoiler_suppression_middle;
            flaps_snapflap_middle_up = obj.flaps_snapflap_middle_up;
            flaps_snapflap_middle_down = obj.flaps_snapflap_middle_down;
            flaps_proportional_outer_up = obj.flaps_proportional_outer_up;
            flaps_proportional_outer_down = obj.flaps_proportional_outer_down;
            spoiler_proportional_outer = obj.spoiler_proportional_outer;
            flaps_offset_outer = obj.flaps_offset_outer;
            // The same pattern for the four flap phases: a new array, then one new element per
            // source element.
            flaps_phase = new FlapsConfiguration[4];
            flaps_phase[0] = new FlapsConfiguration(obj.flaps_phase[0]);
            flaps_phase[1] = new FlapsConfiguration(obj.flaps_phase[1]);
            flaps_phase[2] = new FlapsConfiguration(obj.flaps_phase[2]);
            flaps_phase[3] = new FlapsConfiguration(obj.flaps_phase[3]);
            throttle_minimum = obj.throttle_minimum;
            throttle_maximum = obj.throttle_maximum;
            throttle_elevatormix = obj.throttle_elevatormix;
            speedsensor_addr = obj.speedsensor_addr;
            speedsensor_maxspeed = obj.speedsensor_maxspeed;
            voltage_alarm1_on = obj.voltage_alarm1_on;
            voltage_alarm1_off = obj.voltage_alarm1_off;
            voltage_alarm2_on = obj.voltage_alarm2_on;
            voltage_alarm2_off = obj.voltage_alarm2_off;
        }

        /// <summary>
        /// The fixed encoded length. The scalar widths read in fromBuffer add up to 112 bytes: 27
        /// before the channel mapping, 2 after it, 67 between the servos and the flap phases, and
        /// 16 at the end. So ChannelMapping.getSize() + 16 × ServoConfiguration.getSize() + 4 ×
        /// FlapsConfiguration.getSize() must equal 291. Changing any field width or nested size
        /// means updating this constant to match.
        /// </summary>
        public static int getSize()
        {
            return 403;
        }

        /// <summary>
        /// Decodes getSize() bytes starting at position into this existing instance, refilling
        /// nested objects rather than replacing them. position is a local copy of the argument, so
        /// the caller's value does not move; to read several messages from one buffer, the caller
        /// adds getSize() itself. Example: with a 500-byte buffer, position 97 passes because 97 +
        /// 403 = 500, while 98 throws.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position = 0)
        {
            // Only an overrun past the end is tested. A negative position is not rejected by this
            // check.
            if(position + getSize() > buffer.Length)	// check to make sure we got a complete message, otherwise decoding will fail with index out of bounds
            {
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            // Each read is followed by an advance equal to that field's width, so position always
            // points at the next field. A wrong width at any step shifts every later field.
            // version occupies the first two bytes at position, and wingtype takes the byte after
            // them.
            version = NumberConvert.getUInt16(buffer, position);
            position += 2;
            wingtype = NumberConvert.getUInt8(buffer, position);
            position += 1;
            is_default = NumberConvert.getUInt8(buffer, position);
            position += 1;
            modeselect_on_error = NumberConvert.getUInt8(buffer, position);
            position += 1;
            modeselect_on_i2c_error = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // Read as signed 8-bit, to match toBufferInt8 in getBuffer. The other rcin_ settings
            // around it are unsigned.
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
            rcin_trimflight_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_trim_aileron_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_trim_elevator_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_trim_rudder_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_flapsphase_switch_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_flapsphase_switch1234_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_flaps_proportional_inner_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_flaps_proportional_outer_reverse = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_startup_delay = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_allow_trim_with_modeswitch = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_allow_trim_with_modeswitch_trimmed_axes = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // The nested decoder gets the current offset, and this method then steps by
            // ChannelMapping.getSize(). The child must therefore consume exactly that many bytes.
            // With position 0 it starts at byte 27.
            rcin_channelmapping.fromBuffer(buffer, position);
            position += ChannelMapping.getSize();
            rcin_modeswitch_delay_untilnewswitch = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcin_deadband = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // With position 0, the servo blocks start at 29 + ChannelMapping.getSize() and are all
            // the same size, so rcout[k] begins k × ServoConfiguration.getSize() bytes after
            // rcout[0].
            rcout[0].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[1].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[2].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[3].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[4].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[5].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[6].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[7].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[8].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[9].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[10].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[11].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[12].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[13].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[14].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            rcout[15].fromBuffer(buffer, position);
            position += ServoConfiguration.getSize();
            // Back to scalars after the sixteenth servo block. sensor_deadband, two reads down, is
            // 2 bytes wide although the fields around it are single bytes.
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
            // Signed 16-bit reads, 2 bytes each, for the three acc_ values.
            acc_0_null = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc_1_null = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc_2_null = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcout_mix_aileron = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_mix_elevator = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_mix_rudder = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_differentiation = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_differentiation_spoiler_suppression = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcout_snapflap_function = NumberConvert.getUInt8(buffer, position);
            position += 1;
            rcout_snapflap_aileron_up = NumberConvert.getInt8(buffer, position);
            position += 1;
            rcout_snapflap_aileron_down = NumberConvert.getInt8(buffer, position);
            position += 1;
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
            position += 1;
            flaps_phase_switch = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flaps_speed = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flaps_elevatormix_up = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_elevatormix_down = NumberConvert.getInt8(buffer, position);
            position += 1;
            spoiler_speed = NumberConvert.getUInt8(buffer, position);
            position += 1;
            spoiler_elevatormix_half = NumberConvert.getInt8(buffer, position);
            position += 1;
            spoiler_elevatormix = NumberConvert.getInt8(buffer, position);
            position += 1;
            airbrake_speed = NumberConvert.getUInt8(buffer, position);
            position += 1;
            airbrake_elevatormix = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_proportional_inner_up = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_proportional_inner_down = NumberConvert.getInt8(buffer, position);
            position += 1;
            spoiler_proportional_inner = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_aileronmix_inner = NumberConvert.getInt8(buffer, position);
            position += 1;
            // flaps_offset_inner is 2 bytes wide and signed, the only wide value in the inner
            // group, so the advance here is 2 and not 1. The middle and outer offsets follow the
            // same rule.
            flaps_offset_inner = NumberConvert.getInt16(buffer, position);
            position += 2;
            flaps_differentiation_inner = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_differentiation_spoiler_suppression_inner = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flaps_snapflap_inner_up = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_snapflap_inner_down = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_proportional_middle_up = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_proportional_middle_down = NumberConvert.getInt8(buffer, position);
            position += 1;
            spoiler_proportional_middle = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_aileronmix_middle = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_offset_middle = NumberConvert.getInt16(buffer, position);
            position += 2;
            flaps_differentiation_middle = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_differentiation_spoiler_suppression_middle = NumberConvert.getUInt8(buffer, position);
            position += 1;
            flaps_snapflap_middle_up = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_snapflap_middle_down = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_proportional_outer_up = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_proportional_outer_down = NumberConvert.getInt8(buffer, position);
            position += 1;
            spoiler_proportional_outer = NumberConvert.getInt8(buffer, position);
            position += 1;
            flaps_offset_outer = NumberConvert.getInt16(buffer, position);
            position += 2;
            // With position 0, the flap phase blocks start at 29 + ChannelMapping.getSize() + 16 ×
            // ServoConfiguration.getSize() + 67 and are laid out back to back.
            flaps_phase[0].fromBuffer(buffer, position);
            position += FlapsConfiguration.getSize();
            flaps_phase[1].fromBuffer(buffer, position);
            position += FlapsConfiguration.getSize();
            flaps_phase[2].fromBuffer(buffer, position);
            position += FlapsConfiguration.getSize();
            flaps_phase[3].fromBuffer(buffer, position);
            position += FlapsConfiguration.getSize();
            // The final 16 bytes. After the last advance, position equals the start plus getSize()
            // whenever the nested sizes add up as described at getSize.
            throttle_minimum = NumberConvert.getUInt16(buffer, position);
            position += 2;
            throttle_maximum = NumberConvert.getUInt16(buffer, position);
            position += 2;
            // throttle_elevatormix is the one signed value in the tail.
            throttle_elevatormix = NumberConvert.getInt8(buffer, position);
            position += 1;
            speedsensor_addr = NumberConvert.getUInt8(buffer, position);
            position += 1;
            speedsensor_maxspeed = NumberConvert.getUInt16(buffer, position);
            position += 2;
            voltage_alarm1_on = NumberConvert.getUInt16(buffer, position);
            position += 2;
            voltage_alarm1_off = NumberConvert.getUInt16(buffer, position);
            position += 2;
            voltage_alarm2_on = NumberConvert.getUInt16(buffer, position);
            position += 2;
            voltage_alarm2_off = NumberConvert.getUInt16(buffer, position);
            position += 2;
        }

        /// <summary>
        /// Builds the encoded form by appending each field in the order, width and signedness that
        /// fromBuffer reads, so the result can be fed back to the byte-array constructor. The List
        /// grows as pieces are added, and ToArray returns a new array that callers may keep or
        /// change without affecting this instance. The length is not checked against getSize(); the
        /// byte-array constructor accepts the result only if it comes to exactly 403 bytes.
        /// </summary>
        public byte[] getBuffer()
        {
            List<Byte> buffer = new List<Byte>();
            // version is written from the instance field, so a configuration decoded with another
            // layout number is re-encoded with that number, not with VERSION.
            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(NumberConvert.toBufferUInt8(wingtype));
            buffer.AddRange(NumberConvert.toBufferUInt8(is_default));
            buffer.AddRange(NumberConvert.toBufferUInt8(modeselect_on_error));
            buffer.AddRange(NumberConvert.toBufferUInt8(modeselect_on_i2c_error));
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
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_trimflight_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_trim_aileron_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_trim_elevator_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_trim_rudder_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_flapsphase_switch_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_flapsphase_switch1234_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_flaps_proportional_inner_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_flaps_proportional_outer_reverse));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_startup_delay));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_allow_trim_with_modeswitch));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_allow_trim_with_modeswitch_trimmed_axes));
            // Nested blocks contribute whatever their own getBuffer returns. That length must
            // equal their getSize() for the later fields to land at the offsets fromBuffer
            // expects.
            buffer.AddRange(rcin_channelmapping.getBuffer());
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_modeswitch_delay_untilnewswitch));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcin_deadband));
            // Servo blocks are appended in index order 0 to 15, matching the sequential reads in
            // fromBuffer.
            buffer.AddRange(rcout[0].getBuffer());
            buffer.AddRange(rcout[1].getBuffer());
            buffer.AddRange(rcout[2].getBuffer());
            buffer.AddRange(rcout[3].getBuffer());
            buffer.AddRange(rcout[4].getBuffer());
            buffer.AddRange(rcout[5].getBuffer());
            buffer.AddRange(rcout[6].getBuffer());
            buffer.AddRange(rcout[7].getBuffer());
            buffer.AddRange(rcout[8].getBuffer());
            buffer.AddRange(rcout[9].getBuffer());
            buffer.AddRange(rcout[10].getBuffer());
            buffer.AddRange(rcout[11].getBuffer());
            buffer.AddRange(rcout[12].getBuffer());
            buffer.AddRange(rcout[13].getBuffer());
            buffer.AddRange(rcout[14].getBuffer());
            buffer.AddRange(rcout[15].getBuffer());
            // The throttle limits are written as unsigned 16-bit, pairing with the getUInt16 reads
            // just after the servo blocks.
            buffer.AddRange(NumberConvert.toBufferUInt16(rcout_throttle_min));
            buffer.AddRange(NumberConvert.toBufferUInt16(rcout_throttle_max));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_orientation));
            buffer.AddRange(NumberConvert.toBufferUInt16(sensor_deadband));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_lowpass));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_aileron_invert));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_elevator_invert));
            buffer.AddRange(NumberConvert.toBufferUInt8(sensor_rudder_invert));
            // Signed 16-bit writers pair with the getInt16 reads for the acc_ values.
            buffer.AddRange(NumberConvert.toBufferInt16(acc_0_null));
            buffer.AddRange(NumberConvert.toBufferInt16(acc_1_null));
            buffer.AddRange(NumberConvert.toBufferInt16(acc_2_null));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_aileron));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_elevator));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_mix_rudder));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_differentiation));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcout_differentiation_spoiler_suppression));
            buffer.AddRange(NumberConvert.toBufferUInt8(rcout_snapflap_function));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_snapflap_aileron_up));
            buffer.AddRange(NumberConvert.toBufferInt8(rcout_snapflap_aileron_down));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_type));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_voltage1));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_voltage2));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_state));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_mode));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_gain_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_gain_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(telemetry_addr_gain_rudder));
            buffer.AddRange(NumberConvert.toBufferUInt8(flaps_phase_switch));
            buffer.AddRange(NumberConvert.toBufferUInt8(flaps_speed));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_elevatormix_up));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_elevatormix_down));
            buffer.AddRange(NumberConvert.toBufferUInt8(spoiler_speed));
            buffer.AddRange(NumberConvert.toBufferInt8(spoiler_elevatormix_half));
            buffer.AddRange(NumberConvert.toBufferInt8(spoiler_elevatormix));
            buffer.AddRange(NumberConvert.toBufferUInt8(airbrake_speed));
            buffer.AddRange(NumberConvert.toBufferInt8(airbrake_elevatormix));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_proportional_inner_up));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_proportional_inner_down));
            buffer.AddRange(NumberConvert.toBufferInt8(spoiler_proportional_inner));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_aileronmix_inner));
            // The 2-byte signed writer keeps flaps_offset_inner in step with its 2-byte read. The
            // middle and outer offsets below do the same.
            buffer.AddRange(NumberConvert.toBufferInt16(flaps_offset_inner));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_differentiation_inner));
            buffer.AddRange(NumberConvert.toBufferUInt8(flaps_differentiation_spoiler_suppression_inner));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_snapflap_inner_up));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_snapflap_inner_down));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_proportional_middle_up));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_proportional_middle_down));
            buffer.AddRange(NumberConvert.toBufferInt8(spoiler_proportional_middle));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_aileronmix_middle));
            buffer.AddRange(NumberConvert.toBufferInt16(flaps_offset_middle));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_differentiation_middle));
            buffer.AddRange(NumberConvert.toBufferUInt8(flaps_differentiation_spoiler_suppression_middle));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_snapflap_middle_up));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_snapflap_middle_down));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_proportional_outer_up));
            buffer.AddRange(NumberConvert.toBufferInt8(flaps_proportional_outer_down));
            buffer.AddRange(NumberConvert.toBufferInt8(spoiler_proportional_outer));
            buffer.AddRange(NumberConvert.toBufferInt16(flaps_offset_outer));
            // The four flap phase blocks in index order, then the 16-byte tail.
            buffer.AddRange(flaps_phase[0].getBuffer());
            buffer.AddRange(flaps_phase[1].getBuffer());
            buffer.AddRange(flaps_phase[2].getBuffer());
            buffer.AddRange(flaps_phase[3].getBuffer());
            // The tail fields follow the flap phases in exactly the order fromBuffer reads them.
            buffer.AddRange(NumberConvert.toBufferUInt16(throttle_minimum));
            buffer.AddRange(NumberConvert.toBufferUInt16(throttle_maximum));
            buffer.AddRange(NumberConvert.toBufferInt8(throttle_elevatormix));
            buffer.AddRange(NumberConvert.toBufferUInt8(speedsensor_addr));
            buffer.AddRange(NumberConvert.toBufferUInt16(speedsensor_maxspeed));
            buffer.AddRange(NumberConvert.toBufferUInt16(voltage_alarm1_on));
            buffer.AddRange(NumberConvert.toBufferUInt16(voltage_alarm1_off));
            buffer.AddRange(NumberConvert.toBufferUInt16(voltage_alarm2_on));
            buffer.AddRange(NumberConvert.toBufferUInt16(voltage_alarm2_off));
            return buffer.ToArray();
        }

        /// <summary>
        /// Compares every field and nested block in layout order, joined with &amp;&amp;, so the
        /// first mismatch ends the check. Nested blocks are compared through their own Equals, so
        /// the result depends on how those types define equality. This overload takes
        /// SystemConfiguration, not object. A null obj throws NullReferenceException at the first
        /// access to obj.version.
        /// </summary>
        public bool Equals(SystemConfiguration obj)
        {
            // version is part of the comparison, so two configurations that are otherwise
            // identical but carry different layout numbers are unequal.
            if (version.Equals(obj.version) &&
                wingtype.Equals(obj.wingtype) &&
                is_default.Equals(obj.is_default) &&
                modeselect_on_error.Equals(obj.modeselect_on_error) &&
                modeselect_on_i2c_error.Equals(obj.modeselect_on_i2c_error) &&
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
                rcin_trimflight_reverse.Equals(obj.rcin_trimflight_reverse) &&
                rcin_trim_aileron_reverse.Equals(obj.rcin_trim_aileron_reverse) &&
                rcin_trim_elevator_reverse.Equals(obj.rcin_trim_elevator_reverse) &&
                rcin_trim_rudder_reverse.Equals(obj.rcin_trim_rudder_reverse) &&
                rcin_flapsphase_switch_reverse.Equals(obj.rcin_flapsphase_switch_reverse) &&
                rcin_flapsphase_switch1234_reverse.Equals(obj.rcin_flapsphase_switch1234_reverse) &&
                rcin_flaps_proportional_inner_reverse.Equals(obj.rcin_flaps_proportional_inner_reverse) &&
                rcin_flaps_proportional_outer_reverse.Equals(obj.rcin_flaps_proportional_outer_reverse) &&
                rcin_startup_delay.Equals(obj.rcin_startup_delay) &&
                rcin_allow_trim_with_modeswitch.Equals(obj.rcin_allow_trim_with_modeswitch) &&
                rcin_allow_trim_with_modeswitch_trimmed_axes.Equals(obj.rcin_allow_trim_with_modeswitch_trimmed_axes) &&
                rcin_channelmapping.Equals(obj.rcin_channelmapping) &&
                rcin_modeswitch_delay_untilnewswitch.Equals(obj.rcin_modeswitch_delay_untilnewswitch) &&
                rcin_deadband.Equals(obj.rcin_deadband) &&
                rcout[0].Equals(obj.rcout[0]) &&
                rcout[1].Equals(obj.rcout[1]) &&
                rcout[2].Equals(obj.rcout[2]) &&
                rcout[3].Equals(obj.rcout[3]) &&
                rcout[4].Equals(obj.rcout[4]) &&
                rcout[5].Equals(obj.rcout[5]) &&
                rcout[6].Equals(obj.rcout[6]) &&
                rcout[7].Equals(obj.rcout[7]) &&
                rcout[8].Equals(obj.rcout[8]) &&
                rcout[9].Equals(obj.rcout[9]) &&
                rcout[10].Equals(obj.rcout[10]) &&
                rcout[11].Equals(obj.rcout[11]) &&
                rcout[12].Equals(obj.rcout[12]) &&
                rcout[13].Equals(obj.rcout[13]) &&
                rcout[14].Equals(obj.rcout[14]) &&
                rcout[15].Equals(obj.rcout[15]) &&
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
                rcout_mix_aileron.Equals(obj.rcout_mix_aileron) &&
                rcout_mix_elevator.Equals(obj.rcout_mix_elevator) &&
                rcout_mix_rudder.Equals(obj.rcout_mix_rudder) &&
                rcout_differentiation.Equals(obj.rcout_differentiation) &&
                rcout_differentiation_spoiler_suppression.Equals(obj.rcout_differentiation_spoiler_suppression) &&
                rcout_snapflap_function.Equals(obj.rcout_snapflap_function) &&
                rcout_snapflap_aileron_up.Equals(obj.rcout_snapflap_aileron_up) &&
                rcout_snapflap_aileron_down.Equals(obj.rcout_snapflap_aileron_down) &&
                telemetry_type.Equals(obj.telemetry_type) &&
                telemetry_addr_voltage1.Equals(obj.telemetry_addr_voltage1) &&
                telemetry_addr_voltage2.Equals(obj.telemetry_addr_voltage2) &&
                telemetry_addr_state.Equals(obj.telemetry_addr_state) &&
                telemetry_addr_mode.Equals(obj.telemetry_addr_mode) &&
                telemetry_addr_gain_aileron.Equals(obj.telemetry_addr_gain_aileron) &&
                telemetry_addr_gain_elevator.Equals(obj.telemetry_addr_gain_elevator) &&
                telemetry_addr_gain_rudder.Equals(obj.telemetry_addr_gain_rudder) &&
                flaps_phase_switch.Equals(obj.flaps_phase_switch) &&
                flaps_speed.Equals(obj.flaps_speed) &&
                flaps_elevatormix_up.Equals(obj.flaps_elevatormix_up) &&
                flaps_elevatormix_down.Equals(obj.flaps_elevatormix_down) &&
                spoiler_speed.Equals(obj.spoiler_speed) &&
                spoiler_elevatormix_half.Equals(obj.spoiler_elevatormix_half) &&
                spoiler_elevatormix.Equals(obj.spoiler_elevatormix) &&
                airbrake_speed.Equals(obj.airbrake_speed) &&
                airbrake_elevatormix.Equals(obj.airbrake_elevatormix) &&
                flaps_proportional_inner_up.Equals(obj.flaps_proportional_inner_up) &&
                flaps_proportional_inner_down.Equals(obj.flaps_proportional_inner_down) &&
                spoiler_proportional_inner.Equals(obj.spoiler_proportional_inner) &&
                flaps_aileronmix_inner.Equals(obj.flaps_aileronmix_inner) &&
                flaps_offset_inner.Equals(obj.flaps_offset_inner) &&
                flaps_differentiation_inner.Equals(obj.flaps_differentiation_inner) &&
                flaps_differentiation_spoiler_suppression_inner.Equals(obj.flaps_differentiation_spoiler_suppression_inner) &&
                flaps_snapflap_inner_up.Equals(obj.flaps_snapflap_inner_up) &&
                flaps_snapflap_inner_down.Equals(obj.flaps_snapflap_inner_down) &&
                flaps_proportional_middle_up.Equals(obj.flaps_proportional_middle_up) &&
                flaps_proportional_middle_down.Equals(obj.flaps_proportional_middle_down) &&
                spoiler_proportional_middle.Equals(obj.spoiler_proportional_middle) &&
                flaps_aileronmix_middle.Equals(obj.flaps_aileronmix_middle) &&
                flaps_offset_middle.Equals(obj.flaps_offset_middle) &&
                flaps_differentiation_middle.Equals(obj.flaps_differentiation_middle) &&
                flaps_differentiation_spoiler_suppression_middle.Equals(obj.flaps_differentiation_spoiler_suppression_middle) &&
                flaps_snapflap_middle_up.Equals(obj.flaps_snapflap_middle_up) &&
                flaps_snapflap_middle_down.Equals(obj.flaps_snapflap_middle_down) &&
                flaps_proportional_outer_up.Equals(obj.flaps_proportional_outer_up) &&
                flaps_proportional_outer_down.Equals(obj.flaps_proportional_outer_down) &&
                spoiler_proportional_outer.Equals(obj.spoiler_proportional_outer) &&
                flaps_offset_outer.Equals(obj.flaps_offset_outer) &&
                flaps_phase[0].Equals(obj.flaps_phase[0]) &&
                flaps_phase[1].Equals(obj.flaps_phase[1]) &&
                flaps_phase[2].Equals(obj.flaps_phase[2]) &&
                flaps_phase[3].Equals(obj.flaps_phase[3]) &&
                throttle_minimum.Equals(obj.throttle_minimum) &&
                throttle_maximum.Equals(obj.throttle_maximum) &&
                throttle_elevatormix.Equals(obj.throttle_elevatormix) &&
                speedsensor_addr.Equals(obj.speedsensor_addr) &&
                speedsensor_maxspeed.Equals(obj.speedsensor_maxspeed) &&
                voltage_alarm1_on.Equals(obj.voltage_alarm1_on) &&
                voltage_alarm1_off.Equals(obj.voltage_alarm1_off) &&
                voltage_alarm2_on.Equals(obj.voltage_alarm2_on) &&
                voltage_alarm2_off.Equals(obj.voltage_alarm2_off)
            )
                return true;
            // Reached when any single comparison in the chain is false.
            return false;
        }
    }
}
