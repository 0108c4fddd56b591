/*
 * Converts device configuration and gyro/accelerometer readings between objects and fixed-size
 * byte buffers. Each class reads its fields in fromBuffer and writes them in getBuffer in the same
 * order, so the output of getBuffer parses back to equal values. Configuration hands its nested
 * system block and four mode blocks to their own types. The byte-array constructors demand an
 * exact length, while fromBuffer accepts a larger buffer and an offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.communication.messages
{
    public class Configuration
    {
        /// <summary>
        /// Shared and mutable: new instances take its value at construction, but fromBuffer
        /// overwrites version with the buffer's value without comparing the two.
        /// </summary>
        public static int VERSION = 19;

        public int version = Configuration.VERSION;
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
            // The buffer must be exactly one message long; a longer buffer throws here, even
            // though fromBuffer alone would accept it.
            if (buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            fromBuffer(buffer, 0);
        }

        /// <summary>
        /// Builds new sub-blocks through their copy constructors, so later edits to this copy do
        /// not reach the blocks of obj.
        /// </summary>
        public Configuration(Configuration obj)
        {
            version = obj.version;
            system = new SystemConfiguration(obj.system);
            mode1 = new ModeConfiguration(obj.mode1);
            mode2 = new ModeConfiguration(obj.mode2);
            mode3 = new ModeConfiguration(obj.mode3);
            mode4 = new ModeConfiguration(obj.mode4);
        }

        /// <summary>
        /// Fixed at 601, which has to equal 2 version bytes plus SystemConfiguration.getSize() plus
        /// four times ModeConfiguration.getSize(), or the length checks disagree with the bytes
        /// that fromBuffer reads and getBuffer writes.
        /// </summary>
        public static int getSize()
        {
            return 601;
        }

        /// <summary>
        /// position is passed by value, so the caller does not see it advance and must add
        /// getSize() itself when reading several messages from one buffer. For example, at position
        /// 100 the version comes from bytes 100–101 and the system block starts at 102.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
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

        /// <summary>
        /// Appends the fields in the same order that fromBuffer reads them; changing only one of
        /// the two orders breaks the round trip.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(system.getBuffer());
            buffer.AddRange(mode1.getBuffer());
            buffer.AddRange(mode2.getBuffer());
            buffer.AddRange(mode3.getBuffer());
            buffer.AddRange(mode4.getBuffer());

            return buffer.ToArray();
        }

        /// <summary>
        /// Compares every field by value; obj must not be null, because its fields are read without
        /// a check. This overloads object.Equals rather than overriding it.
        /// </summary>
        public bool Equals(Configuration obj)
        {
            if (version.Equals(obj.version) && system.Equals(obj.system) &&
                mode1.Equals(obj.mode1) && mode2.Equals(obj.mode2) &&
                mode3.Equals(obj.mode3) && mode4.Equals(obj.mode4))
                return true;
            return false;
        }
    }

    public class GyroDataMessage
    {
        public static byte GETGYRODATA = 50;

        public int gyro1;
        public int gyro2;
        public int gyro3;
        public int acc1;
        public int acc2;
        public int acc3;

        public GyroDataMessage()
        {
        }

        public GyroDataMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            fromBuffer(buffer, 0);
        }

        public GyroDataMessage(GyroDataMessage obj)
        {
            gyro1 = obj.gyro1;
            gyro2 = obj.gyro2;
            gyro3 = obj.gyro3;
            acc1 = obj.acc1;
            acc2 = obj.acc2;
            acc3 = obj.acc3;
        }

        public static int getSize()
        {
            // Six 16-bit fields at two bytes each give 12 bytes, so calling fromBuffer at position
            // 10 needs a buffer of at least 22 bytes.
            return 2 * 6;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            gyro1 = NumberConvert.getInt16(buffer, position);
            position += 2;
            gyro2 = NumberConvert.getInt16(buffer, position);
            position += 2;
            gyro3 = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc1 = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc2 = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc3 = NumberConvert.getInt16(buffer, position);
            position += 2;
        }

        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferInt16(gyro1));
            buffer.AddRange(NumberConvert.toBufferInt16(gyro2));
            buffer.AddRange(NumberConvert.toBufferInt16(gyro3));
            buffer.AddRange(NumberConvert.toBufferInt16(acc1));
            buffer.AddRange(NumberConvert.toBufferInt16(acc2));
            buffer.AddRange(NumberConvert.toBufferInt16(acc3));
            return buffer.ToArray();
        }

        public bool Equals(GyroDataMessage obj)
        {
            if (gyro1.Equals(obj.gyro1) && gyro2.Equals(obj.gyro2) && gyro3.Equals(obj.gyro3) &&
                acc1.Equals(obj.acc1) && acc2.Equals(obj.acc2) && acc3.Equals(obj.acc3))
                return true;
            return false;
        }
    }
}
