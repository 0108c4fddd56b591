/*
 * Holds a message as an ID byte plus payload, and checks whether the payload's first two bytes,
 * read little-endian, equal a version.
 */
namespace Ixridor_1_3_6.communication
{
    public class Message
    {
        public static byte HEADERSYNC = 0xCB;

        public byte messageID;
        public byte[] data;

        /// <summary>
        /// A null or shorter-than-two-byte payload gives false instead of throwing.
        /// </summary>
        public bool isVersion(int version)
        {
            bool retVal = false;
            if (data != null && data.Length >= 2 && NumberConvert.getUInt16(data, 0) == version)
            {
                retVal = true;
            }
            return retVal;
        }
        public bool isMessageIDVersion(byte messageid, int version)
        {
            bool retVal = false;
            if (messageID == messageid && data != null && data.Length >= 2 && NumberConvert.getUInt16(data, 0) == version)
            {
                retVal = true;
            }
            return retVal;
        }
    }
}
