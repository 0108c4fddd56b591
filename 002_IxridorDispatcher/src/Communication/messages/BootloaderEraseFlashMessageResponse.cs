/*
 * Represents the three-byte reply to the erase command: a two-byte page number followed by a
 * one-byte result. fromBuffer decodes the fields and getBuffer encodes them in that same order, so
 * a round trip keeps both fields.
 */
namespace Ixridor_Dispatcher.Communication.messages
{
    public class BootloaderEraseFlashMessageResponse
    {
        public static byte ERASEFLASH = 0x04;

        public int page;
        public int result;

        public BootloaderEraseFlashMessageResponse()
        { 
        }

        /// <summary>
        /// Only an exact three-byte array passes here; to read from a larger buffer at an offset,
        /// use fromBuffer.
        /// </summary>
        public BootloaderEraseFlashMessageResponse(byte[] buffer)
        {
            if (buffer.Length != BootloaderEraseFlashMessageResponse.getSize())
                throw new System.Exception("messagesize(" + BootloaderEraseFlashMessageResponse.getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            this.fromBuffer(buffer, 0);
        }

        public BootloaderEraseFlashMessageResponse(BootloaderEraseFlashMessageResponse obj)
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
            // Checks the whole three-byte span before reading, so a short buffer throws without
            // changing page or result.
            if (position + BootloaderEraseFlashMessageResponse.getSize() > buffer.Length)
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + BootloaderEraseFlashMessageResponse.getSize() + " bytes)");

            this.page = NumberConvert.getUInt16(buffer, position);
            // position is a by-value parameter, so advancing it only moves to the next field
            // inside this method and leaves the caller's index unchanged.
            position += 2;

            this.result = NumberConvert.getUInt8(buffer, position);
            position += 1;

        }

        public byte[] getBuffer()
        {
            System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();

            // Field order must match fromBuffer: page at bytes 0–1, result at byte 2.
            buffer.AddRange(NumberConvert.toBufferUInt16(this.page));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.result));

            return buffer.ToArray();
        }

        public bool Equals(BootloaderEraseFlashMessageResponse obj)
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
