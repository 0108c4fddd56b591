/*
 * Converts a baud rate and a timeout to and from a fixed 6-byte layout under id 0x1D: baudrate in
 * bytes 0–3, timeout in bytes 4–5. The byte-array constructor requires exactly 6 bytes, while
 * fromBuffer reads at any offset that leaves 6 bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ReceiverTunnelMessage
    {

    public static byte RECEIVERTUNNEL_START = 0x1D;

    /// <summary>
    /// Held as a long but occupies 4 bytes when encoded.
    /// </summary>
    public long baudrate;
    /// <summary>
    /// Held as an int but occupies 2 bytes when encoded.
    /// </summary>
    public int timeout;

    public ReceiverTunnelMessage()
    {
    }

    public ReceiverTunnelMessage(byte[] buffer)
    {
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    public ReceiverTunnelMessage(ReceiverTunnelMessage obj)
    {
        this.baudrate = obj.baudrate;
        this.timeout = obj.timeout;
    }

    public static int getSize()
    {
    // 4 bytes of baudrate + 2 bytes of timeout = 6.
    return 6;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.baudrate = NumberConvert.getUInt32(buffer, position);
        position+=4;
        this.timeout = NumberConvert.getUInt16(buffer, position);
        position+=2;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt32(this.baudrate));
        buffer.AddRange(NumberConvert.toBufferUInt16(this.timeout));
        return buffer.ToArray();
    }

    /// <summary>
    /// Overload only, not an override of object.Equals; a null obj throws.
    /// </summary>
    public bool Equals(ReceiverTunnelMessage obj)
    {
        if (
            (this.baudrate.Equals(obj.baudrate))
           && (this.timeout.Equals(obj.timeout))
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
