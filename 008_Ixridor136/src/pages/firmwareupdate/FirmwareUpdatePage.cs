/*
 * Supplies the firmware update page. The easy page is created on first request, while the expert
 * receiver-update page is created only for a connected device whose version info passes
 * VersionHelper.isMLINK. There is no sidebar.
 */
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.firmwareupdate
{
    public class FirmwareUpdatePage : PageInterface
    {
        private FirmwareUpdate easy = null;
        private ReceiverUpdate receiverUpdate = null;

        public FirmwareUpdatePage()
        {
            
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_FIRMWAREUPDATE");
        }

        /// <summary>
        /// Created on first request and reused afterwards.
        /// </summary>
        public UserControl getEasyPage()
        {
            if (easy == null)
            {
                easy = new FirmwareUpdate();
            }
            return easy;
        }

        public UserControl getExpertPage()
        {
            // Returns null until all conditions hold; once created, the page is kept and returned
            // even if the device later disconnects.
            if (receiverUpdate == null && IxridorDevice.getInstance().connected() && IxridorDevice.getInstance().versionInfo != null && VersionHelper.isMLINK(IxridorDevice.getInstance().versionInfo))
            {
                receiverUpdate = new ReceiverUpdate();
            }
            return receiverUpdate;
        }

        public UserControl getSidebar()
        {
            // This page has no sidebar.
            return null;
        }
    }
}
