/*
 * Encodes and decodes a one-byte device-mode payload through NumberConvert, with static codes for
 * requesting the mode and for starting the bootloader or the application. The buffer constructor
 * accepts exactly getSize() bytes, while fromBuffer reads the unsigned mode byte at any position
 * that fits. getBuffer writes the mode back as a single byte.
 */
namespace Ixridor_Dispatcher.Communication.messages
{
    public class BootloaderDeviceModeMessage
    {
        public static byte GETDEVICEMODE = 0x00;
        public static byte START_BOOTLOADER = 0x02;
        public static byte START_APPLICATION = 0x12;

        public int mode;

        public BootloaderDeviceModeMessage()
        { 
        }

        public BootloaderDeviceModeMessage(byte[] buffer)
        {
            // Requires an exact length: an empty or a two-byte buffer throws.
            if (buffer.Length != BootloaderDeviceModeMessage.getSize())
                throw new System.Exception("messagesize(" + BootloaderDeviceModeMessage.getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            this.fromBuffer(buffer, 0);
        }

        public BootloaderDeviceModeMessage(BootloaderDeviceModeMessage obj)
        {
            this.mode = obj.mode;
        }

        public static int getSize()
        {
            return 1;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Only checks that one byte fits at position, so larger buffers are allowed; for
            // example, position 3 in a 4-byte buffer is accepted.
            if (position + BootloaderDeviceModeMessage.getSize() > buffer.Length)
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + BootloaderDeviceModeMessage.getSize() + " bytes)");

            this.mode = NumberConvert.getUInt8(buffer, position);
            // position is a local copy, so the caller's offset does not move.
            position += 1;
        }

        public byte[] getBuffer()
        {
            System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();

            // Writes only the low 8 bits of mode, so 256 encodes as 0.
            buffer.AddRange(NumberConvert.toBufferUInt8(this.mode));

            return buffer.ToArray();
        }

        /// <summary>
        /// Compares mode only; obj must not be null.
        /// </summary>
        public bool Equals(BootloaderDeviceModeMessage obj)
        {
            if (
                this.mode.Equals(obj.mode)
            )
                return true;
            return false;
        }
    }
}
