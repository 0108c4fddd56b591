/*
 * Holds a version number and sixteen servo names in a fixed 322-byte layout: version in bytes 0–1,
 * then each name in its own 20-byte slot, from servoname1 at bytes 2–21 to servoname16 at bytes
 * 302–321. The same class serves two ids, GET_SERVONAMES and SET_SERVONAMES, so one layout covers
 * both. fromBuffer reads the fields in declaration order and getBuffer writes them in that same
 * order. Inserting, removing or resizing a name means editing both methods, the copy constructor,
 * Equals and getSize together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class ServoNamesMessage
    {
    /// <summary>
    /// Default for version on new instances; fromBuffer replaces it with the decoded value without
    /// checking it against this constant.
    /// </summary>
    public static int VERSION = 1;



    /// <summary>
    /// Neither id is part of the 322 encoded bytes; they are tags kept alongside the layout.
    /// </summary>
    public static byte GET_SERVONAMES = 0x36;

    public static byte SET_SERVONAMES = 0x37;

    public int version = VERSION;
    /// <summary>
    /// All names start as empty strings, so on a fresh instance Equals can call servoname1.Equals
    /// and the rest without hitting a null reference.
    /// </summary>
    public string servoname1 = "";
    public string servoname2 = "";
    public string servoname3 = "";
    public string servoname4 = "";
    public string servoname5 = "";
    public string servoname6 = "";
    public string servoname7 = "";
    public string servoname8 = "";
    public string servoname9 = "";
    public string servoname10 = "";
    public string servoname11 = "";
    public string servoname12 = "";
    public string servoname13 = "";
    public string servoname14 = "";
    public string servoname15 = "";
    public string servoname16 = "";

    public ServoNamesMessage()
    {
    }

    /// <summary>
    /// Exactly 322 bytes are required; a buffer with one trailing byte is rejected here but would
    /// be accepted by fromBuffer.
    /// </summary>
    public ServoNamesMessage(byte[] buffer)
    {
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    /// <summary>
    /// Copies string references, which is enough because strings are immutable; a null obj throws.
    /// </summary>
    public ServoNamesMessage(ServoNamesMessage obj)
    {
        this.version = obj.version;
        this.servoname1 = obj.servoname1;
        this.servoname2 = obj.servoname2;
        this.servoname3 = obj.servoname3;
        this.servoname4 = obj.servoname4;
        this.servoname5 = obj.servoname5;
        this.servoname6 = obj.servoname6;
        this.servoname7 = obj.servoname7;
        this.servoname8 = obj.servoname8;
        this.servoname9 = obj.servoname9;
        this.servoname10 = obj.servoname10;
        this.servoname11 = obj.servoname11;
        this.servoname12 = obj.servoname12;
        this.servoname13 = obj.servoname13;
        this.servoname14 = obj.servoname14;
        this.servoname15 = obj.servoname15;
        this.servoname16 = obj.servoname16;
    }

    public static int getSize()
    {
    // 2 bytes of version + 16 names × 20 bytes = 2 + 320 = 322.
    return 322;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    // The buffer may be larger than the message: with a 400-byte buffer, positions 0 to 78 pass
    // and position 79 throws, because 79 + 322 = 401 > 400.
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        // Each read uses the current position and then advances it by the field width, so the 16
        // names start at offsets 2, 22, 42 and so on up to 302.
        this.version = NumberConvert.getUInt16(buffer, position);
        position+=2;
        this.servoname1 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname2 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname3 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname4 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname5 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname6 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname7 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname8 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname9 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname10 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname11 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname12 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname13 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname14 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname15 = NumberConvert.getString(buffer, position, 20);
        position+=20;
        this.servoname16 = NumberConvert.getString(buffer, position, 20);
        position+=20;
    }

    /// <summary>
    /// Produces the same order that fromBuffer consumes: version, then servoname1 through
    /// servoname16, each written with a width of 20.
    /// </summary>
    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt16(this.version));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname1, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname2, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname3, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname4, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname5, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname6, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname7, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname8, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname9, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname10, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname11, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname12, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname13, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname14, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname15, 20));
        buffer.AddRange(NumberConvert.toBufferString(this.servoname16, 20));
        return buffer.ToArray();
    }

    /// <summary>
    /// All 17 fields must match under ordinal string comparison. As an overload, it is not used by
    /// collections that rely on object.Equals. A null obj, or a null name on this instance, throws.
    /// </summary>
    public bool Equals(ServoNamesMessage obj)
    {
        if (
            (this.version.Equals(obj.version))
           && (this.servoname1.Equals(obj.servoname1))
           && (this.servoname2.Equals(obj.servoname2))
           && (this.servoname3.Equals(obj.servoname3))
           && (this.servoname4.Equals(obj.servoname4))
           && (this.servoname5.Equals(obj.servoname5))
           && (this.servoname6.Equals(obj.servoname6))
           && (this.servoname7.Equals(obj.servoname7))
           && (this.servoname8.Equals(obj.servoname8))
           && (this.servoname9.Equals(obj.servoname9))
           && (this.servoname10.Equals(obj.servoname10))
           && (this.servoname11.Equals(obj.servoname11))
           && (this.servoname12.Equals(obj.servoname12))
           && (this.servoname13.Equals(obj.servoname13))
           && (this.servoname14.Equals(obj.servoname14))
           && (this.servoname15.Equals(obj.servoname15))
           && (this.servoname16.Equals(obj.servoname16))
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
