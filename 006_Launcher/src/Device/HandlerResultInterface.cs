/*
 * Result of handling a device: the control to display, the device name, whether main menu items
 * are shown, and a Finished event.
 */
using System;
using System.Windows.Controls;

namespace Launcher.Device
{
    public interface HandlerResultInterface
    {
        UserControl getWindow();

        string getDeviceName();

        bool showMainMenuItems();

        event System.EventHandler Finished;
    }
}
