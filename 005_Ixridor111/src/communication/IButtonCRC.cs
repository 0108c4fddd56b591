/*
 * Computes an 8-bit CRC one byte at a time by shifting right and folding in the reflected
 * polynomial 0x8C. An instance keeps its running value across update calls, while the static
 * getCRC helpers start a fresh instance at zero.
 */
namespace Ixridor_1_1_1.communication
{
    class IButtonCRC
    {
        private byte crc;
        public byte update(byte ucData)
        {
            // Each byte enters at the low end. For example, from zero, update(0x01) runs through
            // eight shifts to 0x5E.
            crc ^= ucData;
            for (byte i = 0; i < 8; ++i)
            {
                if ((crc & 0x01) != 0)
                {
                    crc = (byte)((crc >> 1) ^ 0x8c);
                }
                else
                {
                    crc >>= 1;
                }
            }

            return crc;
        }

        public byte update(byte[] vaucBuffer)
        {
            int l = vaucBuffer.Length;

            for (int i = 0; i < l; i++)
            {
                update(vaucBuffer[i]);
            }

            return crc;
        }

        public byte update(byte[] vaucBuffer, int vnBufferLength)
        {
            for (int i = 0; i < vnBufferLength; i++)
            {
                update(vaucBuffer[i]);
            }

            return crc;
        }

        /// <summary>
        /// Reads buffer[start] through buffer[start + count - 1]; the caller keeps that range
        /// inside the array.
        /// </summary>
        public byte update(byte[] vaucBuffer, int start, int count)
        {
            for (int i = 0; i < count; i++)
            {
                update(vaucBuffer[start + i]);
            }

            return crc;
        }

        public byte getCRC()
        {
            return crc;
        }

        public static byte getCRC(byte[] vaucBuffer)
        {
            IButtonCRC crc = new IButtonCRC();
            return crc.update(vaucBuffer);
        }

        public static byte getCRC(byte[] vaucBuffer, int vnBufferLength)
        {
            IButtonCRC crc = new IButtonCRC();
            return crc.update(vaucBuffer, vnBufferLength);
        }
    }
}
