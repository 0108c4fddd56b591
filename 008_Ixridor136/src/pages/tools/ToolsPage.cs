/*
 * Page descriptor for the tools section. It keeps the page-switch target it was given and, when
 * OnServoChange fires, hands that target a newly built easy view. The expert view and the sidebar
 * are both null.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.tools
{
    public class ToolsPage : PageInterface
    {
        private PageSwitchInterface pageSwitch;
	
		public ToolsPage(PageSwitchInterface pageSwitch)
		{
            this.pageSwitch = pageSwitch;
		}
		
		public void OnServoChange(Object sender, EventArgs args)
		{
            pageSwitch.switchTo(getEasyPage());
		}
		
		public String getName()
		{
			return StringResource.getResourceString("PAGE_TOOLS");
		}
				
		public UserControl getEasyPage()
		{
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
