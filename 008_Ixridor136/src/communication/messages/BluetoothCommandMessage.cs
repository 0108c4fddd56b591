/*
 * Converts a baud rate and a command string to and from a fixed 68-byte layout: baudrate in bytes
 * 0–3, command in bytes 4–67. fromBuffer, getBuffer and getSize must keep the same field order and
 * widths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class BluetoothCommandMessage
    {

    /// <summary>
    /// Same value as BluetoothCommandResponse.BLUETOOTH_RESPONSE, so the id alone does not separate
    /// command from reply.
    /// </summary>
    public static byte BLUETOOTH_COMMAND = 0x14;

    public long baudrate;
    public string command = "";

    public BluetoothCommandMessage()
    {
    }

    public BluetoothCommandMessage(byte[] buffer)
    {
    // The exact length is required here; only fromBuffer accepts a longer buffer that holds the
    // message at an offset.
    if (buffer.Length != getSize())
    {
        throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
    }
    fromBuffer(buffer, 0);
    }

    public BluetoothCommandMessage(BluetoothCommandMessage obj)
    {
        this.baudrate = obj.baudrate;
        this.command = obj.command;
    }

    public static int getSize()
    {
    return 68;
    }

    public void fromBuffer(byte[] buffer, int position)
    {
    if (position + getSize() > buffer.Length)
    {
        throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
    }
        this.baudrate = NumberConvert.getUInt32(buffer, position);
        position+=4;
        this.command = NumberConvert.getString(buffer, position, 64);
        position+=64;
    }

    public byte[] getBuffer()
    {
        List<byte> buffer = new List<byte>();
        buffer.AddRange(NumberConvert.toBufferUInt32(this.baudrate));
        buffer.AddRange(NumberConvert.toBufferString(this.command, 64));
        return buffer.ToArray();
    }

    /// <summary>
    /// Overload rather than override of object.Equals; a null obj throws NullReferenceException.
    /// </summary>
    public bool Equals(BluetoothCommandMessage obj)
    {
        if (
            (this.baudrate.Equals(obj.baudrate))
           && (this.command.Equals(obj.command))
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
