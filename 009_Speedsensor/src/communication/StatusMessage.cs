/*
 * Groups eight MSBSettings records into one 32-byte message and reads or writes them back to back
 * in a fixed field order, handing each record to MSBSettings. Both directions use that order, so a
 * field that is added or moved must change fromBuffer, getBuffer, getSize, the copy constructor
 * and Equals together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Speedsensor.communication
{
    public class StatusMessage
    {
        /// <summary>
        /// Static, so it is not part of the message bytes and analyse skips it.
        /// </summary>
        public static byte STATUS_READ = (1 << 5);
        public MSBSettings speed = new MSBSettings();
        public MSBSettings speed_max = new MSBSettings();
        public MSBSettings hight = new MSBSettings();
        public MSBSettings hight_max = new MSBSettings();
        public MSBSettings vario = new MSBSettings();
        public MSBSettings vario_max = new MSBSettings();
        public MSBSettings ext_opt = new MSBSettings();
        public MSBSettings ex_opt_min = new MSBSettings();

        public StatusMessage()
        {

        }

        /// <summary>
        /// The buffer must be exactly getSize() bytes, that is 32; fromBuffer accepts a longer
        /// buffer read from an offset.
        /// </summary>
        public StatusMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        /// <summary>
        /// Creates a new MSBSettings for each field, so the copy shares no records with obj, and
        /// later changes to one leave the other unchanged.
        /// </summary>
        public StatusMessage(StatusMessage obj)
        {
            speed = new MSBSettings(obj.speed);
            speed_max = new MSBSettings(obj.speed_max);
            hight = new MSBSettings(obj.hight);
            hight_max = new MSBSettings(obj.hight_max);
            vario = new MSBSettings(obj.vario);
            vario_max = new MSBSettings(obj.vario_max);
            ext_opt = new MSBSettings(obj.ext_opt);
            ex_opt_min = new MSBSettings(obj.ex_opt_min);
        }

        /// <summary>
        /// Eight records of 4 bytes each give 32.
        /// </summary>
        public static int getSize()
        {
            return (8 * MSBSettings.getSize());
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // This length check covers the whole message, so the per-record checks in
            // MSBSettings.fromBuffer then always pass.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            // From position 0, speed reads bytes 0 to 3, speed_max bytes 4 to 7, and so on up to
            // ex_opt_min at bytes 28 to 31.
            this.speed.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            this.speed_max.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            this.hight.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            this.hight_max.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            this.vario.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            this.vario_max.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            this.ext_opt.fromBuffer(buffer, position);
            position += MSBSettings.getSize();

            this.ex_opt_min.fromBuffer(buffer, position);
            position += MSBSettings.getSize();
        }

        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(this.speed.getBuffer());
            buffer.AddRange(this.speed_max.getBuffer());
            buffer.AddRange(this.hight.getBuffer());
            buffer.AddRange(this.hight_max.getBuffer());
            buffer.AddRange(this.vario.getBuffer());
            buffer.AddRange(this.vario_max.getBuffer());
            buffer.AddRange(this.ext_opt.getBuffer());
            buffer.AddRange(this.ex_opt_min.getBuffer());

            return buffer.ToArray();
        }

        /// <summary>
        /// Equal only when all eight records match field by field through MSBSettings.Equals.
        /// </summary>
        public bool Equals(StatusMessage obj)
        {
            if ((speed.Equals(obj.speed)) && (speed_max.Equals(obj.speed_max)) && (hight.Equals(obj.hight)) && (hight_max.Equals(obj.hight_max))
                && (vario.Equals(obj.vario)) && (vario_max.Equals(obj.vario_max)) && (ext_opt.Equals(obj.ext_opt)) && (ex_opt_min.Equals(obj.ex_opt_min)))
            {
                return true;
            }
            return false;
        }
    }
}
