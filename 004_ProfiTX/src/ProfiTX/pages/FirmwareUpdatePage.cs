/*
 * Exposes the firmware update list as a page with only an easy view; the expert view and sidebar
 * are null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using ProfiTX.component;
using ProfiTX.util;

namespace ProfiTX.pages
{
    public class FirmwareUpdatePage : PageInterface
    {
        private FirmwareUpdate easy = null;

        public FirmwareUpdatePage()
        {
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_UPDATE");
        }

        public UserControl getEasyPage()
        {
            // The list is built on the first request and then reused, so it shows the folders that
            // existed at that time.
            if(easy == null)
            {
                easy = new FirmwareUpdate();
            }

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
