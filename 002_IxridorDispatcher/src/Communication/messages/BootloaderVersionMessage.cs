/*
 * Describes a device's identity and firmware version as a fixed 32-byte record. It holds device
 * and serial number as four-byte values, hardware and bootloader versions, eight option bytes, a
 * major/minor/patch version and a timestamp down to the minute. fromBuffer walks the fields in a
 * fixed order, advancing a local position by each field's width, and getBuffer writes them in that
 * same order. Any layout change must therefore touch fromBuffer, getBuffer and getSize together.
 * GETVERSION holds the command byte 0x01.
 */
namespace Ixridor_Dispatcher.Communication.messages
{
    public class BootloaderVersionMessage
    {
        public static byte GETVERSION = 0x01;

        /// <summary>
        /// Both long fields take four bytes on the wire.
        /// </summary>
        public long device;
        public int hardware_major;
        public int hardware_minor;
        public int bootloader_major;
        public int bootloader_minor;
        public long serialnumber;
        /// <summary>
        /// Starts as eight zeros so a freshly built message can be encoded and compared; fromBuffer
        /// replaces this array with the one getUInt8Array returns.
        /// </summary>
        public int[] options = new int[8];
        public int major;
        public int minor;
        public int patch;
        public int timestamp_year;
        public int timestamp_month;
        public int timestamp_day;
        public int timestamp_hour;
        public int timestamp_minute;

        public BootloaderVersionMessage()
        { 
        }

        public BootloaderVersionMessage(byte[] buffer)
        {
            if (buffer.Length != BootloaderVersionMessage.getSize())
                throw new System.Exception("messagesize(" + BootloaderVersionMessage.getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            this.fromBuffer(buffer, 0);
        }

        /// <summary>
        /// options is copied element by element into a new array, so changing the copy's options
        /// leaves the source untouched; the source must have at least eight entries or the indexing
        /// throws.
        /// </summary>
        public BootloaderVersionMessage(BootloaderVersionMessage obj)
        {
            this.device = obj.device;
            this.hardware_major = obj.hardware_major;
            this.hardware_minor = obj.hardware_minor;
            this.bootloader_major = obj.bootloader_major;
            this.bootloader_minor = obj.bootloader_minor;
            this.serialnumber = obj.serialnumber;
            this.options = new int[8];
            this.options[0] = obj.options[0];
            this.options[1] = obj.options[1];
            this.options[2] = obj.options[2];
            this.options[3] = obj.options[3];
            this.options[4] = obj.options[4];
            this.options[5] = obj.options[5];
            this.options[6] = obj.options[6];
            this.options[7] = obj.options[7];
            this.major = obj.major;
            this.minor = obj.minor;
            this.patch = obj.patch;
            this.timestamp_year = obj.timestamp_year;
            this.timestamp_month = obj.timestamp_month;
            this.timestamp_day = obj.timestamp_day;
            this.timestamp_hour = obj.timestamp_hour;
            this.timestamp_minute = obj.timestamp_minute;
        }

        public static int getSize()
        {
            // Sum of the field widths: 4 device + 4 one-byte versions + 4 serial + 8 options + 6
            // for major, minor and patch + 2 year + 4 one-byte time parts = 32.
            return 32;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Validates the whole 32-byte span up front, so every read below stays in range and a
            // short buffer fails before any field changes.
            if (position + BootloaderVersionMessage.getSize() > buffer.Length)
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + BootloaderVersionMessage.getSize() + " bytes)");

            this.device = NumberConvert.getUInt32(buffer, position);
            position += 4;

            this.hardware_major = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.hardware_minor = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.bootloader_major = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.bootloader_minor = NumberConvert.getUInt8(buffer, position);
            position += 1;

            // serialnumber occupies bytes 8–11, after device at 0–3 and the four version bytes at
            // 4–7.
            this.serialnumber = NumberConvert.getUInt32(buffer, position);
            position += 4;

            // The eight option bytes fill bytes 12–19, one byte per entry.
            this.options = NumberConvert.getUInt8Array(buffer, position, 8);
            position += 1 * 8;

            // major, minor and patch fill bytes 20–25, two bytes each.
            this.major = NumberConvert.getUInt16(buffer, position);
            position += 2;

            this.minor = NumberConvert.getUInt16(buffer, position);
            position += 2;

            this.patch = NumberConvert.getUInt16(buffer, position);
            position += 2;

            // The year takes bytes 26–27; month, day, hour and minute then take one byte each at
            // 28–31.
            this.timestamp_year = NumberConvert.getUInt16(buffer, position);
            position += 2;

            this.timestamp_month = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.timestamp_day = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.timestamp_hour = NumberConvert.getUInt8(buffer, position);
            position += 1;

            this.timestamp_minute = NumberConvert.getUInt8(buffer, position);
            position += 1;

        }

        /// <summary>
        /// Appends the fields in the same order and widths that fromBuffer reads them.
        /// </summary>
        public byte[] getBuffer()
        {
            System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt32(this.device));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.hardware_major));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.hardware_minor));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.bootloader_major));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.bootloader_minor));
            buffer.AddRange(NumberConvert.toBufferUInt32(this.serialnumber));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.options));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.major));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.minor));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.patch));
            buffer.AddRange(NumberConvert.toBufferUInt16(this.timestamp_year));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.timestamp_month));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.timestamp_day));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.timestamp_hour));
            buffer.AddRange(NumberConvert.toBufferUInt8(this.timestamp_minute));

            return buffer.ToArray();
        }

        /// <summary>
        /// Checks every scalar field and each of the eight option entries by index rather than the
        /// array reference, so two messages with separate but equal option arrays compare equal;
        /// obj must not be null.
        /// </summary>
        public bool Equals(BootloaderVersionMessage obj)
        {
            if (
                this.device.Equals(obj.device) &&
                this.hardware_major.Equals(obj.hardware_major) &&
                this.hardware_minor.Equals(obj.hardware_minor) &&
                this.bootloader_major.Equals(obj.bootloader_major) &&
                this.bootloader_minor.Equals(obj.bootloader_minor) &&
                this.serialnumber.Equals(obj.serialnumber) &&
                this.options[0].Equals(obj.options[0])&&
                this.options[1].Equals(obj.options[1])&&
                this.options[2].Equals(obj.options[2])&&
                this.options[3].Equals(obj.options[3])&&
                this.options[4].Equals(obj.options[4])&&
                this.options[5].Equals(obj.options[5])&&
                this.options[6].Equals(obj.options[6])&&
                this.options[7].Equals(obj.options[7]) &&
                this.major.Equals(obj.major) &&
                this.minor.Equals(obj.minor) &&
                this.patch.Equals(obj.patch) &&
                this.timestamp_year.Equals(obj.timestamp_year) &&
                this.timestamp_month.Equals(obj.timestamp_month) &&
                this.timestamp_day.Equals(obj.timestamp_day) &&
                this.timestamp_hour.Equals(obj.timestamp_hour) &&
                this.timestamp_minute.Equals(obj.timestamp_minute)
            )
                return true;
            return false;
        }
    }
}
