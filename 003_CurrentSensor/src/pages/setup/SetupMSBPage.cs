/*
 * Wraps the MSB setup screen as a page with an easy view only; the expert view and sidebar are
 * null.
 */
using CurrentSensor.util;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CurrentSensor.pages.setup
{
    public class SetupMSBPage : PageInterface
    {
        public static PageSwitchInterface pageSwitch;
        private SetupMSBEasy easy;

        public SetupMSBPage(PageSwitchInterface pageSwitch)
        {
            // The switcher is static, so each new instance replaces it for every reader.
            SetupMSBPage.pageSwitch = pageSwitch;
            easy = new SetupMSBEasy(pageSwitch);
        }


        public String getName()
        {
            return StringResource.getResourceString("PAGE_SETTINGS_MSB");
        }

        public UserControl getEasyPage()
        {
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
