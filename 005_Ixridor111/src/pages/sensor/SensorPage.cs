/*
 * Supplies the sensor page to the page switcher. The easy and expert controls are created once in
 * the constructor, and the same instances are returned on every request. This page takes no
 * switcher and offers no sidebar.
 */
using Ixridor_1_1_1.util;
using System;
using System.Windows.Controls;

namespace Ixridor_1_1_1.pages.sensor
{
    public class SensorPage : PageInterface
    {
        private SensorEasy easy;
        private SensorExpert expert;

        public SensorPage()
        {
            easy = new SensorEasy();
            expert = new SensorExpert();
        }

        public String getName()
        {
            return StringResource.getResourceString("PAGE_SENSOR");
        }

        public UserControl getEasyPage()
        {
            return easy;
        }

        public UserControl getExpertPage()
        {
            return expert;
        }

        public UserControl getSidebar()
        {
                return null;
        }
    }
}
