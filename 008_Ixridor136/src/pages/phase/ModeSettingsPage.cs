/*
 * Wraps one numbered mode's easy and expert settings panels as a single page; the mode number is
 * passed to both panels and appended to the page title.
 */
using System.Windows.Controls;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.phase
{
	public class ModeSettingsPage : PageInterface
	{
		private PageSwitchInterface pageSwitch;
		private ModeSettingsEasy easy;
		private ModeSettingsExpert expert;
		private int mode;

		public ModeSettingsPage(PageSwitchInterface pageSwitch, int mode)
		{
			this.pageSwitch = pageSwitch;
			this.mode = mode;
			// The easy panel receives only the mode, while the expert panel also gets the page
			// switcher.
			easy = new ModeSettingsEasy(mode);
			expert = new ModeSettingsExpert(pageSwitch, mode);
		}

		public string getName()
		{
			// For mode 2 this yields the PAGE_MODESETTINGS text, then a space, then 2.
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
