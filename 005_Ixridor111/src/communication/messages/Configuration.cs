/*
 * Builds the full configuration message: a 2-byte version, then a system block, then four mode
 * blocks, laid out one after another. Sizing, parsing and serializing are handed to
 * SystemConfiguration and ModeConfiguration in that fixed order, with the offset moved forward by
 * each block's getSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;

namespace Ixridor_1_1_1.communication.messages
{
    public class Configuration
    {
        /// <summary>
        /// New instances stamp this value into version. fromBuffer replaces it with whatever the
        /// buffer holds and does not compare it with VERSION.
        /// </summary>
        public static int VERSION = 9;

        public int version = Configuration.VERSION;
        /// <summary>
        /// The sub-objects are created up front because fromBuffer fills existing instances rather
        /// than creating new ones.
        /// </summary>
        public SystemConfiguration system = new SystemConfiguration();
        public ModeConfiguration mode1 = new ModeConfiguration();
        public ModeConfiguration mode2 = new ModeConfiguration();
        public ModeConfiguration mode3 = new ModeConfiguration();
        public ModeConfiguration mode4 = new ModeConfiguration();

        public Configuration()
        {
        }

        public Configuration(byte[] buffer)
        {
            if (buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            fromBuffer(buffer, 0);
        }

        public Configuration(Configuration obj)
        {
            version = obj.version;
            // New SystemConfiguration and ModeConfiguration objects are built from obj's parts, so
            // the copy does not hold the same sub-objects as obj.
            system = new SystemConfiguration(obj.system);
            mode1 = new ModeConfiguration(obj.mode1);
            mode2 = new ModeConfiguration(obj.mode2);
            mode3 = new ModeConfiguration(obj.mode3);
            mode4 = new ModeConfiguration(obj.mode4);
        }

        /// <summary>
        /// 2 version bytes plus the system block plus four mode blocks.
        /// </summary>
        public static int getSize()
        {
            return 2 + SystemConfiguration.getSize() + 4 * ModeConfiguration.getSize();
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Checks the whole message length before parsing, so a short buffer throws before
            // version or any block is changed.
            if (position + getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            // Little-endian unsigned 16-bit value: bytes 09 00 read as version 9.
            version = NumberConvert.getUInt16(buffer, position);
            position += 2;
            system.fromBuffer(buffer, position);
            position += SystemConfiguration.getSize();
            mode1.fromBuffer(buffer, position);
            position += ModeConfiguration.getSize();
            mode2.fromBuffer(buffer, position);
            position += ModeConfiguration.getSize();
            mode3.fromBuffer(buffer, position);
            position += ModeConfiguration.getSize();
            mode4.fromBuffer(buffer, position);
            position += ModeConfiguration.getSize();
        }

        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            // Writes the blocks in the same order fromBuffer reads them. Only the low 16 bits of
            // version are kept, so 65536 is written as 0.
            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(system.getBuffer());
            buffer.AddRange(mode1.getBuffer());
            buffer.AddRange(mode2.getBuffer());
            buffer.AddRange(mode3.getBuffer());
            buffer.AddRange(mode4.getBuffer());

            return buffer.ToArray();
        }

        public bool Equals(Configuration obj)
        {
            // Equal only when the version and all five blocks match.
            if (version.Equals(obj.version) && system.Equals(obj.system) &&
                mode1.Equals(obj.mode1) && mode2.Equals(obj.mode2) &&
                mode3.Equals(obj.mode3) && mode4.Equals(obj.mode4))
                return true;
            return false;
        }
    }
}
