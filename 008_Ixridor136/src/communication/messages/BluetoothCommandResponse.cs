/*
 * Converts a numeric result and a reply string to and from a fixed 33-byte layout: result in byte
 * 0, reply in bytes 1–32. The byte-array constructor demands exactly 33 bytes, whereas fromBuffer
 * reads from any offset with enough room left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class BluetoothCommandResponse
    {


    public static byte BLUETOOTH_RESPONSE = 0x14;

    public int result;
    public string reply = "";

    public BluetoothCommandResponse()
    {
    }

    public BluetoothCommandResponse(byte[] buffer)
    {
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    public BluetoothCommandResponse(BluetoothCommandResponse obj)
    {
        this.result = obj.result;
        this.reply = obj.reply;
    }

    public static int getSize()
    {
    // 1 byte of result plus 32 bytes of reply.
    return 33;
    }

    /// <summary>
    /// position is passed by value, so the caller's offset is unchanged after the call; stepping
    /// through a stream means adding getSize() by hand.
    /// </summary>
    public void fromBuffer(byte[] buffer, int position)
    {
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.result = NumberConvert.getUInt8(buffer, position);
        position+=1;
        this.reply = NumberConvert.getString(buffer, position, 32);
        position+=32;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt8(this.result));
        buffer.AddRange(NumberConvert.toBufferString(this.reply, 32));
        return buffer.ToArray();
    }

    /// <summary>
    /// Compares reply with string.Equals, so the comparison is ordinal and case-sensitive; a null
    /// obj throws.
    /// </summary>
    public bool Equals(BluetoothCommandResponse obj)
    {
        if (
            (this.result.Equals(obj.result))
           && (this.reply.Equals(obj.reply))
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
