/*
 * Computes a 16-bit CRC, most significant bit first, from a 256-entry table built once from the
 * given polynomial. Each checksum starts from the given initial value, and no final XOR is
 * applied.
 */
using System;
using System.Text;

namespace ProfiTX.util
{
    public class CRC16
    {
        private readonly ushort[] table = new ushort[256];
        private ushort initialValue;

        public CRC16(ushort poly, ushort initialValue)
        {
            this.initialValue = initialValue;
            ushort value, temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                value = 0;
                // Each entry is the CRC of byte i placed in the high half. For example, i = 1
                // reaches 0x8000 on the eighth step, so table[1] equals poly.
                temp = (ushort)(i << 8);
                for (byte j = 0; j < 8; ++j)
                {
                    if (((value ^ temp) & 0x8000) != 0)
                        value = (ushort)((value << 1) ^ poly);
                    else value <<= 1;
                    temp <<= 1;
                }
                table[i] = value;
            }
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = initialValue;

            for (int i = 0; i < bytes.Length; i++)
            {
                // crc >> 8 is at most 0xFF, so the index stays in 0..255, and the ushort cast
                // drops bits shifted past 16. An empty array returns initialValue.
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[i]))]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            ushort crc = ComputeChecksum(bytes);
            // Byte order follows BitConverter.IsLittleEndian, so the low byte comes first on
            // little-endian machines.
            return BitConverter.GetBytes(crc);
        }
    }
}
