/*
 * Supplies the receiver page to the page switcher by building its easy and expert controls once
 * and returning those instances. The switcher is stored in a static field, so code can reach it as
 * ReceiverPage.pageSwitch, and each new instance overwrites the value stored by earlier ones.
 */
using Ixridor_1_1_1.util;
using System;
using System.Windows.Controls;

namespace Ixridor_1_1_1.pages.receiver
{
    public class ReceiverPage : PageInterface
    {
        public static PageSwitchInterface pageSwitch;
        private ReceiverEasy easy;
        private ReceiverExpert expert;

        public ReceiverPage(PageSwitchInterface pageSwitch)
        {
            ReceiverPage.pageSwitch = pageSwitch;
            easy = new ReceiverEasy();
            expert = new ReceiverExpert();
        }

        public String getName()
        {
            return StringResource.getResourceString("PAGE_RECEIVER");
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
