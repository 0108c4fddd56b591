/*
 * Page entry for general settings that builds its SetupEasy panel up front and exposes it as the
 * only page, with no expert page or sidebar.
 */
using MSBExpert.util;
using System.Windows.Controls;

namespace MSBExpert.pages.setup
{
    public class SetupPage : PageInterface
    {
        /// <summary>
        /// Static field shared by all instances, so the last constructor call sets it.
        /// </summary>
        public static PageSwitchInterface pageSwitch = null;
        private SetupEasy easy;

        public SetupPage(PageSwitchInterface pageSwitch)
        {
            SetupPage.pageSwitch = pageSwitch;
            easy = new SetupEasy();
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_SETTINGS");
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
