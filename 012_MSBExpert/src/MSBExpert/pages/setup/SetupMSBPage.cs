/*
 * Page entry for telemetry address setup. The SetupMSBEasy panel is built in the constructor and
 * returned as the easy page, with no expert page or sidebar.
 */
using MSBExpert.util;
using System.Windows.Controls;

namespace MSBExpert.pages.setup
{
    public class SetupMSBPage : PageInterface
    {
        /// <summary>
        /// Static, so each new SetupMSBPage replaces the reference seen by all instances.
        /// </summary>
        public static PageSwitchInterface pageSwitch = null;
        private SetupMSBEasy easy;

        public SetupMSBPage(PageSwitchInterface pageSwitch)
        {
            SetupMSBPage.pageSwitch = pageSwitch;
            easy = new SetupMSBEasy();
        }

        public string getName()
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
