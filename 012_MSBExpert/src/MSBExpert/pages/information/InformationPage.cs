/*
 * Page entry for device information. The panel is built in the constructor and returned as the
 * easy page, while the expert page and sidebar are null.
 */
using MSBExpert.util;
using System.Windows.Controls;

namespace MSBExpert.pages.information
{
    public class InformationPage : PageInterface
    {
        /// <summary>
        /// Static, so every construction overwrites the reference shared by all instances.
        /// </summary>
        public static PageSwitchInterface pageSwitch = null;
        private InformationEasy easy;

        public InformationPage(PageSwitchInterface pageSwitch)
        {
            InformationPage.pageSwitch = pageSwitch;
            easy = new InformationEasy();
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_INFO");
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
