/*
 * Wraps a single unsigned byte, fullcalibration, as a one-byte payload. It uses the same
 * exact-length constructor, offset-based fromBuffer, getBuffer, copy constructor and Equals as the
 * other message types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_1_1.communication.messages
{
    public class RCInputCalibrationMessage
    {

    /// <summary>
    /// 0x1B is 27. It is a static value kept beside the layout and is not written by getBuffer.
    /// </summary>
    public static byte RCINPUT_CALIBRATION = 0x1B;

    public int fullcalibration;

    public RCInputCalibrationMessage()
    {
    }

    public RCInputCalibrationMessage(byte[] buffer)
    {
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    public RCInputCalibrationMessage(RCInputCalibrationMessage obj)
    {
        this.fullcalibration = obj.fullcalibration;
    }

    public static int getSize()
    {
    return 1;
    }

    /// <summary>
    /// Needs one byte from position onward: a 1-byte buffer passes at position 0 and throws at
    /// position 1.
    /// </summary>
    public void fromBuffer(byte[] buffer, int position)
    {
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.fullcalibration = NumberConvert.getUInt8(buffer, position);
        position+=1;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt8(this.fullcalibration));
        return buffer.ToArray();
    }

    /// <summary>
    /// Equal when the single byte value matches. A null obj throws NullReferenceException.
    /// </summary>
    public bool Equals(RCInputCalibrationMessage obj)
    {
        if (
            (this.fullcalibration.Equals(obj.fullcalibration))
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
