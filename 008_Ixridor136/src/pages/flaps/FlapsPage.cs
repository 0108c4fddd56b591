/*
 * Supplies the flaps section to the page switcher: a sidebar panel of phases, a general easy page,
 * an expert page and per-phase easy pages. When the panel's selection changes, the switcher is
 * sent to the easy page for the new selection. Index 0 means the general page, and higher indices
 * map to phase pages that are built on first use and then reused.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.flaps
{
    public class FlapsPage : PageInterface
    {
        private FlapsSetupEasy easy;
        private FlapsSetupExpert expert;
        private PageSwitchInterface pageSwitch;
        private FlapsPanel panel;
        /// <summary>
        /// Slot i caches the page for panel index i + 1, so panel indices 1 to 4 are covered.
        /// </summary>
        private FlapsPhaseSetupEasy[] easyPhase = new FlapsPhaseSetupEasy[4];

        public FlapsPage(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            this.easy = new FlapsSetupEasy(pageSwitch);
            this.expert = new FlapsSetupExpert(pageSwitch);
            this.panel = new FlapsPanel(pageSwitch);
            this.panel.SelectionChange += new EventHandler(OnSelectionChange);
        }

        public void OnSelectionChange(object sender, EventArgs args)
        {
            this.pageSwitch.switchTo(this.getEasyPage());
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_FLAPS");
        }

        public UserControl getEasyPage()
        {
            int index = this.panel.getSelected();
            if (index == 0)
                return this.easy;


            // Example: index 2 uses slot 1 and builds FlapsPhaseSetupEasy(2, ...), whose header
            // shows phase 2 while its keys use system.flaps_phase.1.
            if (this.easyPhase[index - 1] == null)
                this.easyPhase[index - 1] = new FlapsPhaseSetupEasy(index, this.pageSwitch);

            return this.easyPhase[index - 1];
        }

        public UserControl getExpertPage()
        {
            return this.expert;
        }

        public UserControl getSidebar()
        {
            return this.panel;
        }
    }
}
