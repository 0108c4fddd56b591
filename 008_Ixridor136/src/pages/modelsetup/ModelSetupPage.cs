/*
 * Bundles the model-setup easy and expert panels behind the page interface, gives both panels the
 * same page switcher, and names the page from the PAGE_MODEL resource.
 */
using System.Windows.Controls;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.modelsetup
{
	public class ModelSetupPage : PageInterface
	{
		/// <summary>
		/// Static, so each new ModelSetupPage replaces the switcher for every reader of this field.
		/// </summary>
		public static PageSwitchInterface pageSwitch;
		private ModelSetupEasy easy;
		private ModelSetupExpert expert;

		public ModelSetupPage(PageSwitchInterface pageSwitch)
		{
			ModelSetupPage.pageSwitch = pageSwitch;
			easy = new ModelSetupEasy(pageSwitch);
			expert = new ModelSetupExpert(pageSwitch);
		}

		public string getName()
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

		/// <summary>
		/// Returns null instead of a sidebar control.
		/// </summary>
		public UserControl getSidebar()
		{
			return null;
		}
	}
}
