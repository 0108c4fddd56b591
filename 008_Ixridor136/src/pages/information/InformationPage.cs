/*
 * Supplies the information page to the page switcher: each instance builds its easy and expert
 * views once and returns them on request, and its sidebar is null. The page switch and an
 * InformationPanel are kept in static fields so panel items can reach the switcher, and each new
 * instance replaces both.
 */
using System.Windows.Controls;
using System.Windows;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.information
{
    public class InformationPage : PageInterface
    {
        public static PageSwitchInterface pageSwitch;
        public static InformationPanel panel;
        InformationEasy easy;
        InformationExpert expert;
        public InformationPage(PageSwitchInterface pageSwitch)
        {
            InformationPage.pageSwitch = pageSwitch;
            panel = new InformationPanel();
            easy = new InformationEasy();
            expert = new InformationExpert();
        }
        #region PageInterface Members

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
            return expert;
        }

        public UserControl getSidebar()
        {
            return null;
        }

        #endregion
    }
}
