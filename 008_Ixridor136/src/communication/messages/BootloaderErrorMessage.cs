/*
 * Carries a five-byte error report: error_message_id as one byte, then error_id and
 * error_additional_data as little-endian uint16 values. fromBuffer reads and getBuffer writes in
 * that order, and the byte[] constructor requires exactly five bytes.
 */
namespace Ixridor_1_3_6.communication.messages
{
    public class BootloaderErrorMessage
    {
        public static byte ERROR = 0x09;

        public int error_message_id;
        public int error_id;
        public int error_additional_data;

        public BootloaderErrorMessage()
        { 
        }

        public BootloaderErrorMessage(byte[] buffer)
        {
            if (buffer.Length != BootloaderErrorMessage.getSize())
                throw new System.Exception("messagesize(" + BootloaderErrorMessage.getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            this.fromBuffer(buffer, 0);
        }

        public BootloaderErrorMessage(BootloaderErrorMessage obj)
        {
            this.error_message_id = obj.error_message_id;
            this.error_id = obj.error_id;
            this.error_additional_data = obj.error_additional_data;
        }

        public static int getSize()
        {
            // 1 + 2 + 2 bytes.
            return 5;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + BootloaderErrorMessage.getSize() > buffer.Length)
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + BootloaderErrorMessage.getSize() + " bytes)");

            // Example: bytes 03 01 00 FF 00 give error_message_id 3, error_id 1 and
            // error_additional_data 255.
            this.error_message_id = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.error_id = NumberConvert.getUInt16(buffer, position);
            position += 2;

            // Occupies offsets 3-4 relative to the starting position.
            this.error_additional_data = NumberConvert.getUInt16(buffer, position);
            position += 2;

        }

        public byte[] getBuffer()
        {
            System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();

            // Values above their field width keep only the low bits, so an error_id of 65536 is
            // written as 00 00.
            buffer.AddRange(NumberConvert.toBufferUInt8(this.error_message_id));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.error_id));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.error_additional_data));

            return buffer.ToArray();
        }

        /// <summary>
        /// All three fields must match; obj must be non-null.
        /// </summary>
        public bool Equals(BootloaderErrorMessage obj)
        {
            if (
                this.error_message_id.Equals(obj.error_message_id) &&
                this.error_id.Equals(obj.error_id) &&
                this.error_additional_data.Equals(obj.error_additional_data)
            )
                return true;
            return false;
        }
    }
}
