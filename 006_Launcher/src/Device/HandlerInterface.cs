/*
 * Contract for code that takes a launcher and a device and returns a handler result.
 */
namespace Launcher.Device
{
    public interface HandlerInterface
    {
        HandlerResultInterface handleDevice(LauncherInterface launcher, DeviceInterface device);
    }
}
