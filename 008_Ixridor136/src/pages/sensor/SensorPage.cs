/*
 * Describes the sensor section for the page host. It creates the easy and expert views once in the
 * constructor and returns the same instances on every call. It has no sidebar, so getSidebar
 * returns null.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.sensor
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
