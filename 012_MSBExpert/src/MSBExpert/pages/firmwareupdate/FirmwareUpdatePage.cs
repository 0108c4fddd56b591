/*
 * Page entry for firmware updates that offers only an easy page; the expert page and sidebar are
 * null.
 */
using MSBExpert.util;
using System.Windows;
using System.Windows.Controls;

namespace MSBExpert.pages.firmwareupdate
{
    public class FirmwareUpdatePage : PageInterface
    {
        private FirmwareUpdate easy;

        public FirmwareUpdatePage()
        {
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_FIRMWAREUPDATE");
        }

        public UserControl getEasyPage()
        {
            // The control is created on first request and then reused, so the firmware folder is
            // read only once, at that first request.
            if (easy == null)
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
