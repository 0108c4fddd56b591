/*
 * Uploads a firmware image to a device in bootloader mode and reports progress through
 * FirmwareUpdateProgress, whose action strings are keys. updateFromFile reads either an Intel HEX
 * file or the length-and-CRC container and splits the bytes into PAGESIZE pages. Each page goes
 * out as a BootloaderWriteFlashMessage, and one response is awaited per page. It then erases the
 * four pages after the image and sends the flash sign message. Any missing or negative response
 * stops the update with false, and the device must already be connected before the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Ixridor_Dispatcher.Communication;
using Ixridor_Dispatcher.Communication.messages;
using System.Linq;

namespace Ixridor_Dispatcher.util
{
    public class FirmwareUpdater
    {

        /// <summary>
        /// Bytes per flash page. Both the page count and each write message's data size come from
        /// it.
        /// </summary>
        public static int PAGESIZE = 256;

        /// <summary>
        /// Returns true only when every write and erase was acknowledged with result 0. A missing
        /// file or a disconnected device returns false before anything is sent. Exceptions from the
        /// readers, such as a CRC error, are not caught here.
        /// </summary>
        public static bool updateFromFile(FirmwareUpdateProgress progress, String filename)
        {
            bool intelHex = false;
            progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_READ_FIRMWARE");
            progress.setFirmwareUpdateProgress(0);

            // Parse Firmware
            if (File.Exists(filename) == false)
            {
                progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_READ_NOTFOUND");
                return false;
            }
            List<byte> buffer = new List<byte>();
            // The file type is chosen by the .hex extension, ignoring case. The flags byte of each
            // write records which reader was used.
            if (filename.ToLower().EndsWith(".hex"))
            {
                IntelHexFile hexfile = new IntelHexFile();
               
              
                hexfile.read(filename);
                buffer.AddRange(hexfile.getBuffer());
                intelHex = true;
            }
            else
            {
              
                buffer.AddRange(FirmwareUpdateFile.readFile(filename));
            }

            progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_CALCULATE");
            // Rounds up: 600 bytes give 2 full pages, and 512 is below 600, so pages becomes 3.
            int pages = buffer.Count / PAGESIZE;
            if (pages * PAGESIZE < buffer.Count)
            {
                pages++;
            }
            progress.setFirmwareUpdateProgressMaximum(pages);

            // Upload Firmware
            if (IxridorDevice.getInstance().connected() == false)
            {
                progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_IXRIDOR_NOT_READY");
                return false;
            }

            IxridorDevice.getInstance().setTimeout(2000);
        
            int page = 0;
            // Writes full pages only. With 600 bytes, pages 0 and 1 go here and 88 bytes remain
            // for the padded write below.
            while (buffer.Count >= PAGESIZE)
            {
                byte[] pageData = buffer.GetRange(0, PAGESIZE).ToArray();
                BootloaderWriteFlashMessage writeMessage = new BootloaderWriteFlashMessage(PAGESIZE);
                writeMessage.page = page;
                writeMessage.flags = intelHex ? 0 : 1;
                writeMessage.data = pageData;
                progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_SEND_DATA", (page+1)+"/"+pages);
                IxridorDevice.getInstance().sendMessage(BootloaderWriteFlashMessage.WRITEFLASH, writeMessage.getBuffer());
                Message message = IxridorDevice.getInstance().readMessage();
                // No reply, or a reply with another message ID, counts as no acknowledgement. A
                // reply with a nonzero result counts as a write error.
                if (message != null && message.messageID == BootloaderWriteFlashMessageResponse.WRITEFLASH)
                {
                    BootloaderWriteFlashMessageResponse resultMessage = new BootloaderWriteFlashMessageResponse(message.data);
                    if (resultMessage.result != 0)
                    {
                        progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_SEND_DATA_ERROR", (page + 1).ToString());
                        return false;
                    }
                }
                else
                {
                    progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_SEND_DATA_ERROR_NO_ACK", (page + 1).ToString());
                    return false;
                }

                progress.setFirmwareUpdateProgress(page + 1);
              
                // The sent page is removed from the front, so the next page always starts at index
                // 0.
                buffer = buffer.Skip(PAGESIZE).ToList();
                page++;
            }

            // Only a partial last page reaches here. An image that is an exact multiple of
            // PAGESIZE skips this block.
            if (buffer.Count > 0)
            {
                BootloaderWriteFlashMessage writeMessage = new BootloaderWriteFlashMessage(PAGESIZE);
                writeMessage.page = page;
                writeMessage.flags = intelHex ? 0 : 1;
                writeMessage.data = buffer.ToArray();
                // Pads to a full page with 0xFF: 88 remaining bytes get 168 padding bytes.
                if (writeMessage.data.Length < PAGESIZE)
                {
                    byte[] additional = new byte[PAGESIZE - writeMessage.data.Length];

                    for (int i = 0; i < additional.Length; i++)
                    {
                        additional[i] = 0xFF;
                    }

                    List<byte> data = new List<byte>();
                    data.AddRange(writeMessage.data);
                    data.AddRange(additional);
                    writeMessage.data = data.ToArray();

                }
                progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_SEND_DATA", (page + 1) + "/" + pages);
                IxridorDevice.getInstance().sendMessage(BootloaderWriteFlashMessage.WRITEFLASH, writeMessage.getBuffer());
                progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_SEND_DATA_WAIT_ACK", (page + 1) + "/" + pages);
                Message message = IxridorDevice.getInstance().readMessage();
                if (message != null && message.messageID == BootloaderWriteFlashMessageResponse.WRITEFLASH)
                {
                    BootloaderWriteFlashMessageResponse resultMessage = new BootloaderWriteFlashMessageResponse(message.data);
                    if (resultMessage.result != 0)
                    {
                        progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_SEND_DATA_ERROR", (page + 1).ToString());
                        return false;
                    }
                }
                else
                {
                    progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_SEND_DATA_ERROR_NO_ACK", (page + 1).ToString());
                    return false;
                }
                progress.setFirmwareUpdateProgress(page + 1);

            }
            //check 
            progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_CHECK_FIRMWARE");
            // Erases the four pages after the last written page. The error
            // message reports page+1 and not the failing page.
            int first = buffer.Count > 0 ? page + 1 : page;
            // With 600 bytes the last page written is 2, so pages 3 to 6 are erased. With exactly
            // 512 bytes page ends at 2 with nothing left over, so pages 2 to 5 are erased.
            for (int i = first; i < first + 4; i++)
            {
                progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_CHECK_FIRMWARE", i.ToString());
                BootloaderEraseFlashMessage eMessage = new BootloaderEraseFlashMessage();
                eMessage.page = i;
                IxridorDevice.getInstance().sendMessage(BootloaderEraseFlashMessage.ERASEFLASH, eMessage.getBuffer());
                Message message = IxridorDevice.getInstance().readMessage();
                if (message != null && message.messageID == BootloaderEraseFlashMessageResponse.ERASEFLASH)
                {
                    BootloaderEraseFlashMessageResponse result = new BootloaderEraseFlashMessageResponse(message.data);
                    if (result.result != 0)
                    {
                        progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_CHECK_FIRMWARE_ERROR", (page+1).ToString());
                        return false;
                    }
                }
                else
                {
                    progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_CHECK_FIRMWARE_ERROR_NO_ACK", (page + 1).ToString());
                    return false;
                }

            }

            // set flag
            BootloaderFlashSignMessage fMessage = new BootloaderFlashSignMessage();
            fMessage.sign = 0xA5;
            // Sent last and without reading a reply; true is returned whatever the device answers.
            IxridorDevice.getInstance().sendMessage(BootloaderFlashSignMessage.SETFLASHSIGN, fMessage.getBuffer());


            progress.setFirmwareUpdateAction("FIRMWAREUPDATE_ACTION_READY");
            return true;

        }


        /// <summary>
        /// Receives status updates. text is a key, and replacement is an optional value such as
        /// "3/7" for page progress.
        /// </summary>
        public interface FirmwareUpdateProgress
        {
            void setFirmwareUpdateAction(String text, String replacement = "");

            void setFirmwareUpdateProgress(int progress);

            void setFirmwareUpdateProgressMaximum(int progressMax);
        }

        /// <summary>
        /// Wire form of one flash write: a 2-byte page number, a 1-byte flags value, then exactly
        /// datasize data bytes.
        /// </summary>
        public class BootloaderWriteFlashMessage
        {
            public static byte WRITEFLASH = 0x03;

            public int page;
            public int flags;
            public byte[] data;

            /// <summary>
            /// Fixes the data length for getSize, fromBuffer and getBuffer. It is set by the two
            /// sized constructors.
            /// </summary>
            private int datasize = 0;
            public BootloaderWriteFlashMessage(int datasize)
            {

                this.datasize = datasize;
                this.data = new byte[datasize];
            }


            public BootloaderWriteFlashMessage(int datasize, byte[] buffer)
            {
                this.datasize = datasize;
                this.data = new byte[datasize];
                // The buffer must hold exactly one message, so 256 data bytes need a 259-byte
                // buffer.
                if (buffer.Length != getSize())
                {
                    throw new Exception("messagesize(" + this.getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
                }
                fromBuffer(buffer, 0);
            }

            /// <summary>
            /// Copies page and flags and shares the same data array instead of copying it.
            /// </summary>
            public BootloaderWriteFlashMessage(BootloaderWriteFlashMessage obj)
            {
                this.page = obj.page;
                this.flags = obj.flags;
                this.data = obj.data;
            }

            public int getSize()
            {
                return this.datasize + 3;
            }

            /// <summary>
            /// Reads page, flags and data from position, in that order. It throws when fewer than
            /// getSize bytes remain.
            /// </summary>
            public void fromBuffer(byte[] buffer, int position)
            {
                if (position + this.getSize() > buffer.Length)
                {
                    throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + this.getSize() + " bytes)");
                }

                this.page = NumberConvert.getUInt16(buffer, position); position += 2;
                this.flags = NumberConvert.getUInt8(buffer, position); position += 1;
                this.data = NumberConvert.getBuffer(buffer, position, datasize); position += datasize;



            }

            public byte[] getBuffer()
            {
                List<byte> buffer = new List<byte>();

                buffer.AddRange(NumberConvert.toBufferUInt16(this.page));
                buffer.AddRange(NumberConvert.toBufferUInt8(this.flags));
                buffer.AddRange(NumberConvert.toBuffer(data, this.datasize));

                return buffer.ToArray();
            }

            public Boolean Equals(BootloaderWriteFlashMessage obj)
            {
                if (this.page.Equals(obj.page) &&
                    this.flags.Equals(obj.flags) &&
                    this.data.Equals(obj.data))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
