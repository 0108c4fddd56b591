using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Tests.ProfiTX
{
    /// <summary>
    /// Stands in for the transmitter's USB drive: a temporary folder with its AUDIO, DATA and
    /// UPDATE folders, and model files as the transmitter writes them.
    /// </summary>
    public sealed class TransmitterDrive : IDisposable
    {
        public readonly string Root = Directory.CreateTempSubdirectory("profitx").FullName;

        public TransmitterDrive()
        {
            foreach (string folder in new[] { "AUDIO", "DATA", "UPDATE" })
                Directory.CreateDirectory(System.IO.Path.Combine(Root, folder));
        }

        public string Path(params string[] parts)
        {
            return System.IO.Path.Combine(new[] { Root }.Concat(parts).ToArray());
        }

        public string Add(byte[] data, params string[] parts)
        {
            string file = Path(parts);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data);
            return file;
        }

        /// <summary>
        /// A 1536-byte (version 2) model file: type at byte 1, the name space-padded at 2..19, the
        /// other texts spaces, the checksum low byte first at 1534.
        /// </summary>
        public static byte[] Model(string name, byte type)
        {
            byte[] data = Enumerable.Repeat((byte)0x20, 1536).ToArray();
            data[0] = 0;
            data[1] = type;
            Encoding.ASCII.GetBytes(name).CopyTo(data, 2);
            ushort crc = Crc(data, 1534);
            data[1534] = (byte)crc;
            data[1535] = (byte)(crc >> 8);
            return data;
        }

        /// <summary>
        /// The model checksum: CRC-16/MCRF4XX (reflected 0x1021, start 0xFFFF) with its 16 bits
        /// reversed, worked out here on its own to check the product's.
        /// </summary>
        public static ushort Crc(byte[] data, int length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
            }
            int reversed = 0;
            for (int bit = 0; bit < 16; bit++)
                reversed |= ((crc >> bit) & 1) << (15 - bit);
            return (ushort)reversed;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
