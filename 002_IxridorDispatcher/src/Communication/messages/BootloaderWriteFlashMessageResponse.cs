/*
 * Represents the three-byte reply to the flash write command 0x03: a two-byte page number followed
 * by a one-byte result, parsed by fromBuffer and serialized by getBuffer in that order.
 */
namespace Ixridor_Dispatcher.Communication.messages
{
    public class BootloaderWriteFlashMessageResponse
    {
        public static byte WRITEFLASH = 0x03;

        public int page;
        public int result;

        public BootloaderWriteFlashMessageResponse()
        { 
        }

        /// <summary>
        /// Only an exact three-byte array is accepted here; a larger receive buffer has to go
        /// through fromBuffer with an offset.
        /// </summary>
        public BootloaderWriteFlashMessageResponse(byte[] buffer)
        {
            if (buffer.Length != BootloaderWriteFlashMessageResponse.getSize())
                throw new System.Exception("messagesize(" + BootloaderWriteFlashMessageResponse.getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            this.fromBuffer(buffer, 0);
        }

        /// <summary>
        /// Both fields are plain ints, so the copy is fully independent of obj.
        /// </summary>
        public BootloaderWriteFlashMessageResponse(BootloaderWriteFlashMessageResponse obj)
        {
            this.page = obj.page;
            this.result = obj.result;
        }

        public static int getSize()
        {
            return 3;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Example: position 5 in an eight-byte buffer passes because 5 + 3 = 8, while position
            // 6 throws.
            if (position + BootloaderWriteFlashMessageResponse.getSize() > buffer.Length)
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + BootloaderWriteFlashMessageResponse.getSize() + " bytes)");

            this.page = NumberConvert.getUInt16(buffer, position);
            position += 2;

            this.result = NumberConvert.getUInt8(buffer, position);
            position += 1;

        }

        /// <summary>
        /// page must stay before result so this output mirrors what fromBuffer reads.
        /// </summary>
        public byte[] getBuffer()
        {
            System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt16(this.page));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.result));

            return buffer.ToArray();
        }

        /// <summary>
        /// Two responses are equal when both page and result match; a null obj throws.
        /// </summary>
        public bool Equals(BootloaderWriteFlashMessageResponse obj)
        {
            if (
                this.page.Equals(obj.page) &&
                this.result.Equals(obj.result)
            )
                return true;
            return false;
        }
    }
}
