/*
 * Holds one frame's ID and payload as sent or read by IxridorDevice, and checks the version number
 * carried in the payload's first two bytes.
 */
using System;

namespace Ixridor_1_1_1.communication
{
    public class Message
    {
        public static byte HEADERSYNC = 0xcb;

        public byte messageID;

        public byte[] data;

        /// <summary>
        /// False for a null payload or one shorter than two bytes; otherwise compares
        /// NumberConvert.getUInt16 of bytes 0 and 1 with version.
        /// </summary>
        public Boolean isVersion(int version)
        {
            Boolean result = false;
            if ((data != null) && (data.Length >= 2))
            {
                if (NumberConvert.getUInt16(data, 0) == version)
                {
                    result = true;
                }
            }
            return result;
        }

        public Boolean isMessageIDVersion(byte messageid, int version)
        {
            Boolean result = false;
            if (messageID == messageid)
            {
                if ((data != null) && (data.Length >= 2))
                {
                    if (NumberConvert.getUInt16(data, 0) == version)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }
    }
}
