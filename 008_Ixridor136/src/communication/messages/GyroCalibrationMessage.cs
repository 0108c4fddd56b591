/*
 * Models a command with id 0x1F that carries no data, so encoding yields an empty array and
 * decoding reads nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class GyroCalibrationMessage
    {

    public static byte GYRO_CALIBRATION = 0x1F;


    public GyroCalibrationMessage()
    {
    }

    public GyroCalibrationMessage(byte[] buffer)
    {
    // Accepts only an empty array.
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    public GyroCalibrationMessage(GyroCalibrationMessage obj)
    {
    }

    public static int getSize()
    {
    return 0;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    // Fails only if position exceeds buffer.Length, since the required size is 0.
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

    public bool Equals(GyroCalibrationMessage obj)
    {
        // With no fields, equality is unconditional, even for a null obj.
        return true;
    }
}
}
