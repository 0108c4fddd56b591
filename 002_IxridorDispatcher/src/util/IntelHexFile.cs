/*
 * Parses an Intel HEX file into one contiguous byte image. Every line starting with ':' must pass
 * the record checksum. Data records (type 00) are appended in address order, starting at the first
 * data record's address, with gaps filled with 0xFF. An end record (type 01) marks the file as
 * finished. Other record types are read past without effect, so only the 16-bit record addresses
 * count. getBuffer returns the bytes collected so far.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixridor_Dispatcher.util
{
    class IntelHexFile
    {
        private List<byte> hexData = new List<byte>();
        /// <summary>
        /// The first data record's address becomes the image base, and hexData index 0 corresponds
        /// to it.
        /// </summary>
        bool adressStartFound = false;
        int adressStart = 0;

        /// <summary>
        /// Returns true when an end record was seen. Checksum and ordering errors throw.
        /// </summary>
        public Boolean read(String file)
        {
            Boolean finished = false;
            StreamReader sr = new StreamReader(file);
            String line = sr.ReadLine();
           
            while (line != null)
            {
                /* little control sum test */
                if (line.StartsWith(":"))
                {
                    String data = line.Substring(1);
                    byte crc=  Convert.ToByte(data.Substring(data.Length - 2, 2) ,16);
                    // The byte count, excluding the trailing checksum.
                    int size = data.Length/2 -1;
                    int crc2 = 0;
                    for(int i = 0; i< size; i++)
                    {
                        byte b = Convert.ToByte(data.Substring(i * 2, 2), 16);
                        crc2 +=  b;
                    }
                    // Two's complement of the low byte of the sum. Example: bytes 03 00 30 00 02
                    // 33 7A sum to 0xE2, giving 0x1D + 1 = 0x1E. The mask below turns a sum ending
                    // in 0x00 into 0x00 instead of 0x100.
                    crc2 = ( ((crc2 & 0xFF) ^ 0xFF) & 0xFF )  + 1 ;
                    crc2 &= 0xFF;
                    if (crc2 != crc)
                    {
                        throw new Exception("Error parsing intel hex - crc check failed");
                    }
                }

                /* read the data */
                if(line.Length >= 11 && line.StartsWith(":"))
                {
                   String lenStr = line.Substring(1, 2);
                    String addrStr = line.Substring(3, 4);
                    String typeStr = line.Substring(7, 2);
                    
                    if (typeStr == "00")
                    {
                        
                        int address = Convert.ToInt32(addrStr, 16);
                        int length = Convert.ToByte(lenStr, 16);

                        String dataStr = line.Substring(9, length * 2);
                        byte[] buffer = new byte[length];
                        for (int i = 0; i < length; i++)
                        {
                            buffer[i] = Convert.ToByte(dataStr.Substring(i * 2, 2), 16);
                        }
                        
                        if (this.adressStartFound == false)
                        {
                            this.adressStartFound = true;
                            this.adressStart = address;
                        }
                        
                        // A record behind the current end throws, and one past it is preceded by
                        // 0xFF bytes. Example: with base 0x0000, 16 bytes read and the next record
                        // at 0x0020, 16 fill bytes are added.
                        if (address != this.adressStart + this.hexData.Count)
                        {
                            if (address < this.adressStart + this.hexData.Count)
                            {
                                throw new Exception("Error parsing intel hex - adress positioning problem");
                            }
                            byte[] modBuffer = new byte[address - (this.hexData.Count + this.adressStart)];
                            for (int i = 0; i < modBuffer.Length; i++)
                            {
                                modBuffer[i] = 0xFF;
                            }
                            this.hexData.AddRange(modBuffer);

                        }
                        hexData.AddRange(buffer);
                    }
                    else if (typeStr == "01")
                    {
                        finished = true;
                    }
                }

                line = sr.ReadLine();
            }

            sr.Close();

            return finished;
        }

        public byte[] getBuffer()
        {
            return hexData.ToArray();
        }
    }
}
