/*
 * Holds a version word and four error counters, each as a 16-bit value, and converts them to and
 * from a fixed 10-byte block. fromBuffer reads the five values in declaration order, starting at
 * an offset. getBuffer writes them back in that same order with the matching unsigned conversions.
 * Equals compares all five values, so a block that is parsed and then re-serialized keeps its
 * field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_1_1.communication.messages
{
    public class ErrorLog
    {
        /// <summary>
        /// Default copied into version by the field initializer. fromBuffer overwrites version with
        /// whatever the buffer holds and never compares it with this value.
        /// </summary>
        public static int VERSION = 2;

        /// <summary>
        /// Static byte values kept beside the layout. getBuffer never writes them into the 10-byte
        /// block.
        /// </summary>
        public static byte GETERRORLOG = 15;
        public static byte RESETERRORLOG = 16;

        public int version = VERSION;
        public int errorcount_i2c;
        public int errorcount_watchdog;
        public int errorcount_brownout;
        public int errorcount_rcinput;

        public ErrorLog()
        {
        }
        /// <summary>
        /// Requires exactly getSize() bytes, so a 12-byte array throws here even though fromBuffer
        /// alone would accept it. A null array throws NullReferenceException when its Length is
        /// read.
        /// </summary>
        public ErrorLog(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }
        public ErrorLog(ErrorLog obj)
        {
            version = obj.version;
            errorcount_i2c = obj.errorcount_i2c;
            errorcount_watchdog = obj.errorcount_watchdog;
            errorcount_brownout = obj.errorcount_brownout;
            errorcount_rcinput = obj.errorcount_rcinput;
        }
        /// <summary>
        /// Five unsigned 16-bit fields of 2 bytes each: 5 × 2 = 10.
        /// </summary>
        public static int getSize()
        {
            return 2 + 2 +2 +2 + 2 ;
        }
        /// <summary>
        /// position is a by-value copy, so the caller's offset is not advanced. A caller reading
        /// several blocks must add getSize() itself. Example: a 10-byte buffer passes at position
        /// 0, but position 1 gives 1 + 10 = 11 &gt; 10 and throws.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            version = NumberConvert.getUInt16(buffer, position);
            position += 2;
            errorcount_i2c = NumberConvert.getUInt16(buffer, position);
            position += 2;
            errorcount_watchdog = NumberConvert.getUInt16(buffer, position);
            position += 2;
            errorcount_brownout = NumberConvert.getUInt16(buffer, position);
            position += 2;
            errorcount_rcinput = NumberConvert.getUInt16(buffer, position);
            position += 2;
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(NumberConvert.toBufferUInt16(errorcount_i2c));
            buffer.AddRange(NumberConvert.toBufferUInt16(errorcount_watchdog));
            buffer.AddRange(NumberConvert.toBufferUInt16(errorcount_brownout));
            buffer.AddRange(NumberConvert.toBufferUInt16(errorcount_rcinput));

            return buffer.ToArray();
        }
        /// <summary>
        /// Compares values field by field rather than references. A null obj throws
        /// NullReferenceException. This is an overload, not an override of object.Equals.
        /// </summary>
        public bool Equals(ErrorLog obj)
        {
            if (
                version.Equals(obj.version) &&
                errorcount_i2c.Equals(obj.errorcount_i2c) &&
                errorcount_watchdog.Equals(obj.errorcount_watchdog) &&
                errorcount_brownout.Equals(obj.errorcount_brownout) &&
                errorcount_rcinput.Equals(obj.errorcount_rcinput))
            {
                return true;
            }
            return false;
        }
    }
}
