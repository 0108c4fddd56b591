/*
 * A five-byte error report holding a message id, an error id and one extra data word. It is parsed
 * from a byte buffer and serialised back through NumberConvert, with the fields in the same fixed
 * order both ways.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_1_1.communication.messages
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
        /// The buffer must be exactly getSize bytes; a longer or shorter buffer throws instead of
        /// being parsed.
        /// </summary>
        public ErrorMessage(byte[] buffer)
        {
            if(buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize().ToString() + " bytes) not equal to buffersize(" + buffer.Length.ToString() + " bytes)");
            fromBuffer(buffer, 0);
        }
        public ErrorMessage(ErrorMessage obj)
        {
            this.error_message_id = obj.error_message_id;
            this.error_id = obj.error_id;
            this.error_additional_data = obj.error_additional_data;
        }
        /// <summary>
        /// Adds up to 5 bytes: 1 for the message id and 2 for each of the two ushort fields.
        /// </summary>
        public static int getSize()
        {
            return sizeof(byte)+
                   sizeof(ushort)+
                   sizeof(ushort);
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            // The check includes position so a message can be read from inside a longer buffer;
            // for example, position 3 needs a buffer of at least 8 bytes.
            if (position + ErrorMessage.getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + ErrorMessage.getSize().ToString() + " bytes)");
            // Fields are read in the order message id, error id, additional data. getBuffer writes
            // that same order, so the two must change together.
            this.error_message_id = NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);

            this.error_id = NumberConvert.getUInt16(buffer, position);
            position += sizeof(ushort);

            this.error_additional_data = NumberConvert.getUInt16(buffer, position);
            position += sizeof(ushort);
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt8(this.error_message_id));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.error_id));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.error_additional_data));

            return buffer.ToArray();
        }
        /// <summary>
        /// True only when all three fields match. obj must not be null, because its fields are read
        /// directly.
        /// </summary>
        public bool Equals(ErrorMessage obj) 
		{
			if (this.error_message_id.Equals(obj.error_message_id) && this.error_id.Equals(obj.error_id) && this.error_additional_data.Equals(obj.error_additional_data))
			{
				return true;
			}
			return false;
		}
    }
}
