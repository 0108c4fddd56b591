/*
 * Carries a flash write: a page as little-endian uint16, a flags byte and a 256-byte data block,
 * 259 bytes in total. fromBuffer reads them in that order from an offset, getBuffer writes them
 * back, and the byte[] constructor requires exactly 259 bytes.
 */
namespace Ixridor_1_3_6.communication.messages
{
    public class BootloaderWriteFlashMessage
    {
        public static byte WRITEFLASH = 0x03;

        public int page;
        public int flags;
        /// <summary>
        /// Starts as 256 zero bytes.
        /// </summary>
        public byte[] data = new byte[256];

        public BootloaderWriteFlashMessage()
        { 
        }

        public BootloaderWriteFlashMessage(byte[] buffer)
        {
            if (buffer.Length != BootloaderWriteFlashMessage.getSize())
                throw new System.Exception("messagesize(" + BootloaderWriteFlashMessage.getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            this.fromBuffer(buffer, 0);
        }

        public BootloaderWriteFlashMessage(BootloaderWriteFlashMessage obj)
        {
            this.page = obj.page;
            this.flags = obj.flags;
            // The data array is shared, not copied, so writes through either instance show in
            // both.
            this.data = obj.data;
        }

        public static int getSize()
        {
            return 259;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + BootloaderWriteFlashMessage.getSize() > buffer.Length)
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + BootloaderWriteFlashMessage.getSize() + " bytes)");

            this.page = NumberConvert.getUInt16(buffer, position);
            position += 2;

            this.flags = NumberConvert.getUInt8(buffer, position);
            position += 1;

            // getBuffer copies the 256 bytes into a new array, so the message does not share the
            // input buffer.
            this.data = NumberConvert.getBuffer(buffer, position, 256);
            position += 1 * 256;

        }

        public byte[] getBuffer()
        {
            System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt16(this.page));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.flags));
            // toBuffer truncates or zero-pads data to 256 bytes, so the output is 259 bytes
            // whatever the array length.
            buffer.AddRange(NumberConvert.toBuffer(this.data, 256));

            return buffer.ToArray();
        }

        /// <summary>
        /// data matches if both fields reference the same array, both being null, or if the
        /// contents and lengths are equal; obj must be non-null.
        /// </summary>
        public bool Equals(BootloaderWriteFlashMessage obj)
        {
            if (
                this.page.Equals(obj.page) &&
                this.flags.Equals(obj.flags) &&
                (this.data == obj.data || (this.data != null && obj.data != null && System.Linq.Enumerable.SequenceEqual(this.data, obj.data)))
            )
                return true;
            return false;
        }
    }
}
