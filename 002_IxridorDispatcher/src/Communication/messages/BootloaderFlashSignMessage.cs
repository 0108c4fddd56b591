/*
 * Wraps a single one-byte sign value that goes with the SETFLASHSIGN command byte 6. The
 * byte-array constructor demands exactly one byte, fromBuffer reads it at any offset that still
 * fits, and getBuffer writes it back.
 */
using System;
using System.Collections.Generic;

namespace Ixridor_Dispatcher.Communication.messages
{
public class BootloaderFlashSignMessage
{
public int sign;

public BootloaderFlashSignMessage()
{
}

public BootloaderFlashSignMessage(byte[] buffer)
{
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
}

public BootloaderFlashSignMessage(BootloaderFlashSignMessage obj)
{
    sign = obj.sign;
}

public static byte SETFLASHSIGN = 6;

public static int getSize()
{
    return 1;
}

public void fromBuffer(byte[] buffer, int position)
{
    // Example: a three-byte buffer accepts positions 0 to 2; position 3 throws because 3 + 1 > 3.
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
    sign = NumberConvert.getUInt8(buffer, position);
    position += 1;
}

public byte[] getBuffer()
{
    List<byte> buffer = new List<byte>();
    buffer.AddRange(NumberConvert.toBufferUInt8(sign));
    return buffer.ToArray();
}

/// <summary>
/// Equality depends on sign alone, and a null argument throws.
/// </summary>
public Boolean Equals(BootloaderFlashSignMessage obj)
{
    if (sign.Equals(obj.sign))
    {
        return true;
    }
    return false;
}
}//end of class
}
