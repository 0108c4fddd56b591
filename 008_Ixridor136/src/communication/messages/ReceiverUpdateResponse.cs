/*
 * Carries a one-byte result under id 0x19, the same id as ReceiverUpdateMessage. Encoding and
 * decoding use the UInt8 helpers over a fixed 1-byte layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ReceiverUpdateResponse
    {


    public static byte RECEIVERUPDATE_RESPONSE = 0x19;

    public int result;

    public ReceiverUpdateResponse()
    {
    }

    public ReceiverUpdateResponse(byte[] buffer)
    {
    // An empty or longer array throws here, even though fromBuffer would accept a longer one.
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    /// <summary>
    /// Copies only result, since there is no other state.
    /// </summary>
    public ReceiverUpdateResponse(ReceiverUpdateResponse obj)
    {
        this.result = obj.result;
    }

    public static int getSize()
    {
    return 1;
    }

    /// <summary>
    /// position is local, so the caller's offset does not move.
    /// </summary>
    public void fromBuffer(byte[] buffer, int position)
    {
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.result = NumberConvert.getUInt8(buffer, position);
        position+=1;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt8(this.result));
        return buffer.ToArray();
    }

    /// <summary>
    /// Overload of Equals; a null obj throws NullReferenceException.
    /// </summary>
    public bool Equals(ReceiverUpdateResponse obj)
    {
        if (
            (this.result.Equals(obj.result))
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
