/*
 * Groups eight 4-byte MSBSettings records into one 32-byte status block and converts it to and
 * from bytes by handing each record to MSBSettings. The records sit back to back in declaration
 * order, speed first and ex_opt_min last. fromBuffer, getBuffer, getSize, the copy constructor and
 * Equals all follow that same order and count.
 */
using System;
using System.Collections.Generic;

namespace CurrentSensor.communication
{
    public class StatusMessage
    {
        /// <summary>
        /// Byte value named for reading the status. It is a static field of the type and is not
        /// part of the 32 message bytes.
        /// </summary>
        public static byte STATUS_READ = 0x20;

        /// <summary>
        /// Each record is created here, so fromBuffer, getBuffer and Equals work on a message built
        /// with the empty constructor.
        /// </summary>
        public MSBSettings speed = new MSBSettings();
        public MSBSettings speed_max = new MSBSettings();
        public MSBSettings hight = new MSBSettings();
        public MSBSettings hight_max = new MSBSettings();
        public MSBSettings vario = new MSBSettings();
        public MSBSettings vario_max = new MSBSettings();
        public MSBSettings ext_opt = new MSBSettings();
        public MSBSettings ex_opt_min = new MSBSettings();

        public StatusMessage()
        { }

        public StatusMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");

            fromBuffer(buffer, 0);
        }

        /// <summary>
        /// Builds a new MSBSettings for each record instead of sharing obj's instances, so changing
        /// the copy leaves obj untouched.
        /// </summary>
        public StatusMessage(StatusMessage obj)
        {
            this.speed = new MSBSettings(obj.speed);
            this.speed_max = new MSBSettings(obj.speed_max);
            this.hight = new MSBSettings(obj.hight);
            this.hight_max = new MSBSettings(obj.hight_max);
            this.vario = new MSBSettings(obj.vario);
            this.vario_max = new MSBSettings(obj.vario_max);
            this.ext_opt = new MSBSettings(obj.ext_opt);
            this.ex_opt_min = new MSBSettings(obj.ex_opt_min);
        }

        /// <summary>
        /// Eight records of 4 bytes each: 8 × 4 = 32 bytes.
        /// </summary>
        public static int getSize()
        {
            int fieldsSizes =
                MSBSettings.getSize() +
                MSBSettings.getSize() +
                MSBSettings.getSize() +
                MSBSettings.getSize() +
                MSBSettings.getSize() +
                MSBSettings.getSize() +
                MSBSettings.getSize() +
                MSBSettings.getSize();

            return fieldsSizes;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Checks the whole 32-byte span once before any record is touched, so a short buffer
            // throws with nothing overwritten; each MSBSettings.fromBuffer call then repeats its
            // own 4-byte check.
            if (position + getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");

            // Records start at position + 0, 4, 8 and so on up to 28; ex_opt_min ends at position
            // + 31.
            speed.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            speed_max.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            hight.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            hight_max.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            vario.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            vario_max.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            ext_opt.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            ex_opt_min.fromBuffer(buffer, position);
            position += MSBSettings.getSize();
        }

        /// <summary>
        /// Concatenates each record's bytes in the same order that fromBuffer reads them.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(speed.getBuffer());
            buffer.AddRange(speed_max.getBuffer());
            buffer.AddRange(hight.getBuffer());
            buffer.AddRange(hight_max.getBuffer());
            buffer.AddRange(vario.getBuffer());
            buffer.AddRange(vario_max.getBuffer());
            buffer.AddRange(ext_opt.getBuffer());
            buffer.AddRange(ex_opt_min.getBuffer());

            return buffer.ToArray();
        }

        /// <summary>
        /// Overload taking a StatusMessage. It compares the records with MSBSettings.Equals and
        /// stops at the first mismatch; a null obj, or a null record on either side, throws.
        /// </summary>
        public bool Equals(StatusMessage obj)
        {
            if (this.speed.Equals(obj.speed) &&
                this.speed_max.Equals(obj.speed_max) &&
                this.hight.Equals(obj.hight) &&
                this.hight_max.Equals(obj.hight_max) &&
                this.vario.Equals(obj.vario) &&
                this.vario_max.Equals(obj.vario_max) &&
                this.ext_opt.Equals(obj.ext_opt) &&
                this.ex_opt_min.Equals(obj.ex_opt_min))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
