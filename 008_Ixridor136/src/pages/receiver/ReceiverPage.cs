/*
 * Packages the receiver easy and expert panels behind the page interface, titled from
 * PAGE_RECEIVER. The panels are built without the page switcher, which is kept only in a static
 * field.
 */
using System.Windows.Controls;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.receiver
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

		public string getName()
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
			// Returns null instead of a sidebar control.
			return null;
		}
	}
}
