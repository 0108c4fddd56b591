/*
 * Carries a one-byte mode under id 0x19 in a fixed 1-byte layout, read by fromBuffer and written
 * by getBuffer through the UInt8 helpers. The byte-array constructor accepts only a 1-byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ReceiverUpdateMessage
    {


    /// <summary>
    /// Same value as ReceiverUpdateResponse.RECEIVERUPDATE_RESPONSE.
    /// </summary>
    public static byte RECEIVERUPDATE_COMMAND = 0x19;

    /// <summary>
    /// Kept as an int, though its encoded form occupies one byte.
    /// </summary>
    public int mode;

    public ReceiverUpdateMessage()
    {
    }

    public ReceiverUpdateMessage(byte[] buffer)
    {
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    public ReceiverUpdateMessage(ReceiverUpdateMessage obj)
    {
        this.mode = obj.mode;
    }

    public static int getSize()
    {
    return 1;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    // For a 1-byte buffer, position 0 passes and position 1 throws because 1 + 1 > 1.
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.mode = NumberConvert.getUInt8(buffer, position);
        position+=1;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt8(this.mode));
        return buffer.ToArray();
    }

    public bool Equals(ReceiverUpdateMessage obj)
    {
        if (
            (this.mode.Equals(obj.mode))
        )
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
}
