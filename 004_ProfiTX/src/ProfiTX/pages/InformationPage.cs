/*
 * Supplies the device information page to the page switcher, with only an easy view and no expert
 * view or sidebar.
 */
using ProfiTX.component;
using System.Windows.Controls;

namespace ProfiTX.pages
{
    public class InformationPage : PageInterface
    {
        public static PageSwitchInterface pageSwitch;
        private Information easy;

        public InformationPage(PageSwitchInterface pageSwitch)
        {
            // Stored statically before Information is built, because the Information constructor
            // subscribes to this switch's PageChanged. A later InformationPage replaces the stored
            // switch.
            InformationPage.pageSwitch = pageSwitch;
            this.easy = new Information();
        }

        public string getName()
        {
            return util.StringResource.getResourceString("PAGE_INFO");
        }

        public UserControl getEasyPage()
        {
            return this.easy;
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
