/*
 * Defines fixed-size byte messages for the communication layer, plus a table of named default
 * configuration values. Each message class keeps its fields as ints. fromBuffer reads them one
 * unsigned byte at a time through NumberConvert.getUInt8, and getBuffer writes them back in the
 * same order through NumberConvert.toBufferUInt8, so the field order in those two methods is the
 * byte layout. The byte-array constructor requires a buffer of exactly getSize() bytes, while
 * fromBuffer accepts a larger buffer and an offset, so a caller that advances the offset itself
 * can parse several messages from one buffer. ConfigurationDefaultValues builds one flat
 * dictionary on the first call to getDefaults, caches it in a static field, and returns it on
 * every later call; its dotted keys join a section prefix to the keys of a system table and four
 * mode tables.
 */
using System;
using System.Collections.Generic;


namespace Ixridor_1_3_6
{
    namespace communication
    {
        namespace messages
        {
/*##################################################################################################################*/


public class BootloaderFusesLockBitMessage
{
/// <summary>
/// Each of the seven fields holds one unsigned byte read by fromBuffer, kept in an int. In
/// declaration order they form the seven bytes of the message, from lockbits at the start offset to
/// signature3 at offset + 6. Nothing checks the range, so a value outside 0 to 255 set directly by
/// a caller reaches getBuffer unchanged, and its encoding is left to NumberConvert.toBufferUInt8.
/// </summary>
public int lockbits;
/// <summary>
/// Second byte of the layout, read from position + 1.
/// </summary>
public int fuse_low;
/// <summary>
/// Third byte, read from position + 2.
/// </summary>
public int fuse_high;
/// <summary>
/// Fourth byte, read from position + 3.
/// </summary>
public int fuse_ext;
/// <summary>
/// The three signature bytes occupy position + 4 to position + 6 and close the seven-byte layout.
/// </summary>
public int signature1;
public int signature2;
public int signature3;

/// <summary>
/// Leaves every field at 0; callers then set fields directly or call fromBuffer.
/// </summary>
public BootloaderFusesLockBitMessage()
{
}

/// <summary>
/// Parses a complete message from a buffer that holds nothing else, starting at index 0.
/// </summary>
public BootloaderFusesLockBitMessage(byte[] buffer)
{
    // Unlike fromBuffer, this requires an exact match. An 8-byte buffer is rejected here with a
    // plain Exception, even though fromBuffer(buffer, 0) would read its first 7 bytes and ignore
    // the last. A null buffer throws NullReferenceException when Length is read.
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    // Because the length has already matched, the bounds check inside fromBuffer always passes
    // from offset 0.
    fromBuffer(buffer, 0);
}

/// <summary>
/// Every field is a value-type int, so the copy shares no state with obj, and later changes to
/// either object leave the other unchanged. A null obj throws NullReferenceException at the first
/// field read.
/// </summary>
public BootloaderFusesLockBitMessage(BootloaderFusesLockBitMessage obj)
{
    lockbits = obj.lockbits;
    fuse_low = obj.fuse_low;
    fuse_high = obj.fuse_high;
    fuse_ext = obj.fuse_ext;
    signature1 = obj.signature1;
    signature2 = obj.signature2;
    signature3 = obj.signature3;
}

/// <summary>
/// A static byte held by the class but outside the field layout, so getSize, fromBuffer, getBuffer,
/// Equals and the copy constructor all ignore it. It is neither const nor readonly, so an
/// assignment anywhere is seen by every user in the process.
/// </summary>
public static byte GETFUSESLOCKBITS = 5;

/// <summary>
/// Static so that callers can learn the message length before any instance exists, for example to
/// size a read or step an offset. It must equal the number of one-byte fields read in fromBuffer.
/// Adding a field means changing this count, fromBuffer, getBuffer, Equals and the copy constructor
/// together.
/// </summary>
public static int getSize()
{
    return 7;
}

/// <summary>
/// Fills the fields from buffer starting at position and leaves every byte outside position to
/// position + 6 alone. position is passed by value, so the increments below never reach the caller,
/// who must add getSize() to the offset before parsing the next message.
/// </summary>
public void fromBuffer(byte[] buffer, int position)
{
    // The bounds check runs before any field is written, so a short buffer leaves the object
    // unchanged. Example: with a 10-byte buffer, position 3 gives 3 + 7 = 10, which passes and
    // reads indices 3 to 9, while position 4 gives 11 and throws. A negative position passes this
    // check.
    if (position + getSize() > buffer.Length)
    {
        // The message text reports both sizes, so the log shows how many bytes were missing.
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
    // This reading order fixes the byte layout and must match the append order in getBuffer;
    // otherwise a round trip through getBuffer and fromBuffer would swap fields.
    lockbits = NumberConvert.getUInt8(buffer, position);
    position += 1;
    fuse_low = NumberConvert.getUInt8(buffer, position);
    position += 1;
    fuse_high = NumberConvert.getUInt8(buffer, position);
    position += 1;
    fuse_ext = NumberConvert.getUInt8(buffer, position);
    position += 1;
    signature1 = NumberConvert.getUInt8(buffer, position);
    position += 1;
    signature2 = NumberConvert.getUInt8(buffer, position);
    position += 1;
    signature3 = NumberConvert.getUInt8(buffer, position);
    // The last increment leaves position at the start offset plus 7, which matches getSize(),
    // though the value is dropped when the method returns.
    position += 1;
}

/// <summary>
/// Serializes the fields in the order fromBuffer reads them. The result is the concatenation of
/// whatever NumberConvert.toBufferUInt8 returns for each field. With one byte per field it is
/// getSize() bytes long, and passing it to the byte-array constructor gives an object that Equals
/// reports as equal.
/// </summary>
public byte[] getBuffer()
{
    // A List<byte> collects the pieces because AddRange accepts each converted array whatever its
    // length; ToArray then copies them into a new array that the caller owns.
    List<byte> buffer = new List<byte>();
    buffer.AddRange(NumberConvert.toBufferUInt8(lockbits));
    buffer.AddRange(NumberConvert.toBufferUInt8(fuse_low));
    buffer.AddRange(NumberConvert.toBufferUInt8(fuse_high));
    buffer.AddRange(NumberConvert.toBufferUInt8(fuse_ext));
    buffer.AddRange(NumberConvert.toBufferUInt8(signature1));
    buffer.AddRange(NumberConvert.toBufferUInt8(signature2));
    buffer.AddRange(NumberConvert.toBufferUInt8(signature3));
    return buffer.ToArray();
}

/// <summary>
/// Compares the objects field by field. This is an overload taking the message type, not an
/// override of Object.Equals, so Dictionary keys, HashSet and calls made through an object
/// reference still use reference equality. A null obj throws NullReferenceException when
/// obj.lockbits is read.
/// </summary>
public Boolean Equals(BootloaderFusesLockBitMessage obj)
{
    // Stops at the first differing field, checked in layout order; the result is true only when
    // all seven fields match.
    if (lockbits.Equals(obj.lockbits)
    && fuse_low.Equals(obj.fuse_low)
    && fuse_high.Equals(obj.fuse_high)
    && fuse_ext.Equals(obj.fuse_ext)
    && signature1.Equals(obj.signature1)
    && signature2.Equals(obj.signature2)
    && signature3.Equals(obj.signature3))
    {
        return true;
    }
    return false;
}
}//end of class
/*##################################################################################################################*/


/*##################################################################################################################*/


public class BootloaderFlashSignMessage
{
/// <summary>
/// The only field and the only byte of this message, stored as an int with no range check when set
/// directly.
/// </summary>
public int sign;

public BootloaderFlashSignMessage()
{
}

/// <summary>
/// Requires exactly one byte; any other length, including an empty buffer, throws before fromBuffer
/// runs.
/// </summary>
public BootloaderFlashSignMessage(byte[] buffer)
{
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
}

/// <summary>
/// Copying sign is a full copy, because the static byte below is not instance state.
/// </summary>
public BootloaderFlashSignMessage(BootloaderFlashSignMessage obj)
{
    sign = obj.sign;
}

/// <summary>
/// A static byte held by the class but outside the one-byte layout; it is not const, so it can be
/// reassigned at runtime.
/// </summary>
public static byte SETFLASHSIGN = 6;

/// <summary>
/// One field of one byte; this count must stay in step with fromBuffer and getBuffer.
/// </summary>
public static int getSize()
{
    return 1;
}

/// <summary>
/// Reads buffer[position] into sign once position + 1 fits. For example, position 0 on an empty
/// buffer gives 1 &gt; 0, which throws and leaves sign unchanged.
/// </summary>
public void fromBuffer(byte[] buffer, int position)
{
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
    sign = NumberConvert.getUInt8(buffer, position);
    // Changes only the local copy; the caller's offset stays where it was.
    position += 1;
}

/// <summary>
/// Inverse of fromBuffer: a result fed back to the byte-array constructor reproduces sign.
/// </summary>
public byte[] getBuffer()
{
    List<byte> buffer = new List<byte>();
    buffer.AddRange(NumberConvert.toBufferUInt8(sign));
    return buffer.ToArray();
}

/// <summary>
/// An overload that compares only sign and does not override Object.Equals; a null obj throws
/// NullReferenceException.
/// </summary>
public Boolean Equals(BootloaderFlashSignMessage obj)
{
    if (sign.Equals(obj.sign))
    {
        return true;
    }
    return false;
}
}//end of class
/*##################################################################################################################*/


public class ConfigurationDefaultValues
{

    /// <summary>
    /// Cache behind getDefaults. It stays null until the first call and afterwards holds the same
    /// combined dictionary for the life of the process, since the shown code never resets it.
    /// </summary>
    private static Dictionary<String, long> defaultValues;

    /// <summary>
    /// Returns a new dictionary on every call, so a caller may edit it without touching the cache
    /// or other callers. getDefaults stores these entries under the "system." prefix, so "version"
    /// becomes "system.version" with value 19. Keys use the default case-sensitive string comparer,
    /// and the collection initializer calls Add for each pair, so a repeated key here would throw
    /// ArgumentException on every call.
    /// </summary>
    public static Dictionary<String, long> init_system_configuration()
    {
        // The table mixes plain keys with indexed groups: rcout.0 to rcout.15 have nine keys each,
        // and flaps_phase.0 to flaps_phase.3 have nine identical entries each. The dots are only
        // part of the key text; no nesting is built. Across the rcout groups only reverse and
        // function vary, plus failsafe_type and failsafe_position on output 3; middlepos,
        // endpos_a, endpos_b, frequency and mode_enable are the same for all sixteen outputs.
        return new Dictionary<String, long>
        {
            {"version",                      19},
            {"wingtype",                     3},
            {"rcin_receivertype",            5},
            {"rcin_throttle_reverse",        0},
            {"rcin_aileron_reverse",         0},
            {"rcin_elevator_reverse",        0},
            {"rcin_rudder_reverse",          0},
            {"rcin_mode_1_234_reverse",      0},
            {"rcin_mode_234_reverse",        0},
            {"rcin_gain_aileron_reverse",    0},
            {"rcin_gain_elevator_reverse",   0},
            {"rcin_gain_rudder_reverse",     0},
            {"rcin_trimflight_reverse",      0},
            {"rcin_trim_aileron_reverse",    0},
            {"rcin_trim_elevator_reverse",   0},
            {"rcin_trim_rudder_reverse",     0},
            {"rcin_flapsphase_switch_reverse",0},
            {"rcin_flapsphase_switch1234_reverse",0},
            {"rcin_flaps_proportional_inner_reverse", 0},
            {"rcin_flaps_proportional_outer_reverse", 0},
            {"rcin_startup_delay",           0},
            {"rcin_allow_trim_with_modeswitch", 1},
            {"rcin_allow_trim_with_modeswitch_trimmed_axes",0},
            {"rcin_channelmapping.throttle",                3},
            {"rcin_channelmapping.aileron",                 0},
            {"rcin_channelmapping.elevator",                1},
            {"rcin_channelmapping.rudder",                  2},
            {"rcin_channelmapping.mode_1_234",              18},
            {"rcin_channelmapping.mode_234",                4},
            {"rcin_channelmapping.gain_aileron",            5},
            {"rcin_channelmapping.gain_elevator",           5},
            {"rcin_channelmapping.gain_rudder",             5},
            {"rcin_channelmapping.trimflight",              18},
            {"rcin_channelmapping.trim_aileron",            18},
            {"rcin_channelmapping.trim_elevator",           18},
            {"rcin_channelmapping.trim_rudder",             18},
            {"rcin_channelmapping.flapsphase_switch",       18},
            {"rcin_channelmapping.flapsphase_switch1234",   18},
            {"rcin_channelmapping.flaps_proportional_flaps",18},
            {"rcin_channelmapping.flaps_proportional_spoiler",18},
            {"rcin_channelmapping.snapflap",                18},
            {"rcin_channelmapping.airbrake",                18},
            {"rcin_modeswitch_delay_untilnewswitch",        5},
            {"rcin_deadband",                15},
            {"is_default", 1},
            {"modeselect_on_error", 1},
            {"modeselect_on_i2c_error", 1},
            {"rcout.0.middlepos", 3000},{"rcout.0.endpos_a", 3800},{"rcout.0.endpos_b", 2200},{"rcout.0.reverse", 1},{"rcout.0.frequency", 42000},{"rcout.0.function", 101},{"rcout.0.mode_enable", 255},{"rcout.0.failsafe_type", 2},{"rcout.0.failsafe_position", 3000},
            {"rcout.1.middlepos", 3000},{"rcout.1.endpos_a", 3800},{"rcout.1.endpos_b", 2200},{"rcout.1.reverse", 0},{"rcout.1.frequency", 42000},{"rcout.1.function", 103},{"rcout.1.mode_enable", 255},{"rcout.1.failsafe_type", 2},{"rcout.1.failsafe_position", 3000},
            {"rcout.2.middlepos", 3000},{"rcout.2.endpos_a", 3800},{"rcout.2.endpos_b", 2200},{"rcout.2.reverse", 0},{"rcout.2.frequency", 42000},{"rcout.2.function", 104},{"rcout.2.mode_enable", 255},{"rcout.2.failsafe_type", 2},{"rcout.2.failsafe_position", 3000},
            {"rcout.3.middlepos", 3000},{"rcout.3.endpos_a", 3800},{"rcout.3.endpos_b", 2200},{"rcout.3.reverse", 0},{"rcout.3.frequency", 42000},{"rcout.3.function", 105},{"rcout.3.mode_enable", 255},{"rcout.3.failsafe_type", 1},{"rcout.3.failsafe_position", 2000},
            {"rcout.4.middlepos", 3000},{"rcout.4.endpos_a", 3800},{"rcout.4.endpos_b", 2200},{"rcout.4.reverse", 0},{"rcout.4.frequency", 42000},{"rcout.4.function", 102},{"rcout.4.mode_enable", 255},{"rcout.4.failsafe_type", 2},{"rcout.4.failsafe_position", 3000},
            {"rcout.5.middlepos", 3000},{"rcout.5.endpos_a", 3800},{"rcout.5.endpos_b", 2200},{"rcout.5.reverse", 0},{"rcout.5.frequency", 42000},{"rcout.5.function", 255},{"rcout.5.mode_enable", 255},{"rcout.5.failsafe_type", 2},{"rcout.5.failsafe_position", 3000},
            {"rcout.6.middlepos", 3000},{"rcout.6.endpos_a", 3800},{"rcout.6.endpos_b", 2200},{"rcout.6.reverse", 0},{"rcout.6.frequency", 42000},{"rcout.6.function", 255},{"rcout.6.mode_enable", 255},{"rcout.6.failsafe_type", 2},{"rcout.6.failsafe_position", 3000},
            {"rcout.7.middlepos", 3000},{"rcout.7.endpos_a", 3800},{"rcout.7.endpos_b", 2200},{"rcout.7.reverse", 0},{"rcout.7.frequency", 42000},{"rcout.7.function", 255},{"rcout.7.mode_enable", 255},{"rcout.7.failsafe_type", 2},{"rcout.7.failsafe_position", 3000},
            {"rcout.8.middlepos", 3000},{"rcout.8.endpos_a", 3800},{"rcout.8.endpos_b", 2200},{"rcout.8.reverse", 0},{"rcout.8.frequency", 42000},{"rcout.8.function", 255},{"rcout.8.mode_enable", 255},{"rcout.8.failsafe_type", 2},{"rcout.8.failsafe_position", 3000},
            {"rcout.9.middlepos", 3000},{"rcout.9.endpos_a", 3800},{"rcout.9.endpos_b", 2200},{"rcout.9.reverse", 0},{"rcout.9.frequency", 42000},{"rcout.9.function", 255},{"rcout.9.mode_enable", 255},{"rcout.9.failsafe_type", 2},{"rcout.9.failsafe_position", 3000},
            {"rcout.10.middlepos", 3000},{"rcout.10.endpos_a", 3800},{"rcout.10.endpos_b", 2200},{"rcout.10.reverse", 0},{"rcout.10.frequency", 42000},{"rcout.10.function", 255},{"rcout.10.mode_enable", 255},{"rcout.10.failsafe_type", 2},{"rcout.10.failsafe_position", 3000},
            {"rcout.11.middlepos", 3000},{"rcout.11.endpos_a", 3800},{"rcout.11.endpos_b", 2200},{"rcout.11.reverse", 0},{"rcout.11.frequency", 42000},{"rcout.11.function", 255},{"rcout.11.mode_enable", 255},{"rcout.11.failsafe_type", 2},{"rcout.11.failsafe_position", 3000},
            {"rcout.12.middlepos", 3000},{"rcout.12.endpos_a", 3800},{"rcout.12.endpos_b", 2200},{"rcout.12.reverse", 0},{"rcout.12.frequency", 42000},{"rcout.12.function", 255},{"rcout.12.mode_enable", 255},{"rcout.12.failsafe_type", 2},{"rcout.12.failsafe_position", 3000},
            {"rcout.13.middlepos", 3000},{"rcout.13.endpos_a", 3800},{"rcout.13.endpos_b", 2200},{"rcout.13.reverse", 0},{"rcout.13.frequency", 42000},{"rcout.13.function", 255},{"rcout.13.mode_enable", 255},{"rcout.13.failsafe_type", 2},{"rcout.13.failsafe_position", 3000},
            {"rcout.14.middlepos", 3000},{"rcout.14.endpos_a", 3800},{"rcout.14.endpos_b", 2200},{"rcout.14.reverse", 0},{"rcout.14.frequency", 42000},{"rcout.14.function", 255},{"rcout.14.mode_enable", 255},{"rcout.14.failsafe_type", 2},{"rcout.14.failsafe_position", 3000},
            {"rcout.15.middlepos", 3000},{"rcout.15.endpos_a", 3800},{"rcout.15.endpos_b", 2200},{"rcout.15.reverse", 0},{"rcout.15.frequency", 42000},{"rcout.15.function", 255},{"rcout.15.mode_enable", 255},{"rcout.15.failsafe_type", 2},{"rcout.15.failsafe_position", 3000},
            {"rcout_differentiation", 0},
            {"rcout_differentiation_spoiler_suppression", 0},
            {"rcout_mix_aileron", 50},
            {"rcout_mix_elevator", 50},
            {"rcout_mix_rudder", 50},
            {"rcout_snapflap_function", 0},
            {"rcout_snapflap_aileron_up", 0},
            {"rcout_snapflap_aileron_down", 0},
            {"rcout_throttle_min", 2000},
            {"rcout_throttle_max", 3800},
            {"sensor_orientation",  1},
            {"sensor_deadband",     0},
            {"sensor_lowpass",      2},
            {"sensor_aileron_invert",  0},
            {"sensor_elevator_invert", 0},
            {"sensor_rudder_invert", 0},
            {"acc_0_null", 0},
            {"acc_1_null", 0},
            {"acc_2_null", 0},
            {"telemetry_type", 1},
            {"telemetry_addr_voltage1", 0},
            {"telemetry_addr_voltage2", 2},
            {"telemetry_addr_state", 255},
            {"telemetry_addr_mode", 255},
            {"telemetry_addr_gain_aileron", 255},
            {"telemetry_addr_gain_elevator", 255},
            {"telemetry_addr_gain_rudder", 255},
            {"voltage_alarm1_on", 90},
            {"voltage_alarm1_off", 100},
            {"voltage_alarm2_on", 90},
            {"voltage_alarm2_off", 100},
            {"flaps_phase_switch",     0},
            {"flaps_speed",            15},
            {"flaps_elevatormix_up",     0},
            {"flaps_elevatormix_down",   0},
            {"spoiler_speed",            15},
            {"spoiler_elevatormix_half", 0},
            {"spoiler_elevatormix", 0},
            {"airbrake_speed",            15},
            {"airbrake_elevatormix", 0},
            {"flaps_proportional_inner_up", 0},
            {"flaps_proportional_inner_down",0},
            {"spoiler_proportional_inner",  0},
            {"flaps_aileronmix_inner",    0},
            {"flaps_offset_inner",        0},
            {"flaps_differentiation_inner",   0},
            {"flaps_differentiation_spoiler_suppression_inner",   0},
            {"flaps_snapflap_inner_up",     0},
            {"flaps_snapflap_inner_down",     0},
            {"flaps_proportional_middle_up", 0},
            {"flaps_proportional_middle_down",0},
            {"spoiler_proportional_middle",  0},
            {"flaps_aileronmix_middle",    0},
            {"flaps_offset_middle",        0},
            {"flaps_differentiation_middle",   0},
            {"flaps_differentiation_spoiler_suppression_middle",   0},
            {"flaps_snapflap_middle_up",     0},
            {"flaps_snapflap_middle_down",     0},
            {"flaps_proportional_outer_up", 0},
            {"flaps_proportional_outer_down",0},
            {"spoiler_proportional_outer",  0},
            {"flaps_offset_outer",        0},
            {"flaps_phase.0.static_flaps", 0},
            {"flaps_phase.0.allow_proportional_flaps", 1},
            {"flaps_phase.0.static_spoiler", 0},
            {"flaps_phase.0.allow_proportional_spoiler", 1},
            {"flaps_phase.0.static_airbrake", 0},
            {"flaps_phase.0.allow_proportional_airbrake", 1},
            {"flaps_phase.0.enable_snapflap", 1},
            {"flaps_phase.0.enable_aileronmix_middle", 1},
            {"flaps_phase.0.enable_aileronmix_inner", 1},
            {"flaps_phase.1.static_flaps", 0},
            {"flaps_phase.1.allow_proportional_flaps", 1},
            {"flaps_phase.1.static_spoiler", 0},
            {"flaps_phase.1.allow_proportional_spoiler", 1},
            {"flaps_phase.1.static_airbrake", 0},
            {"flaps_phase.1.allow_proportional_airbrake", 1},
            {"flaps_phase.1.enable_snapflap", 1},
            {"flaps_phase.1.enable_aileronmix_middle", 1},
            {"flaps_phase.1.enable_aileronmix_inner", 1},
            {"flaps_phase.2.static_flaps", 0},
            {"flaps_phase.2.allow_proportional_flaps", 1},
            {"flaps_phase.2.static_spoiler", 0},
            {"flaps_phase.2.allow_proportional_spoiler", 1},
            {"flaps_phase.2.static_airbrake", 0},
            {"flaps_phase.2.allow_proportional_airbrake", 1},
            {"flaps_phase.2.enable_snapflap", 1},
            {"flaps_phase.2.enable_aileronmix_middle", 1},
            {"flaps_phase.2.enable_aileronmix_inner", 1},
            {"flaps_phase.3.static_flaps", 0},
            {"flaps_phase.3.allow_proportional_flaps", 1},
            {"flaps_phase.3.static_spoiler", 0},
            {"flaps_phase.3.allow_proportional_spoiler", 1},
            {"flaps_phase.3.static_airbrake", 0},
            {"flaps_phase.3.allow_proportional_airbrake", 1},
            {"flaps_phase.3.enable_snapflap", 1},
            {"flaps_phase.3.enable_aileronmix_middle", 1},
            {"flaps_phase.3.enable_aileronmix_inner", 1},
            {"throttle_minimum", 2000},
            {"throttle_maximum", 4000},
            {"throttle_elevatormix",      0},
            {"speedsensor_addr",          255},
            {"speedsensor_maxspeed",      150}
        };
    }

    /// <summary>
    /// Every mode table, this one included, uses the same 39 keys: three axis-independent entries
    /// plus twelve per axis for aileron, elevator and rudder. Only the values differ. Here the
    /// gain, integral, derivative and decay entries are 0 and gain_direct is 100 on all three axes.
    /// getDefaults stores this table under "mode1.", for example "mode1.aileron.gain_direct" = 100.
    /// </summary>
    public static Dictionary<String, long> init_mode_safemode()
    {
        return new Dictionary<String, long>
        {
            {"aileron_to_rudder_mix"                    ,   0},
            {"speed_reduction"                          ,   0},
            {"static_elevator_offset"                   ,   0},
            {"aileron.rc_dual_rate"                     , 100},
            {"aileron.gain"                             ,   0},
            {"aileron.gain_channel"                     ,   0},
            {"aileron.gain_p"                           ,   0},
            {"aileron.gain_i"                           ,   0},
            {"aileron.max_i"                            ,   0},
            {"aileron.gain_d"                           ,   0},
            {"aileron.gain_direct"                      , 100},
            {"aileron.decay"                            ,   0},
            {"aileron.decay_increment"                  ,   0},
            {"aileron.decay_increment_delay"            ,  10},
            {"aileron.optimize"                         ,   0},
            {"elevator.rc_dual_rate"                    , 100},
            {"elevator.gain"                            ,   0},
            {"elevator.gain_channel"                    ,   0},
            {"elevator.gain_p"                          ,   0},
            {"elevator.gain_i"                          ,   0},
            {"elevator.max_i"                           ,   0},
            {"elevator.gain_d"                          ,   0},
            {"elevator.gain_direct"                     , 100},
            {"elevator.decay"                           ,   0},
            {"elevator.decay_increment"                 ,   0},
            {"elevator.decay_increment_delay"           ,  10},
            {"elevator.optimize"                        ,   0},
            {"rudder.rc_dual_rate"                      , 100},
            {"rudder.gain"                              ,   0},
            {"rudder.gain_channel"                      ,   0},
            {"rudder.gain_p"                            ,   0},
            {"rudder.gain_i"                            ,   0},
            {"rudder.max_i"                             ,   0},
            {"rudder.gain_d"                            ,   0},
            {"rudder.gain_direct"                       , 100},
            {"rudder.decay"                             ,   0},
            {"rudder.decay_increment"                   ,   0},
            {"rudder.decay_increment_delay"             ,  10},
            {"rudder.optimize"                          ,   0}
        };
    }

    /// <summary>
    /// Stored under "mode2.". Compared with the mode1 table, every axis gets gain 30, max_i 8000,
    /// decay 60 and gain_direct 30. The rudder differs with gain_p and gain_i of 20 and gain_direct
    /// 40, so "mode2.rudder.gain_p" reads 20.
    /// </summary>
    public static Dictionary<String, long> init_mode_halfmode()
    {
        return new Dictionary<String, long>
        {
            {"aileron_to_rudder_mix"                    ,   0},
            {"speed_reduction"                          ,   0},
            {"static_elevator_offset"                   ,   0},
            {"aileron.rc_dual_rate"                     , 100},
            {"aileron.gain"                             ,  30},
            {"aileron.gain_channel"                     ,   0},
            {"aileron.gain_p"                           ,  30},
            {"aileron.gain_i"                           ,  30},
            {"aileron.max_i"                            ,8000},
            {"aileron.gain_d"                           ,   0},
            {"aileron.gain_direct"                      , 30},
            {"aileron.decay"                            ,  60},
            {"aileron.decay_increment"                  ,   0},
            {"aileron.decay_increment_delay"            ,  10},
            {"aileron.optimize"                         ,   0},
            {"elevator.rc_dual_rate"                    , 100},
            {"elevator.gain"                            ,  30},
            {"elevator.gain_channel"                    ,   0},
            {"elevator.gain_p"                          ,  30},
            {"elevator.gain_i"                          ,  30},
            {"elevator.max_i"                           ,8000},
            {"elevator.gain_d"                          ,   0},
            {"elevator.gain_direct"                     , 30},
            {"elevator.decay"                           ,  60},
            {"elevator.decay_increment"                 ,   0},
            {"elevator.decay_increment_delay"           ,  10},
            {"elevator.optimize"                        ,   0},
            {"rudder.rc_dual_rate"                      , 100},
            {"rudder.gain"                              ,  30},
            {"rudder.gain_channel"                      ,   0},
            {"rudder.gain_p"                            ,  20},
            {"rudder.gain_i"                            ,  20},
            {"rudder.max_i"                             ,8000},
            {"rudder.gain_d"                            ,   0},
            {"rudder.gain_direct"                       , 40},
            {"rudder.decay"                             ,  60 },
            {"rudder.decay_increment"                   ,   0},
            {"rudder.decay_increment_delay"             ,  10},
            {"rudder.optimize"                          ,   0}
        };
    }

    /// <summary>
    /// Same keys as init_mode_halfmode, but gain_i, max_i and decay are 0 and gain_d is 15 on every
    /// axis. getDefaults never calls it, so these values never reach the cached dictionary; a
    /// caller has to request this table directly or merge it through add.
    /// </summary>
    public static Dictionary<String, long> init_mode_halfmode_no_integral()
    {
        return new Dictionary<String, long>
        {
            {"aileron_to_rudder_mix"                    ,   0},
            {"speed_reduction"                          ,   0},
            {"static_elevator_offset"                   ,   0},
            {"aileron.rc_dual_rate"                     , 100},
            {"aileron.gain"                             ,  30},
            {"aileron.gain_channel"                     ,   0},
            {"aileron.gain_p"                           ,  30},
            {"aileron.gain_i"                           ,   0},
            {"aileron.max_i"                            ,   0},
            {"aileron.gain_d"                           ,  15},
            {"aileron.gain_direct"                      ,  30},
            {"aileron.decay"                            ,   0},
            {"aileron.decay_increment"                  ,   0},
            {"aileron.decay_increment_delay"            ,  10},
            {"aileron.optimize"                         ,   0},
            {"elevator.rc_dual_rate"                    , 100},
            {"elevator.gain"                            ,  30},
            {"elevator.gain_channel"                    ,   0},
            {"elevator.gain_p"                          ,  30},
            {"elevator.gain_i"                          ,   0},
            {"elevator.max_i"                           ,   0},
            {"elevator.gain_d"                          ,  15},
            {"elevator.gain_direct"                     ,  30},
            {"elevator.decay"                           ,   0},
            {"elevator.decay_increment"                 ,   0},
            {"elevator.decay_increment_delay"           ,  10},
            {"elevator.optimize"                        ,   0},
            {"rudder.rc_dual_rate"                      , 100},
            {"rudder.gain"                              ,  30},
            {"rudder.gain_channel"                      ,   0},
            {"rudder.gain_p"                            ,  30},
            {"rudder.gain_i"                            ,   0},
            {"rudder.max_i"                             ,   0 },
            {"rudder.gain_d"                            ,  15},
            {"rudder.gain_direct"                       , 40 },
            {"rudder.decay"                             ,   0},
            {"rudder.decay_increment"                   ,   0},
            {"rudder.decay_increment_delay"             ,  10},
            {"rudder.optimize"                          ,   0}
        };
    }

    /// <summary>
    /// Stored under "mode3.". It matches the mode2 values except that max_i is 10000 on every axis
    /// and decay is 0 on aileron and elevator, while the rudder keeps decay 60.
    /// </summary>
    public static Dictionary<String, long> init_mode_fullmode()
    {
        return new Dictionary<String, long>
        {
            {"aileron_to_rudder_mix"                    ,   0},
            {"speed_reduction"                          ,   0},
            {"static_elevator_offset"                   ,   0},
            {"aileron.rc_dual_rate"                     , 100},
            {"aileron.gain"                             ,  30},
            {"aileron.gain_channel"                     ,   0},
            {"aileron.gain_p"                           ,  30},
            {"aileron.gain_i"                           ,  30},
            {"aileron.max_i"                            ,10000},
            {"aileron.gain_d"                           ,   0},
            {"aileron.gain_direct"                      , 30},
            {"aileron.decay"                            ,   0},
            {"aileron.decay_increment"                  ,   0},
            {"aileron.decay_increment_delay"            ,  10},
            {"aileron.optimize"                         ,   0},
            {"elevator.rc_dual_rate"                    , 100},
            {"elevator.gain"                            ,  30},
            {"elevator.gain_channel"                    ,   0},
            {"elevator.gain_p"                          ,  30},
            {"elevator.gain_i"                          ,  30},
            {"elevator.max_i"                           ,10000},
            {"elevator.gain_d"                          ,   0},
            {"elevator.gain_direct"                     ,  30},
            {"elevator.decay"                           ,   0},
            {"elevator.decay_increment"                 ,   0},
            {"elevator.decay_increment_delay"           ,  10},
            {"elevator.optimize"                        ,   0},
            {"rudder.rc_dual_rate"                      , 100},
            {"rudder.gain"                              ,  30},
            {"rudder.gain_channel"                      ,   0},
            {"rudder.gain_p"                            ,  20},
            {"rudder.gain_i"                            ,  20},
            {"rudder.max_i"                             ,10000},
            {"rudder.gain_d"                            ,   0},
            {"rudder.gain_direct"                       ,  40},
            {"rudder.decay"                             ,  60},
            {"rudder.decay_increment"                   ,   0},
            {"rudder.decay_increment_delay"             ,  10},
            {"rudder.optimize"                          ,   0}
        };
    }

    /// <summary>
    /// Stored under "mode4.". All three axes use gain 80, max_i 20000 and decay 0, and the rudder
    /// uses gain_p, gain_i and gain_direct of 30 like the other axes.
    /// </summary>
    public static Dictionary<String, long> init_mode_torquemode()
    {
        return new Dictionary<String, long>
        {
            {"aileron_to_rudder_mix"                    ,   0},
            {"speed_reduction"                          ,   0},
            {"static_elevator_offset"                   ,   0},
            {"aileron.rc_dual_rate"                     , 100},
            {"aileron.gain"                             ,  80},
            {"aileron.gain_channel"                     ,   0},
            {"aileron.gain_p"                           ,  30},
            {"aileron.gain_i"                           ,  30},
            {"aileron.max_i"                            ,20000},
            {"aileron.gain_d"                           ,   0},
            {"aileron.gain_direct"                      , 30},
            {"aileron.decay"                            ,   0},
            {"aileron.decay_increment"                  ,   0},
            {"aileron.decay_increment_delay"            ,  10},
            {"aileron.optimize"                         ,   0},
            {"elevator.rc_dual_rate"                    , 100},
            {"elevator.gain"                            ,  80},
            {"elevator.gain_channel"                    ,   0},
            {"elevator.gain_p"                          ,  30},
            {"elevator.gain_i"                          ,  30},
            {"elevator.max_i"                           ,20000},
            {"elevator.gain_d"                          ,   0},
            {"elevator.gain_direct"                     ,  30},
            {"elevator.decay"                           ,   0},
            {"elevator.decay_increment"                 ,   0},
            {"elevator.decay_increment_delay"           ,  10},
            {"elevator.optimize"                        ,   0},
            {"rudder.rc_dual_rate"                      , 100},
            {"rudder.gain"                              ,  80},
            {"rudder.gain_channel"                      ,   0},
            {"rudder.gain_p"                            ,  30},
            {"rudder.gain_i"                            ,  30},
            {"rudder.max_i"                             ,20000},
            {"rudder.gain_d"                            ,   0},
            {"rudder.gain_direct"                       ,  30},
            {"rudder.decay"                             ,   0},
            {"rudder.decay_increment"                   ,   0},
            {"rudder.decay_increment_delay"             ,  10},
            {"rudder.optimize"                          ,   0}
        };
    }

    /// <summary>
    /// Returns the shared cached dictionary, not a copy, so an entry that one caller changes or
    /// adds is seen by every later caller. A lookup such as "mode4.aileron.gain" returns 80, while
    /// an unknown key read with the indexer throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<String, long> getDefaults()
    {
        // Only null triggers a build; an existing dictionary, even a modified one, is never
        // rebuilt.
        if(defaultValues == null)
        {
            // An empty starting dictionary gives the first add call a base to copy.
            defaultValues = new Dictionary<String, long>();
            // Each add returns a new dictionary with the previous entries plus the newly prefixed
            // ones, so the field is reassigned at every step and the earlier intermediates are
            // dropped. The five prefixes all differ, so keys from different sections never
            // collide, and the order of these calls changes no lookup.
            defaultValues = add(defaultValues, init_system_configuration(), "system");
            defaultValues = add(defaultValues, init_mode_safemode(), "mode1");
            defaultValues = add(defaultValues, init_mode_halfmode(), "mode2");
            defaultValues = add(defaultValues, init_mode_fullmode(), "mode3");
            // After this step the cache holds the system keys plus four groups of 39 mode keys.
            defaultValues = add(defaultValues, init_mode_torquemode(), "mode4");
        }
        return defaultValues;
    }

    /// <summary>
    /// Merges two dictionaries without modifying either: it copies basedict as it stands, then
    /// copies each entry of add with its key prefixed. For example, prefix "mode1" with key
    /// "aileron.gain" yields "mode1.aileron.gain". Each call allocates a full copy, so chaining
    /// calls copies every earlier entry again.
    /// </summary>
    public static Dictionary<String, long> add(Dictionary<String, long> basedict, Dictionary<String, long> add, String addprefix)
    {
        Dictionary<String, long> returnValues = new Dictionary<String, long>();
        // Keys from basedict are copied unchanged, so entries prefixed by earlier calls keep their
        // prefixes.
        foreach (KeyValuePair<string, long> entry in basedict)
        {
            returnValues.Add(entry.Key, entry.Value);
        }
        // Dictionary.Add throws ArgumentException if a prefixed key is already present, for
        // example when the same table is merged twice under one prefix; the partly built
        // returnValues is then discarded and neither input changes. A null basedict or add throws
        // NullReferenceException when its foreach starts.
        foreach (KeyValuePair<string, long> entry in add)
        {
            // The dot is inserted here, so a prefix passed as "system." would produce
            // "system..version", and an empty prefix produces keys that begin with ".".
            returnValues.Add(addprefix + "." + entry.Key, entry.Value);
        }
        return returnValues;
    }
}



public class DeviceModeMessage
{
/// <summary>
/// The only field and the only byte of this message, stored as an int with no range check when set
/// directly.
/// </summary>
public int mode;

public DeviceModeMessage()
{
}

/// <summary>
/// Requires exactly one byte; a buffer of any other length throws before fromBuffer runs.
/// </summary>
public DeviceModeMessage(byte[] buffer)
{
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
}

/// <summary>
/// Copying mode is a full copy, because the static bytes below belong to the class, not the
/// instance.
/// </summary>
public DeviceModeMessage(DeviceModeMessage obj)
{
    mode = obj.mode;
}

/// <summary>
/// These three static bytes, 0, 2 and 18, sit outside the one-byte layout, and getBuffer never
/// writes them. None is const, so each can be reassigned at runtime.
/// </summary>
public static byte GETDEVICEMODE = 0;
public static byte START_BOOTLOADER = 2;
public static byte RESTART_APPLICATION = 18;

/// <summary>
/// One field of one byte; this count must stay in step with fromBuffer and getBuffer.
/// </summary>
public static int getSize()
{
    return 1;
}

/// <summary>
/// Reads one byte at position into mode after the bounds check. position + 1 must not exceed
/// buffer.Length, so a position equal to Length throws.
/// </summary>
public void fromBuffer(byte[] buffer, int position)
{
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
    mode = NumberConvert.getUInt8(buffer, position);
    // Changes only the local copy; the caller must advance its own offset by getSize().
    position += 1;
}

/// <summary>
/// Inverse of fromBuffer: a result fed back to the byte-array constructor reproduces mode.
/// </summary>
public byte[] getBuffer()
{
    List<byte> buffer = new List<byte>();
    buffer.AddRange(NumberConvert.toBufferUInt8(mode));
    return buffer.ToArray();
}

/// <summary>
/// An overload that compares only mode and does not override Object.Equals; a null obj throws
/// NullReferenceException.
/// </summary>
public Boolean Equals(DeviceModeMessage obj)
{
    if (mode.Equals(obj.mode))
    {
        return true;
    }
    return false;
}
}//end of class
/*##################################################################################################################*/


} //end of namespace messages
} //end of namespace communication
} //end of namespace Ixridor_1_3_6
