/*
 * Supplies the model setup page to the page switcher. The constructor creates the easy and expert
 * controls once and passes the switcher to both, and the getters hand back those same instances.
 * The title comes from a localized resource, and no sidebar is offered.
 */
using Ixridor_1_1_1.util;
using System;
using System.Windows.Controls;

namespace Ixridor_1_1_1.pages.modelsetup
{
    public class ModelSetupPage : PageInterface
    {
        private PageSwitchInterface pageSwitch;
        private ModelSetupEasy easy;
        private ModelSetupExpert expert;
        public ModelSetupPage(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            easy = new ModelSetupEasy(pageSwitch);
            expert = new ModelSetupExpert(pageSwitch);
        }

        public String getName()
        {
            return StringResource.getResourceString("PAGE_MODEL");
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
