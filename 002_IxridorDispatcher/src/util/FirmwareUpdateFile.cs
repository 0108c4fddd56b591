/*
 * Writes and reads firmware images in a small container: a 4-byte length, a 1-byte CRC from
 * IButtonCRC, then the firmware bytes. readFile checks both header fields and returns only the
 * payload. It throws on a missing file, a size mismatch or a CRC mismatch.
 */
using Ixridor_Dispatcher.Communication;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixridor_Dispatcher.util
{
    class FirmwareUpdateFile
    {
        public static void writeFile(String filename, byte[] firmware)
        {
            List<byte> buffer = new List<byte>();

            byte crc = IButtonCRC.getCRC(firmware);

            buffer.AddRange(NumberConvert.toBufferUInt32(firmware.Length));
            buffer.AddRange(NumberConvert.toBufferUInt8(crc));
            buffer.AddRange(firmware);

            File.WriteAllBytes(filename, buffer.ToArray());
            
        }
      

        public static byte[] readFile(String filename)
        {

            if (File.Exists(filename) == false)
            {
                throw new Exception("Firmware file does not exist: " + filename);
            }

            byte[] buffer = File.ReadAllBytes(filename);
            long firmwarelength = NumberConvert.getUInt32(buffer, 0);
            int crc = NumberConvert.getUInt8(buffer, 4);
            // A 1000-byte image must come from a 1005-byte file; any other size throws.
            if (buffer.Length - 5 != firmwarelength)
            {
                throw new Exception("Firmware file size mismatch! Firmware file: " + filename + " Filesize (+5): " + buffer.Length + " Firmware size: " + firmwarelength);
            }
            buffer = buffer.Skip(5).ToArray();

            // The CRC is computed over the payload only, matching writeFile.
            if(crc != IButtonCRC.getCRC(buffer))
            {
                throw new Exception("CRC error! Firmware file: " + filename);

            }

            return buffer;


        }


    }
}
