/*
 * Describes a connected device: its name, COM port number, serial port object and language string.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;

namespace Launcher.Device
{
    public interface DeviceInterface
    {
        string name { get; }
        int comport { get; }
        SerialPort port { get; }

        string language { get; }
    }
}
