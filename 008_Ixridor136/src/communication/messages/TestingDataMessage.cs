/*
 * Carries one 4-byte value, data, in a fixed 4-byte layout. Three ids, TESTING_ROTATE,
 * TESTING_RESET_INTEGRATOR and TESTING_DELAY_LOOP, share this class, so nothing in the encoded
 * bytes tells them apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class TestingDataMessage
    {


    public static byte TESTING_ROTATE = 0xfa;

    public static byte TESTING_RESET_INTEGRATOR = 0xfb;

    public static byte TESTING_DELAY_LOOP = 0xfc;

    /// <summary>
    /// Held as a long but read with getInt32 and written with toBufferInt32, so it occupies 4 bytes
    /// when encoded.
    /// </summary>
    public long data;

    public TestingDataMessage()
    {
    }

    public TestingDataMessage(byte[] buffer)
    {
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    public TestingDataMessage(TestingDataMessage obj)
    {
        this.data = obj.data;
    }

    public static int getSize()
    {
    return 4;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    // For a 4-byte buffer only position 0 passes; position 1 gives 1 + 4 > 4 and throws.
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.data = NumberConvert.getInt32(buffer, position);
        position+=4;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferInt32(this.data));
        return buffer.ToArray();
    }

    public bool Equals(TestingDataMessage obj)
    {
        if (
            (this.data.Equals(obj.data))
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
