/*
 * Serializable DeviceInterface implementation holding a device name, COM port number, its
 * SerialPort and a language string.
 */
using System;
using Launcher.Device;
using System.IO.Ports;

namespace WelsaRio
{
    [Serializable]
    public class DeviceInterfaceImpl : DeviceInterface
    {
        public string name { get; set; }
        public int comport { get; set; }
        public SerialPort port { get; set; }
        public string language { get; set; }
    }
}
