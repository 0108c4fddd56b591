/*
 * Holds one snapshot of RC input channels and converts it to and from a fixed 74-byte image.
 * fromBuffer reads the version, then the raw channels, then the processed channels, and getBuffer
 * writes them in that same order, so the two methods must change together. The byte-array
 * constructor checks for an exact length and then reads at offset 0, while fromBuffer on its own
 * accepts a longer buffer and a start position. The copy constructor and Equals work on fixed
 * indices 0 to 17, so both rely on each array holding 18 entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// Answer to GETRAWRCINPUT, 74 bytes: a 2-byte version, 18 unsigned 16-bit raw channels and 18
    /// signed 16-bit processed channels.
    /// </summary>
    public class RAWRCInputMessage
    {
    /// <summary>
    /// Static and not readonly, so changing it at runtime changes the version that every instance
    /// created afterwards starts with.
    /// </summary>
    public static int VERSION = 1;



    /// <summary>
    /// A command code, 17 in decimal, that is never written by getBuffer and takes no space in the
    /// 74 bytes.
    /// </summary>
    public static byte GETRAWRCINPUT = 0x11;

    /// <summary>
    /// New instances start with the current VERSION; fromBuffer replaces it with the version in the
    /// buffer.
    /// </summary>
    public int version = VERSION;
    /// <summary>
    /// Both arrays must keep 18 entries; the copy constructor and Equals index 0 to 17 directly.
    /// </summary>
    public int[] channels = new int[18];
    /// <summary>
    /// New instances have all 36 entries at zero until fromBuffer assigns arrays read from a
    /// buffer.
    /// </summary>
    public int[] channels_processed = new int[18];

    /// <summary>
    /// Leaves version at VERSION and every channel at zero, so getBuffer on a fresh instance
    /// encodes VERSION followed by zeros.
    /// </summary>
    public RAWRCInputMessage()
    {
    }

    /// <summary>
    /// Throws unless the buffer is exactly 74 bytes.
    /// </summary>
    public RAWRCInputMessage(byte[] buffer)
    {
    // A 75-byte buffer throws here even though fromBuffer alone would read its first 74 bytes.
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    /// <summary>
    /// Allocates new arrays so the copy does not share the source's arrays.
    /// </summary>
    public RAWRCInputMessage(RAWRCInputMessage obj)
    {
        // Copies the version value, then gives each array a fresh allocation at 533 and 552 before
        // copying entries one by one.
        this.version = obj.version;
        this.channels = new int[18];
        this.channels[0] = obj.channels[0];
        this.channels[1] = obj.channels[1];
        this.channels[2] = obj.channels[2];
        this.channels[3] = obj.channels[3];
        this.channels[4] = obj.channels[4];
        this.channels[5] = obj.channels[5];
        this.channels[6] = obj.channels[6];
        this.channels[7] = obj.channels[7];
        this.channels[8] = obj.channels[8];
        this.channels[9] = obj.channels[9];
        this.channels[10] = obj.channels[10];
        this.channels[11] = obj.channels[11];
        this.channels[12] = obj.channels[12];
        this.channels[13] = obj.channels[13];
        this.channels[14] = obj.channels[14];
        this.channels[15] = obj.channels[15];
        this.channels[16] = obj.channels[16];
        this.channels[17] = obj.channels[17];
        this.channels_processed = new int[18];
        this.channels_processed[0] = obj.channels_processed[0];
        this.channels_processed[1] = obj.channels_processed[1];
        this.channels_processed[2] = obj.channels_processed[2];
        this.channels_processed[3] = obj.channels_processed[3];
        this.channels_processed[4] = obj.channels_processed[4];
        this.channels_processed[5] = obj.channels_processed[5];
        this.channels_processed[6] = obj.channels_processed[6];
        this.channels_processed[7] = obj.channels_processed[7];
        this.channels_processed[8] = obj.channels_processed[8];
        this.channels_processed[9] = obj.channels_processed[9];
        this.channels_processed[10] = obj.channels_processed[10];
        this.channels_processed[11] = obj.channels_processed[11];
        this.channels_processed[12] = obj.channels_processed[12];
        this.channels_processed[13] = obj.channels_processed[13];
        this.channels_processed[14] = obj.channels_processed[14];
        this.channels_processed[15] = obj.channels_processed[15];
        this.channels_processed[16] = obj.channels_processed[16];
        this.channels_processed[17] = obj.channels_processed[17];
    }

    /// <summary>
    /// 2 + 18 × 2 + 18 × 2 = 74.
    /// </summary>
    public static int getSize()
    {
    // A fixed value rather than one derived from the array lengths, so a change in channel count
    // also needs the position steps in fromBuffer, the copy constructor and Equals updated.
    return 74;
    }

    /// <summary>
    /// Raw channels are read unsigned and processed channels signed, so a processed value can be
    /// negative.
    /// </summary>
    public void fromBuffer(byte[] buffer, int position)
    {
    // Example: position 10 with an 80-byte buffer gives 84 > 80 and throws, while with an 84-byte
    // buffer it reads bytes 10 to 83.
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        // Replaces the version with the one in the buffer, so a message read from the device keeps
        // the device's version.
        this.version = NumberConvert.getUInt16(buffer, position);
        position+=2;
        // 18 values of 2 bytes each advance position by 36.
        this.channels = NumberConvert.getUInt16Array(buffer, position, 18);
        // Starting from position 0, the version takes bytes 0 and 1, raw channels bytes 2 to 37,
        // and processed channels start at byte 38.
        position+=36;
        // Replaces the array reference with the one getInt16Array returns instead of filling the
        // existing array.
        this.channels_processed = NumberConvert.getInt16Array(buffer, position, 18);
        // Leaves position at start + 74, but position is a by-value parameter, so the caller never
        // sees the advance.
        position+=36;
    }

    /// <summary>
    /// Raw values are written unsigned and processed values signed, matching the reads in
    /// fromBuffer.
    /// </summary>
    public byte[] getBuffer()
    {
        // The image is 74 bytes only while each array has 18 entries, since the arrays are written
        // whole rather than by fixed index.
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt16(this.version));
        buffer.AddRange(NumberConvert.toBufferUInt16(this.channels));
        buffer.AddRange(NumberConvert.toBufferInt16(this.channels_processed));
        return buffer.ToArray();
    }

    /// <summary>
    /// Compares every entry of both arrays; obj must not be null and each array needs at least 18
    /// entries.
    /// </summary>
    public bool Equals(RAWRCInputMessage obj)
    {
        // The && chain stops at the first field that differs and checks version first, so two
        // messages with the same channels but different versions are unequal.
        if (
            (this.version.Equals(obj.version))
           && (this.channels[0].Equals(obj.channels[0]))
           && (this.channels[1].Equals(obj.channels[1]))
           && (this.channels[2].Equals(obj.channels[2]))
           && (this.channels[3].Equals(obj.channels[3]))
           && (this.channels[4].Equals(obj.channels[4]))
           && (this.channels[5].Equals(obj.channels[5]))
           && (this.channels[6].Equals(obj.channels[6]))
           && (this.channels[7].Equals(obj.channels[7]))
           && (this.channels[8].Equals(obj.channels[8]))
           && (this.channels[9].Equals(obj.channels[9]))
           && (this.channels[10].Equals(obj.channels[10]))
           && (this.channels[11].Equals(obj.channels[11]))
           && (this.channels[12].Equals(obj.channels[12]))
           && (this.channels[13].Equals(obj.channels[13]))
           && (this.channels[14].Equals(obj.channels[14]))
           && (this.channels[15].Equals(obj.channels[15]))
           && (this.channels[16].Equals(obj.channels[16]))
           && (this.channels[17].Equals(obj.channels[17]))
           && (this.channels_processed[0].Equals(obj.channels_processed[0]))
           && (this.channels_processed[1].Equals(obj.channels_processed[1]))
           && (this.channels_processed[2].Equals(obj.channels_processed[2]))
           && (this.channels_processed[3].Equals(obj.channels_processed[3]))
           && (this.channels_processed[4].Equals(obj.channels_processed[4]))
           && (this.channels_processed[5].Equals(obj.channels_processed[5]))
           && (this.channels_processed[6].Equals(obj.channels_processed[6]))
           && (this.channels_processed[7].Equals(obj.channels_processed[7]))
           && (this.channels_processed[8].Equals(obj.channels_processed[8]))
           && (this.channels_processed[9].Equals(obj.channels_processed[9]))
           && (this.channels_processed[10].Equals(obj.channels_processed[10]))
           && (this.channels_processed[11].Equals(obj.channels_processed[11]))
           && (this.channels_processed[12].Equals(obj.channels_processed[12]))
           && (this.channels_processed[13].Equals(obj.channels_processed[13]))
           && (this.channels_processed[14].Equals(obj.channels_processed[14]))
           && (this.channels_processed[15].Equals(obj.channels_processed[15]))
           && (this.channels_processed[16].Equals(obj.channels_processed[16]))
           && (this.channels_processed[17].Equals(obj.channels_processed[17]))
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
