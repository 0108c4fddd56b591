/*
 * Defines three message payloads that follow one pattern: an exact-length byte[] constructor, an
 * offset-based fromBuffer with a bounds check, getBuffer writing the same fields in the same
 * order, a copy constructor and a field-wise Equals. SetupModeMessage carries four one-byte axis
 * values plus a PIDSettings block. ModeConfigurationMessage carries only a version and a mode
 * number. ModeConfigurationDataMessage adds a full ModeConfiguration after that same version and
 * mode. Each nested block is parsed by its own fromBuffer at the offset reached so far and then
 * skipped by its getSize().
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// Setup-mode command payload: four UInt8 axis fields followed by one PIDSettings, 4 + 13 = 17
    /// bytes.
    /// </summary>
    public class SetupModeMessage
    {
        /// <summary>
        /// Static byte values kept beside the layout. getBuffer never writes them into the payload.
        /// </summary>
        public static byte SETSETUPMODE = 51;
        public static byte EXITSETUPMODE = 52;

        /// <summary>
        /// These four fields are read and written as unsigned bytes, one byte each, ahead of the
        /// nested PIDSettings.
        /// </summary>
        public int reset_all_axis;
        public int axis_aileron;
        public int axis_elevator;
        public int axis_rudder;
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
            // Creates a new PIDSettings instance, so the copy does not share its tuning object
            // with obj.
            pidsettings = new PIDSettings(obj.pidsettings);
        }
        public static int getSize()
        {
            // Written as a sum so it follows PIDSettings.getSize(): currently 4 + 13 = 17.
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
            // The nested reader checks its own bytes. The outer check has already covered them.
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
        /// <summary>
        /// Compares the four axis fields first, then the nested PIDSettings. A null obj throws
        /// NullReferenceException.
        /// </summary>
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
    /// Holds only the 3-byte version-and-mode header that ModeConfigurationDataMessage also begins
    /// with, without a settings block.
    /// </summary>
    public class ModeConfigurationMessage
    {
        public static int VERSION = 1;

        /// <summary>
        /// Same value as ModeConfigurationDataMessage.GETMODE.
        /// </summary>
        public static byte GETMODE = 21;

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
            // Unsigned 16-bit version (2 bytes) plus unsigned 8-bit mode (1 byte) = 3 bytes.
            return 2 + 1;
        }
        /// <summary>
        /// The check only rejects buffers that are too short. A 49-byte
        /// ModeConfigurationDataMessage buffer therefore also parses here at position 0, reading
        /// just its first 3 bytes.
        /// </summary>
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
    /// Mode data with its settings: version (2) + mode (1) + ModeConfiguration (46) = 49 bytes.
    /// </summary>
    public class ModeConfigurationDataMessage
    {
        /// <summary>
        /// Separate from ModeConfigurationMessage.VERSION, although both are currently 1.
        /// </summary>
        public static int VERSION = 1;

        public static byte GETMODE = 21;
        public static byte SETMODE = 22;
        public static byte SAVEMODE = 23;

        public int version = VERSION;
        public int mode;

        /// <summary>
        /// Created by its initializer so that fromBuffer can fill it in place on a new instance.
        /// </summary>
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
            // Deep copy: ModeConfiguration's copy constructor in turn copies its three PIDSettings
            // objects.
            settings = new ModeConfiguration(obj.settings);
        }

        public static int getSize()
        {
            // The 3-byte header plus ModeConfiguration.getSize() (46) = 49.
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

            // ModeConfiguration.fromBuffer repeats the bounds check for its own 46 bytes, starting
            // at position + 3. That check passes whenever the outer check for 49 bytes has passed.
            settings.fromBuffer(buffer, position);
            position += ModeConfiguration.getSize();
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(NumberConvert.toBufferUInt8(mode));
            buffer.AddRange(settings.getBuffer());
            return buffer.ToArray();
        }
        /// <summary>
        /// Equal only if version, mode and all settings fields match. obj must
        /// not be null.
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
