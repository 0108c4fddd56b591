/*
 * Adapts the model editor control to the page interface with an easy page only; the expert page
 * and the sidebar are null. The static pageSwitch keeps the switch from the most recent
 * construction.
 */
using System.Windows;
using System.Windows.Controls;

using ProfiTX.pages;
using ProfiTX.component;
using ProfiTX.util;

namespace ProfiTX.pages
{
    public class ModelEditorPage : PageInterface
    {
        private ModelEditor easy;
		public static PageSwitchInterface pageSwitch;

        public ModelEditorPage(PageSwitchInterface pageSwitch)
        {
            ModelEditorPage.pageSwitch = pageSwitch;
            easy = new ModelEditor(pageSwitch);
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_MODELEDITOR");
        }

        public UserControl getEasyPage()
        {
            return easy;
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
