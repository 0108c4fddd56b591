/*
 * Carries one flash page number as a fixed two-byte payload that fromBuffer reads from a byte
 * array and getBuffer writes back in the same layout; ERASEFLASH holds the command byte 0x04 that
 * goes with it.
 */
namespace Ixridor_Dispatcher.Communication.messages
{
    public class BootloaderEraseFlashMessage
    {
        public static byte ERASEFLASH = 0x04;

        public int page;

        public BootloaderEraseFlashMessage()
        { 
        }

        public BootloaderEraseFlashMessage(byte[] buffer)
        {
            // This constructor requires exactly getSize() bytes, while fromBuffer also accepts a
            // longer buffer and an offset.
            if (buffer.Length != BootloaderEraseFlashMessage.getSize())
                throw new System.Exception("messagesize(" + BootloaderEraseFlashMessage.getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            this.fromBuffer(buffer, 0);
        }

        public BootloaderEraseFlashMessage(BootloaderEraseFlashMessage obj)
        {
            this.page = obj.page;
        }

        public static int getSize()
        {
            return 2;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // For example, position 3 in a four-byte buffer gives 3 + 2 = 5 > 4, so it throws
            // before anything is read.
            if (position + BootloaderEraseFlashMessage.getSize() > buffer.Length)
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + BootloaderEraseFlashMessage.getSize() + " bytes)");

            this.page = NumberConvert.getUInt16(buffer, position);
            position += 2;

        }

        public byte[] getBuffer()
        {
            System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt16(this.page));

            return buffer.ToArray();
        }

        /// <summary>
        /// Compares only page. This is an overload, not an override of Object.Equals, so default
        /// equality in collections does not use it, and a null argument throws.
        /// </summary>
        public bool Equals(BootloaderEraseFlashMessage obj)
        {
            if (
                this.page.Equals(obj.page)
            )
                return true;
            return false;
        }
    }
}
