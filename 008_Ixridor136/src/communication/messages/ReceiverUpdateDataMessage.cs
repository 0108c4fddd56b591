/*
 * Wraps a single text field, command, in a fixed 64-byte payload under id 0x1A. Decoding and
 * encoding both use a width of 64, which is also the whole of getSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ReceiverUpdateDataMessage
    {

    /// <summary>
    /// Same value as ReceiverUpdateDataResponse.RECEIVERUPDATE_DATA_RESPONSE.
    /// </summary>
    public static byte RECEIVERUPDATE_DATA = 0x1A;

    public string command = "";

    public ReceiverUpdateDataMessage()
    {
    }

    public ReceiverUpdateDataMessage(byte[] buffer)
    {
    // Requires exactly 64 bytes; only fromBuffer tolerates a longer buffer.
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    /// <summary>
    /// Strings are immutable, so sharing the reference with obj is enough for an independent copy.
    /// </summary>
    public ReceiverUpdateDataMessage(ReceiverUpdateDataMessage obj)
    {
        this.command = obj.command;
    }

    public static int getSize()
    {
    return 64;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.command = NumberConvert.getString(buffer, position, 64);
        position+=64;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferString(this.command, 64));
        return buffer.ToArray();
    }

    /// <summary>
    /// Uses an ordinal, case-sensitive string comparison; a null obj throws.
    /// </summary>
    public bool Equals(ReceiverUpdateDataMessage obj)
    {
        if (
            (this.command.Equals(obj.command))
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
