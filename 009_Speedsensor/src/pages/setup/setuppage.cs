/*
 * Wraps one SetupEasy as the toolbar's settings entry. Its expert page and sidebar are null, so
 * PluginFrame hides the easy/expert switch and collapses the side column for it.
 */
using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Speedsensor.pages;
using Speedsensor.component;

using Speedsensor.pages.setup;
using Launcher.Device;
using Speedsensor.util;

namespace Speedsensor.pages.setup
{
    public class SetupPage : PageInterface
    {
        /// <summary>
        /// Static, so the most recently built SetupPage's switcher is the one every instance sees.
        /// </summary>
        public static PageSwitchInterface pageSwitch;
        private SetupEasy easy;

        public SetupPage(PageSwitchInterface pageSwitch)
        {
            SetupPage.pageSwitch = pageSwitch;
            // The SetupEasy is built immediately, so its device event subscription is active from
            // construction on.
            this.easy = new SetupEasy();
        }

        public String getName()
        {
            return StringResource.getResourceString("PAGE_SETTINGS");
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
