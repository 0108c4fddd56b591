using System.Threading.Tasks;
using Tests.Common;
using WelsaRio.communication;
using Xunit;

namespace Tests.WelsaRio
{
    public class DeviceFinderTests
    {
        /// <summary>Runs a search on the port until its first event.</summary>
        private static DeviceFinder.DeviceFinderEventArgs FirstEvent(string port)
        {
            DeviceFinder finder = new DeviceFinder(port);
            // TrySetResult keeps only the first event; any later one is ignored instead of
            // throwing.
            TaskCompletionSource<DeviceFinder.DeviceFinderEventArgs> first = new TaskCompletionSource<DeviceFinder.DeviceFinderEventArgs>();
            finder.searchEvent += (sender, e) => first.TrySetResult(e);
            finder.startSearch();
            try
            {
                Assert.True(first.Task.Wait(10000), "no search event");
                return first.Task.Result;
            }
            finally
            {
                // Runs in finally, so the search is stopped whether the wait succeeds or the
                // assertion fails.
                finder.stopSearch();
            }
        }

        // One row per device stand-in: script, its arguments, the device name WelsaRio hands to the plug-ins.
        [Theory]
        [InlineData("ixridor.py", "", "WS_7")]
        [InlineData("currentsensor.py", "current", "SNPS AV2.1")]
        [InlineData("speedsensor.py", "", "SNAS AV2.1")]
        [InlineData("msbexpert.py", "", "ERSC")]
        public void FindsEachDeviceStandInByName(string script, string args, string name)
        {
            // An empty argument string means no arguments, because splitting it would pass one
            // empty argument.
            using (StandIn device = new StandIn(script, args == "" ? new string[0] : args.Split(' ')))
            {
                DeviceFinder.DeviceFinderEventArgs e = FirstEvent(device.PortName);
                Assert.Equal(DeviceFinder.EventType.DEVICE_FOUND, e.eventType);
                Assert.Equal(name, e.device);
                Assert.Equal(device.PortName, e.port);
                Assert.Equal(115200, e.baudrate);
            }
        }

        [Fact]
        public void ReportsNoDeviceWhenOnlyTheEchoComesBack()
        {
            using (StandIn line = new StandIn("nodevice.py"))
            {
                Assert.Equal(DeviceFinder.EventType.NO_DEVICE, FirstEvent(line.PortName).eventType);
            }
        }

        [Fact]
        public void ReportsABusyPortWhenItCannotBeOpened()
        {
            // A path with no device behind it cannot be opened, and DeviceFinder reports that as a
            // busy port.
            Assert.Equal(DeviceFinder.EventType.COMPORT_BUSY, FirstEvent("/dev/welsario-no-such-port").eventType);
        }
    }
}
