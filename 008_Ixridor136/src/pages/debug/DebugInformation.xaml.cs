/*
 * Shows the device's performance and four debug values from its status data, each debug value in
 * both decimal and hexadecimal.
 */
using System;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.debug
{
    public partial class DebugInformation
    {
        public DebugInformation()
        {
            InitializeComponent();
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
        }

        private void OnStatusDataAvailable(object sender, EventArgs e)
        {
            // Label updates are queued on the dispatcher; statusData is read when the queued work
            // runs, and a null status leaves the labels unchanged.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if (status != null)
                {
                    performance.Content = "" + status.performance + " hz";
                    // Decimal, a tab, then hex, e.g. 255 shows as 255, a tab, then FF.
                    debug1.Content      = "" + status.debug1 + "\t" + (status.debug1.ToString("X"));
                    debug2.Content      = "" + status.debug2 + "\t" + (status.debug2.ToString("X"));
                    debug3.Content      = "" + status.debug3 + "\t" + (status.debug3.ToString("X"));
                    debug4.Content      = "" + status.debug4 + "\t" + (status.debug4.ToString("X"));
                }
            }));
        }
    }
}
