using System.Windows.Controls;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.information
{
    /// <summary>
    /// Information page of firmware 1.1.1: the error log. pageSwitch is static because ErrorLog
    /// listens to page changes through it.
    /// </summary>
    public class InformationPage : PageInterface
    {
        public static PageSwitchInterface pageSwitch;
        ErrorLog easy;

        public InformationPage(PageSwitchInterface pageSwitch)
        {
            InformationPage.pageSwitch = pageSwitch;
            easy = new ErrorLog();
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
