/*
 * Models a command with id 0x18 and no payload: getSize is 0, getBuffer returns an empty array,
 * and any two instances compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class CalibrateACCMessage
    {

    public static byte CALIBRATE_ACC = 0x18;


    public CalibrateACCMessage()
    {
    }

    public CalibrateACCMessage(byte[] buffer)
    {
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    public CalibrateACCMessage(CalibrateACCMessage obj)
    {
    }

    public static int getSize()
    {
    return 0;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    // With a size of 0 this fails only when position lies beyond the end of buffer; nothing is
    // read afterwards.
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        return buffer.ToArray();
    }

    public bool Equals(CalibrateACCMessage obj)
    {
        // No fields exist, so equality is unconditional; obj is never dereferenced, so a null obj
        // also yields true.
        return true;
    }
}
}
