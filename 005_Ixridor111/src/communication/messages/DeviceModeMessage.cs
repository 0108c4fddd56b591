/*
 * A one-byte message carrying a device mode, plus command byte constants; the bytes are converted
 * to and from the mode field through NumberConvert.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_1_1.communication.messages
{
    public class DeviceModeMessage
    {
        public static byte GETDEVICEMODE           = 0x00;
        public static byte START_BOOTLOADER        = 0x02;
        public static byte RESTART_APPLICATION     = 0x12;

        public int mode;

        public DeviceModeMessage()
        {
        }
        /// <summary>
        /// Accepts only a buffer whose length equals getSize, one byte; any other length throws
        /// before parsing.
        /// </summary>
        public DeviceModeMessage(byte[] buffer)
        {
            if(buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize().ToString() + " bytes) not equal to buffersize(" + buffer.Length.ToString() + " bytes)");
            fromBuffer(buffer, 0);
        }
        public DeviceModeMessage(DeviceModeMessage obj)
        {
            this.mode = obj.mode;
        }
        public static int getSize()
        {
            return sizeof(byte);
        }
        public void fromBuffer(byte[] buffer, int position)
        {
            // The check adds position, so the mode byte can be read from inside a longer buffer,
            // as long as position is within it.
            if (position + DeviceModeMessage.getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + DeviceModeMessage.getSize().ToString() + " bytes)");
            this.mode = NumberConvert.getUInt8(buffer, position);
            position += sizeof(byte);
        }
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferUInt8(this.mode));
            return buffer.ToArray();
        }
        /// <summary>
        /// Compares only mode. obj must not be null, because its field is read directly.
        /// </summary>
        public bool Equals(DeviceModeMessage obj) 
		{
			if ((this.mode.Equals(obj.mode)))
			{
				return true;
			}
			return false;
		}
    }
}
