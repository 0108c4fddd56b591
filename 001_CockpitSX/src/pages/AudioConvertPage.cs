/*
 * Exposes the audio conversion control as a page with only an easy view; the expert view and
 * sidebar are null. The page switch is kept in a static field, so the switch of the most recently
 * constructed page is the one other code sees.
 */
using CockpitSX.component;
using System.Windows.Controls;

namespace CockpitSX.pages
{
    public class AudioConvertPage : PageInterface
    {
        public static PageSwitchInterface pageSwitch;
        private AudioConvert easy;

        public AudioConvertPage(PageSwitchInterface pageSwitch) {
            AudioConvertPage.pageSwitch = pageSwitch;
            this.easy = new AudioConvert(pageSwitch);
        }

        public string getName() {
            return util.StringResource.getResourceString("PAGE_AUDIOEDIT");
        }

        public UserControl getEasyPage() {
            return this.easy;
        }

        public UserControl getExpertPage() {
            return null;
        }

        public UserControl getSidebar() {
            return null;
        }
    }
}
