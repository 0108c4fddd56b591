/*
 * Holds a five-byte error record and converts it to and from a byte array: one 8-bit value
 * followed by two 16-bit values, read and written through NumberConvert in the same order. The
 * byte-array constructor accepts only an exact five-byte buffer and parses it from offset 0, while
 * fromBuffer can read the record at any offset inside a larger buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ErrorMessage
    {
        public static byte ERROR = 0x09;

        public int error_message_id;
        public int error_id;
        public int error_additional_data;

        public ErrorMessage()
        {
        }

        /// <summary>
        /// Only a buffer of exactly five bytes is accepted; a longer buffer holding this record
        /// must be parsed with fromBuffer at an offset.
        /// </summary>
        public ErrorMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }

            fromBuffer(buffer, 0);
        }

        public ErrorMessage(ErrorMessage obj)
        {
            this.error_message_id = obj.error_message_id;
            this.error_id = obj.error_id;
            this.error_additional_data = obj.error_additional_data;
        }

        /// <summary>
        /// 1 byte for error_message_id plus 2 each for error_id and error_additional_data; this
        /// must stay in step with fromBuffer and getBuffer.
        /// </summary>
        public static int getSize()
        {
            return 5;
        }

        /// <summary>
        /// position is a local copy, so a caller walking consecutive records must add getSize()
        /// itself; a start with fewer than five bytes left throws before any field changes.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            error_message_id = NumberConvert.getUInt8(buffer, position);
            position += 1;
            error_id = NumberConvert.getUInt16(buffer, position);
            position += 2;
            error_additional_data = NumberConvert.getUInt16(buffer, position);
            position += 2;
        }

        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt8(error_message_id));
            buffer.AddRange(NumberConvert.toBufferUInt16(error_id));
            buffer.AddRange(NumberConvert.toBufferUInt16(error_additional_data));

            return buffer.ToArray();
        }

        /// <summary>
        /// An overload, not an override of object.Equals; a null obj throws NullReferenceException
        /// at the first field read.
        /// </summary>
        public Boolean Equals(ErrorMessage obj)
        {
            if (
                error_message_id.Equals(obj.error_message_id) &&
                error_id.Equals(obj.error_id) &&
                error_additional_data.Equals(obj.error_additional_data)
                )
                return true;

            return false;
        }
    }
}
