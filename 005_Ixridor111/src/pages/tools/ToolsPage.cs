/*
 * Page entry for the tools section that supplies only an easy view; the expert view and the
 * sidebar are null.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.tools
{
    /// <summary>
    /// Tools page: RC check, servo check, sensor check and the manuals (ToolsEasy).
    /// </summary>
    public class ToolsPage : PageInterface
    {
        private PageSwitchInterface pageSwitch;

        public ToolsPage(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
        }

        public String getName()
        {
            return StringResource.getResourceString("PAGE_TOOLS");
        }

        public UserControl getEasyPage()
        {
            // Builds a new ToolsEasy on each call, handing it the page switcher given to the
            // constructor.
            return new ToolsEasy(pageSwitch);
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
