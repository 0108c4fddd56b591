/*
 * Converts a small config write request to and from a fixed 8-byte layout under id 0x35:
 * configpart in byte 0, datasize in byte 1, dataoffset in bytes 2–3 and four data bytes in bytes
 * 4–7. fromBuffer and getBuffer use that same order, and getSize is the sum of the widths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class SingleConfigValueMessage
    {

    public static byte SETSINGLE_CONFIGVALUE = 0x35;

    public int configpart;
    public int datasize;
    public int dataoffset;
    /// <summary>
    /// Starts with four zeros. Equals and the copy constructor read indices 0 to 3, so a shorter
    /// array makes them throw IndexOutOfRangeException.
    /// </summary>
    public int[] data = new int[4];

    public SingleConfigValueMessage()
    {
    }

    public SingleConfigValueMessage(byte[] buffer)
    {
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    /// <summary>
    /// Allocates a new data array so the copy does not share it with obj.
    /// </summary>
    public SingleConfigValueMessage(SingleConfigValueMessage obj)
    {
        this.configpart = obj.configpart;
        this.datasize = obj.datasize;
        this.dataoffset = obj.dataoffset;
        this.data = new int[4];
        this.data[0] = obj.data[0];
        this.data[1] = obj.data[1];
        this.data[2] = obj.data[2];
        this.data[3] = obj.data[3];
    }

    public static int getSize()
    {
    // 1 + 1 + 2 + 4 = 8 bytes.
    return 8;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.configpart = NumberConvert.getUInt8(buffer, position);
        position+=1;
        this.datasize = NumberConvert.getUInt8(buffer, position);
        position+=1;
        this.dataoffset = NumberConvert.getUInt16(buffer, position);
        position+=2;
        // Four bytes are read regardless of datasize, which this class never uses to size or trim
        // data.
        this.data = NumberConvert.getUInt8Array(buffer, position, 4);
        position+=4;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt8(this.configpart));
        buffer.AddRange(NumberConvert.toBufferUInt8(this.datasize));
        buffer.AddRange(NumberConvert.toBufferUInt16(this.dataoffset));
        buffer.AddRange(NumberConvert.toBufferUInt8(this.data));
        return buffer.ToArray();
    }

    /// <summary>
    /// All four data entries are compared even when datasize is smaller than 4, so any difference
    /// in those bytes makes two messages unequal; a null obj throws.
    /// </summary>
    public bool Equals(SingleConfigValueMessage obj)
    {
        if (
            (this.configpart.Equals(obj.configpart))
           && (this.datasize.Equals(obj.datasize))
           && (this.dataoffset.Equals(obj.dataoffset))
           && (this.data[0].Equals(obj.data[0]))
           && (this.data[1].Equals(obj.data[1]))
           && (this.data[2].Equals(obj.data[2]))
           && (this.data[3].Equals(obj.data[3]))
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
