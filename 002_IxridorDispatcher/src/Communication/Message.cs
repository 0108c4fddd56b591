/*
 * Holds one device message as an ID byte plus a payload, and checks whether the payload's first
 * two bytes, read by NumberConvert.getUInt16 at offset 0, equal a given version, optionally
 * together with a matching message ID.
 */
using Ixridor_Dispatcher.Communication;

namespace Ixridor_Dispatcher.Communication
{   
    public class Message
    {
        public static byte HEADERSYNC = 0xCB;
        
        public byte messageID;
        public byte[] data;

        public bool isVersion(int version)
        {
            bool ret = false;

            // A null payload or one shorter than two bytes counts as no match and is never read.
            if (data != null && data.Length >= 2 && NumberConvert.getUInt16(data, 0) == version)
            {
                ret = true;
            }

            return ret;
        }

        public bool isMessageIDVersion(byte messageid, int version)
        {
            bool ret = false;

            if (messageID == messageid && data != null && data.Length >= 2 && NumberConvert.getUInt16(data, 0) == version)
            {
                ret = true;
            }

            return ret;
        }
    }
}
