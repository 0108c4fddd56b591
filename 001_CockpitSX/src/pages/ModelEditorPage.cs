/*
 * Wraps the model editor as a page that offers only the easy view, returning null for the expert
 * page and the sidebar.
 */
using System;
using System.Windows.Controls;
using CockpitSX.component;
using CockpitSX.util;

namespace CockpitSX.pages
{
    public class ModelEditorPage : PageInterface
    {
        /// <summary>
        /// Static, so each new instance overwrites the switcher stored by the one before it.
        /// </summary>
        public static PageSwitchInterface pageSwitch;
        private ModelEditor easy;

        public ModelEditorPage(PageSwitchInterface pageSwitch)
        {
            ModelEditorPage.pageSwitch = pageSwitch;
            easy = new ModelEditor(pageSwitch);
        }

        public String getName()
        {
            return StringResource.getResourceString("PAGE_MODELEDITOR");
        }

        public System.Windows.Controls.UserControl getEasyPage()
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
