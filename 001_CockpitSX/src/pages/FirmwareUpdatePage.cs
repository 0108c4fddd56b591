/*
 * Registers the firmware update screen as a page with a localized name. Only an easy page is
 * offered; it is created on first request and the same instance is reused afterwards.
 */
using System;
using CockpitSX.component;
using System.Windows.Controls;
using System.Windows;
using CockpitSX.util;

namespace CockpitSX.pages
{
    public class FirmwareUpdatePage : PageInterface
    {
        private FirmwareUpdate easy;

        public FirmwareUpdatePage()
        {
        }

        public String getName()
        {
            return StringResource.getResourceString("PAGE_UPDATE");
        }

        public UserControl getEasyPage()
        {
            if (this.easy == null)
                this.easy = new FirmwareUpdate();

            return this.easy;
        }

        /// <summary>
        /// No expert page or sidebar is built for this page; both getters return null.
        /// </summary>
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
