/*
 * Each Accepts call starts its own StandIn with the given arguments and opens the serial port
 * itself, as the launcher does. It hands the port to the shared IxridorDevice, asks
 * Version.acceptsDevice, and disposes the device in finally so the next call starts fresh. The
 * last test checks the folder order of VersionHelper.DirectorySort without any device.
 */
using System.Collections.Generic;
using System.IO.Ports;
using Ixridor_1_3_6;
using Ixridor_1_3_6.communication;
using Tests.Common;
using Xunit;

namespace Tests.Ixridor136
{
    /// <summary>
    /// The gate of IxridorInterface.handleDevice (Version.acceptsDevice) on a port the launcher
    /// opened: only a unit in application mode running firmware 1.3.6 is taken.
    /// </summary>
    [Collection("Ixridor136")]
    public class VersionGateTests
    {
        private static bool Accepts(params string[] standInArgs)
        {
            using var standIn = new StandIn("ixridor.py", standInArgs);
            using var port = new SerialPort(standIn.PortName, 115200);
            port.Open();
            try
            {
                // This overload takes a port that is already open, whereas the other test classes
                // pass a port name.
                IxridorDevice.getInstance().open(port);
                return Version.acceptsDevice();
            }
            finally
            {
                IxridorDevice.dispose();
            }
        }

        [Fact]
        public void TakesFirmware136()
        {
            Assert.True(Accepts("1.3.6", "WS_7"));
        }

        [Fact]
        public void DeclinesBootloaderModeAndOtherFirmware()
        {
            Assert.False(Accepts("boot", "WS_7"));
            Assert.False(Accepts("1.1.1", "WS_7"));
        }

        [Fact]
        public void FirmwareFoldersSortNewestFirstWithNamesLast()
        {
            // 1.10.0 must sort above 1.9.0 numerically, not as text, and the non-numeric 1.3.beta
            // must end up last.
            var folders = new List<string> { @"ixridor\1.3.6", @"ixridor\1.3.beta", @"ixridor\1.10.0", @"ixridor\1.9.0" };
            folders.Sort(new Ixridor_1_3_6.util.VersionHelper.DirectorySort());
            Assert.Equal(new[] { @"ixridor\1.10.0", @"ixridor\1.9.0", @"ixridor\1.3.6", @"ixridor\1.3.beta" }, folders);
        }
    }
}
