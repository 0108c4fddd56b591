/*
 * Supplies one mode's settings page to the page switcher. The constructor builds an easy and an
 * expert control for the given mode number once, and the getters return those same instances on
 * every call. The title is a localized label plus the mode number, and no sidebar is offered.
 */
using Ixridor_1_1_1.util;
using System;
using System.Windows.Controls;

namespace Ixridor_1_1_1.pages.mode
{
    public class ModeSettingsPage : PageInterface
    {
        private PageSwitchInterface pageSwitch;
        private int mode;
        private ModeSettingsEasy easy;
        private ModeSettingsExpert expert;

        public ModeSettingsPage(PageSwitchInterface pageSwitch, int mode)
        {
            this.pageSwitch = pageSwitch;
            this.mode = mode;
            easy = new ModeSettingsEasy(mode);
            expert = new ModeSettingsExpert(pageSwitch, mode);
        }

        public String getName()
        {
            // For example, mode 3 yields the localized label followed by " 3".
            return StringResource.getResourceString("PAGE_MODESETTINGS") + " " + mode;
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
