/*
 * Carries a one-byte state under id 0x1E in a fixed 1-byte payload; fromBuffer reads it from
 * position and getBuffer writes it back, both through the UInt8 helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ServoOutputDisableMessage
    {


    public static byte SERVO_OUTPUT_DISABLE = 0x1E;

    /// <summary>
    /// Held as an int, though its encoded form is a single byte.
    /// </summary>
    public int state;

    public ServoOutputDisableMessage()
    {
    }

    public ServoOutputDisableMessage(byte[] buffer)
    {
    // Only a 1-byte array passes; longer buffers must go through fromBuffer with an offset.
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    /// <summary>
    /// Copying state makes the whole copy; no other state exists.
    /// </summary>
    public ServoOutputDisableMessage(ServoOutputDisableMessage obj)
    {
        this.state = obj.state;
    }

    public static int getSize()
    {
    return 1;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.state = NumberConvert.getUInt8(buffer, position);
        position+=1;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt8(this.state));
        return buffer.ToArray();
    }

    /// <summary>
    /// A null obj throws NullReferenceException.
    /// </summary>
    public bool Equals(ServoOutputDisableMessage obj)
    {
        if (
            (this.state.Equals(obj.state))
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
