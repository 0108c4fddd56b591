/*
 * Computes an 8-bit CRC, shifting right with polynomial 0x8C; the running value lives in crc and
 * starts at zero, so repeated update calls on one instance extend one checksum, while the static
 * getCRC helpers use a fresh instance.
 */
namespace Ixridor_1_3_6.communication
{
    class IButtonCRC
    {
        private byte crc;

        /// <summary>
        /// Example from zero with byte 0x01: the eight shift steps give 0x8C, 0x46, 0x23, 0x9D,
        /// 0xC2, 0x61, 0xBC, 0x5E.
        /// </summary>
        public byte update(byte ucData)
        {
            crc = (byte)(crc ^ ucData);
            for (byte i = 0; i < 8; i++)
            {
                if ((crc & 0x01) != 0)
                    crc = (byte)((crc >> 1) ^ 0x8C);
                else
                    crc >>= 1;
            }
            return (crc);
        }

        public byte update(byte[] vaucBuffer)
        {
            for (int i = 0; i < vaucBuffer.Length; i++)
                this.update(vaucBuffer[i]);
            return (crc);
        }

        public byte update(byte[] vaucBuffer, int vnBufferLength)
        {
            for (int i = 0; i < vnBufferLength; i++)
                this.update(vaucBuffer[i]);
            return (crc);
        }

        /// <summary>
        /// start is an absolute index; a count of zero leaves the CRC unchanged.
        /// </summary>
        public byte update(byte[] vaucBuffer, int start, int count)
        {
            for (int i = 0; i < count; i++)
                this.update(vaucBuffer[start + i]);
            return (crc);
        }

        public byte getCRC()
        {
            return crc;
        }

        public static byte getCRC(byte[] vaucBuffer)
        {
            IButtonCRC calc = new IButtonCRC();
            return calc.update(vaucBuffer);
        }

        public static byte getCRC(byte[] vaucBuffer, int vnBufferLength)
        {
            IButtonCRC calc = new IButtonCRC();
            return calc.update(vaucBuffer, vnBufferLength);
        }
    }
}
