/*
 * Builds the servo screen's easy view on first request: it asks the device singleton's version
 * info for a servo output count, creates one Servo view per output index with its values loaded,
 * stacks them in a panel and caches the wrapper. The expert page and sidebar are null.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.servo
{
    /// <summary>
    /// Servo outputs of firmware 1.1.1: one Servo view per output the device has, built once the
    /// device's version (and so its servo count) is known.
    /// </summary>
    public class ServoPage : PageInterface
    {
        PageSwitchInterface pageSwitch;
        UserControl easy;

        public ServoPage(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_SERVO");
        }

        public UserControl getEasyPage()
        {
            if (easy == null)
            {
                StackPanel panel = new StackPanel();
                // The count is read only on the first call, so a later change of device version
                // leaves the cached view unchanged.
                int count = VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo);
                for (int i = 0; i < count; i++)
                {
                    Servo servo = new Servo(i);
                    servo.updateValues();
                    panel.Children.Add(servo);
                }
                easy = new UserControl();
                easy.Content = panel;
            }
            return easy;
        }

        public UserControl getExpertPage()
        {
            return null;
        }

        public UserControl getSidebar()
        {
            return null;
        }
    }
}
