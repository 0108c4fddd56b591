/*
 * Describes per-mode tuning data as nested fixed-size binary records. A 15-byte PIDSettings block
 * is embedded once in SetupModeMessage and three times in ModeConfiguration, which is in turn
 * wrapped behind a version word and mode byte by ModeConfigurationDataMessage;
 * ModeConfigurationMessage carries only that version and mode. Each outer fromBuffer reads its own
 * fields, then passes the same buffer and current offset to the nested fromBuffer and advances by
 * the nested getSize(). Each getBuffer concatenates the nested getBuffer output in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    /// <summary>
    /// Serves as a building block: the containing classes call its fromBuffer at their running
    /// offset and append its getBuffer output.
    /// </summary>
    public class PIDSettings
    {
        public int rc_dual_rate;
        public int gain;
        public int gain_channel;
        public int gain_p;
        public int gain_i;
        /// <summary>
        /// The only 32-bit field, read with the unsigned 32-bit reader; a long can hold the full
        /// unsigned 32-bit range, which int cannot.
        /// </summary>
        public long max_i;
        public int gain_d;
        public int gain_direct;
        public int decay;
        public int decay_increment;
        public int decay_increment_delay;
        public int optimize;

        public PIDSettings()
        {
        }
        public PIDSettings(byte[] buffer)
        {
            // Demands exactly 15 bytes; a block inside a larger message must be parsed through
            // fromBuffer instead.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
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
            decay_increment = obj.decay_increment;
            decay_increment_delay = obj.decay_increment_delay;
            optimize = obj.optimize;
        }
        public static int getSize()
        {
            // Eleven one-byte fields plus the 4-byte max_i give 15 bytes: rc_dual_rate through
            // gain_i at offsets 0–4, max_i at 5–8, then gain_d through optimize at 9–14.
            return 1 + 1 + 1 + 1 + 1 + 4 + 1 + 1 + 1 + 1 + 1 + 1;
        }
        /// <summary>
        /// Reads in place starting at position, so embedding classes pass the offset where this
        /// block begins. The bounds check covers the whole buffer, so a block at offset 4 needs at
        /// least 4 + 15 = 19 bytes.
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
            max_i = NumberConvert.getUInt32(buffer, position);
            position += 4;
            gain_d = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_direct = NumberConvert.getUInt8(buffer, position);
            position += 1;
            decay = NumberConvert.getUInt8(buffer, position);
            position += 1;
            decay_increment = NumberConvert.getUInt8(buffer, position);
            position += 1;
            decay_increment_delay = NumberConvert.getUInt8(buffer, position);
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
            // Uses the 32-bit writer so the block stays 15 bytes and matches the read in
            // fromBuffer.
            buffer.AddRange(NumberConvert.toBufferUInt32(max_i));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_d));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_direct));
            buffer.AddRange(NumberConvert.toBufferUInt8(decay));
            buffer.AddRange(NumberConvert.toBufferUInt8(decay_increment));
            buffer.AddRange(NumberConvert.toBufferUInt8(decay_increment_delay ));
            buffer.AddRange(NumberConvert.toBufferUInt8(optimize));
            return buffer.ToArray();
        }
        public bool Equals(PIDSettings obj)
        {
            if (
                rc_dual_rate.Equals(obj.rc_dual_rate) &&
                gain.Equals(obj.gain) &&
                gain_channel.Equals(obj.gain_channel) &&
                gain_p.Equals(obj.gain_p) &&
                gain_i.Equals(obj.gain_i) &&
                max_i.Equals(obj.max_i) &&
                gain_d.Equals(obj.gain_d) &&
                gain_direct.Equals(obj.gain_direct) &&
                decay.Equals(obj.decay) &&
                decay_increment.Equals(obj.decay_increment) &&
                decay_increment_delay.Equals(obj.decay_increment_delay) &&
                optimize.Equals(obj.optimize)
                )
            {
                return true;
            }
            return false;
        }
    }


    /// <summary>
    /// A 19-byte record (4 + 15): four one-byte axis fields at offsets 0–3, followed by a
    /// PIDSettings block at offsets 4–18.
    /// </summary>
    public class SetupModeMessage
    {
        public static byte SETSETUPMODE = 51;
        public static byte EXITSETUPMODE = 52;

        public int reset_all_axis;
        public int axis_aileron;
        public int axis_elevator;
        public int axis_rudder;
        /// <summary>
        /// Field initializers run before any constructor body, so the byte-array constructor can
        /// fill this instance in place. Setting it to null would make fromBuffer, getBuffer and
        /// Equals throw.
        /// </summary>
        public PIDSettings pidsettings = new PIDSettings();

        public SetupModeMessage()
        {
        }
        public SetupModeMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        public SetupModeMessage(SetupModeMessage obj)
        {
            reset_all_axis = obj.reset_all_axis;
            axis_aileron = obj.axis_aileron;
            axis_elevator = obj.axis_elevator;
            axis_rudder = obj.axis_rudder;
            // Builds a new PIDSettings from obj's, so editing the copy's settings leaves the
            // source unchanged.
            pidsettings = new PIDSettings(obj.pidsettings);
        }
        public static int getSize()
        {
            return 1 + 1 + 1 + 1 + PIDSettings.getSize();
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            reset_all_axis = NumberConvert.getUInt8(buffer, position);
            position += 1;
            axis_aileron = NumberConvert.getUInt8(buffer, position);
            position += 1;
            axis_elevator = NumberConvert.getUInt8(buffer, position);
            position += 1;
            axis_rudder = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // The nested block starts right after the four axis bytes; the outer bounds check has
            // already covered its 15 bytes, and its own check repeats the test.
            pidsettings.fromBuffer(buffer, position);
            position += PIDSettings.getSize();
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt8(reset_all_axis));
            buffer.AddRange(NumberConvert.toBufferUInt8(axis_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(axis_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(axis_rudder));
            buffer.AddRange(pidsettings.getBuffer());
            return buffer.ToArray();
        }
        public bool Equals(SetupModeMessage obj)
        {
            if (
                reset_all_axis.Equals(obj.reset_all_axis) &&
                axis_aileron.Equals(obj.axis_aileron) &&
                axis_elevator.Equals(obj.axis_elevator) &&
                axis_rudder.Equals(obj.axis_rudder) &&
                pidsettings.Equals(obj.pidsettings)
                )
            {
                return true;
            }
            return false;
        }
    }




    /// <summary>
    /// 49 bytes in total: aileron_to_rudder_mix at 0, speed_reduction at 1, static_elevator_offset
    /// at 2–3, then the aileron block at 4–18, elevator at 19–33 and rudder at 34–48.
    /// </summary>
    public class ModeConfiguration
    {
        public int aileron_to_rudder_mix;
        public int speed_reduction;
        public int static_elevator_offset;
        /// <summary>
        /// Each axis block is allocated here so fromBuffer can fill it in place; the three share
        /// the PIDSettings layout but are separate instances.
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
            speed_reduction = obj.speed_reduction;
            static_elevator_offset = obj.static_elevator_offset;
            // Deep-copies all three blocks so the copy shares no PIDSettings instance with obj.
            aileron = new PIDSettings(obj.aileron);
            elevator = new PIDSettings(obj.elevator);
            rudder = new PIDSettings(obj.rudder);
        }
        public static int getSize()
        {
            // 1 + 1 + 2 + 3 × 15 = 49 bytes. Because it calls PIDSettings.getSize(), widening a
            // PIDSettings field changes this size and shifts every block after the first.
            return 1 + 1 + 2 + PIDSettings.getSize() + PIDSettings.getSize() + PIDSettings.getSize();
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            // aileron_to_rudder_mix is read as signed 8-bit and static_elevator_offset as signed
            // 16-bit, unlike the unsigned speed_reduction; getBuffer uses the matching signed
            // writers.
            aileron_to_rudder_mix = NumberConvert.getInt8(buffer, position);
            position += 1;
            speed_reduction = NumberConvert.getUInt8(buffer, position);
            position += 1;
            static_elevator_offset = NumberConvert.getInt16(buffer, position);
            position += 2;

            // Each block advances the offset by PIDSettings.getSize(). When
            // ModeConfigurationDataMessage calls fromBuffer(buf, 3), aileron reads from 7,
            // elevator from 22 and rudder from 37.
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
            buffer.AddRange(NumberConvert.toBufferUInt8(speed_reduction));
            buffer.AddRange(NumberConvert.toBufferInt16(static_elevator_offset));
            buffer.AddRange(aileron.getBuffer());
            buffer.AddRange(elevator.getBuffer());
            buffer.AddRange(rudder.getBuffer());
            return buffer.ToArray();
        }
        /// <summary>
        /// Delegates to PIDSettings.Equals for each axis block, so any difference inside a block
        /// makes the whole configuration unequal.
        /// </summary>
        public bool Equals(ModeConfiguration obj)
        {
            if (
                aileron_to_rudder_mix.Equals(obj.aileron_to_rudder_mix) &&
                speed_reduction.Equals(obj.speed_reduction) &&
                static_elevator_offset.Equals(obj.static_elevator_offset) &&
                aileron.Equals(obj.aileron) &&
                elevator.Equals(obj.elevator) &&
                rudder.Equals(obj.rudder)
                )
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Three bytes: a 16-bit version at offsets 0–1 and a mode byte at 2, without the settings that
    /// ModeConfigurationDataMessage appends.
    /// </summary>
    public class ModeConfigurationMessage
    {
        public static int VERSION = 2;

        /// <summary>
        /// Holds the same value, 21, as ModeConfigurationDataMessage.GETMODE.
        /// </summary>
        public static byte GETMODE = 21;

        /// <summary>
        /// Starts at VERSION, but fromBuffer overwrites it with the value in the buffer.
        /// </summary>
        public int version = VERSION;
        public int mode;

        public ModeConfigurationMessage()
        {
        }
        public ModeConfigurationMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        public ModeConfigurationMessage(ModeConfigurationMessage obj)
        {
            version = obj.version;
            mode = obj.mode;
        }
        public static int getSize()
        {
            return 2 + 1;
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            version = NumberConvert.getUInt16(buffer, position);
            position += 2;
            mode = NumberConvert.getUInt8(buffer, position);
            position += 1;
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(NumberConvert.toBufferUInt8(mode));
            return buffer.ToArray();
        }

        public bool Equals(ModeConfigurationMessage obj)
        {
            if (
                version.Equals(obj.version) &&
                mode.Equals(obj.mode)
                )
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// Shares the version-and-mode prefix with ModeConfigurationMessage and adds a full
    /// ModeConfiguration, for 2 + 1 + 49 = 52 bytes.
    /// </summary>
    public class ModeConfigurationDataMessage
    {
        public static int VERSION = 2;

        public static byte GETMODE = 21;
        public static byte SETMODE = 22;
        public static byte SAVEMODE = 23;

        public int version = VERSION;
        public int mode;

        public ModeConfiguration settings = new ModeConfiguration();

        public ModeConfigurationDataMessage()
        {
        }
        public ModeConfigurationDataMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        public ModeConfigurationDataMessage(ModeConfigurationDataMessage obj)
        {
            version = obj.version;
            mode = obj.mode;
            // Deep-copies settings; its own copy constructor in turn copies its three PIDSettings
            // blocks.
            settings = new ModeConfiguration(obj.settings);
        }

        public static int getSize()
        {
            return 2 + 1 + ModeConfiguration.getSize();
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            version = NumberConvert.getUInt16(buffer, position);
            position += 2;
            mode = NumberConvert.getUInt8(buffer, position);
            position += 1;

            // settings begins at offset 3, after the version word and mode byte, and takes
            // ModeConfiguration.getSize(), that is 49 bytes.
            settings.fromBuffer(buffer, position);
            position += ModeConfiguration.getSize();
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(NumberConvert.toBufferUInt8(mode));
            // Appending the nested record last keeps the write order equal to the read order in
            // fromBuffer.
            buffer.AddRange(settings.getBuffer());
            return buffer.ToArray();
        }
        /// <summary>
        /// Compares version and mode before the nested settings. A null obj, or a null settings on
        /// either side, throws NullReferenceException.
        /// </summary>
        public bool Equals(ModeConfigurationDataMessage obj)
        {
            if (
                version.Equals(obj.version) &&
                mode.Equals(obj.mode) &&
                settings.Equals(obj.settings)
                )
            {
                return true;
            }
            return false;
        }
    }
}
