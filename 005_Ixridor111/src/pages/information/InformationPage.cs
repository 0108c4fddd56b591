/*
 * Builds the information page and feeds its expert view. Each time the device reports status data,
 * three coloured diagram lines each collect one gyro sample per axis. The device event queues the
 * update on the expert control's dispatcher, where the latest status is read, appended, cropped
 * and redrawn.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.information
{
    /// <summary>
    /// Information page of firmware 1.1.1: the error log, and in expert view the live gyro
    /// readings of the three axes. pageSwitch is static because ErrorLog listens to page changes
    /// through it.
    /// </summary>
    public class InformationPage : PageInterface
    {
        public static PageSwitchInterface pageSwitch;
        ErrorLog easy;
        UserControl expert = new UserControl();
        DiagrammComponent diagram = new DiagrammComponent { Width = 600, Height = 200 };

        public InformationPage(PageSwitchInterface pageSwitch)
        {
            // Set before ErrorLog is created, so the ErrorLog can reach the page switch while it
            // is built. Each new InformationPage replaces the shared value.
            InformationPage.pageSwitch = pageSwitch;
            easy = new ErrorLog();
            // Line order fixes the mapping used below: red is aileron, green is elevator, blue is
            // rudder.
            foreach (Color color in new[] { Colors.Red, Colors.Green, Colors.Blue })
            {
                diagram.lineList.Add(new DiagrammComponent.Line { visible = true, color = color });
            }
            expert.Content = diagram;
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
        }

        private void OnStatusDataAvailable(object sender, EventArgs e)
        {
            expert.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The status is read when the queued action runs, not when the event fired, so it
                // is the newest one. A null status skips the update.
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if (status != null)
                {
                    diagram.lineList[0].data.Add(status.gyro_aileron);
                    diagram.lineList[1].data.Add(status.gyro_elevator);
                    diagram.lineList[2].data.Add(status.gyro_rudder);
                    diagram.cropLines();
                    diagram.InvalidateVisual();
                }
            }));
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_INFO");
        }

        public UserControl getEasyPage()
        {
            return easy;
        }

        public UserControl getExpertPage()
        {
            return expert;
        }

        public UserControl getSidebar()
        {
            return null;
        }
    }
}
