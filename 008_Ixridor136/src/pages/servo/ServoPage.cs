/*
 * Switches the servo section between an easy and an expert settings page for the output port
 * chosen in the sidebar panel. Pages are built lazily for each port and cached in two arrays, and
 * updateValues runs only when a page is first created. When the panel reports a port change, the
 * device's system configuration decides the page: functions 255 and 0 to 17 force the easy page,
 * and any other function restores whichever mode was last returned. expertMode is set by whichever
 * getter ran last, so forcing the easy page also clears a remembered expert choice.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.servo
{
    public class ServoPage : PageInterface
    {
        PageSwitchInterface pageSwitch;
        ServoSwitchPanel panel;
        ServoEasy[] easy;
        ServoExpert[] expert;
        bool expertMode;

        public ServoPage(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            this.panel = new ServoSwitchPanel();
            // panel.getSelected() indexes these arrays directly, so a selected port must stay
            // within 0 to 15.
            easy = new ServoEasy[16];
            expert = new ServoExpert[16];

            panel.ServoChange += OnServoChange;
        }

        public void OnServoChange(object sender, EventArgs args)
        {
            // Get the currently selected port
            int selected = panel.getSelected();
            // If no configuration has been loaded yet, the handler does nothing and the current
            // page stays shown.
            Configuration ixridorConfig = IxridorDevice.getInstance().systemConfig;

            if (ixridorConfig != null)
            {
                // Check the function, if it is one of the reserved ones switch to the easy page
                long function = ixridorConfig.system.rcout[selected].function;

                // Example: function 5 or 255 always gives the easy page, while function 18 follows
                // the last chosen mode.
                if (function == 255 || (function >= 0 && function < 18))
                {
                    // Switch to the easy setting page
                    pageSwitch.switchTo(getEasyPage());
                } 
                else
                {
                    // Switch back to what the user had selected
                    pageSwitch.switchTo(expertMode ? getExpertPage() : getEasyPage());
                }
            }
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_SERVO");
        }

        public UserControl getEasyPage()
        {
            int selected = panel.getSelected();
            // A cached page is returned as it is, without calling updateValues again.
            if (easy[selected] == null)
            {
                easy[selected] = new ServoEasy(selected, pageSwitch);
                easy[selected].updateValues();
            }
            // Recording the mode here is what lets OnServoChange return to the same mode for the
            // next port.
            expertMode = false;
            return easy[selected];
        }

        public UserControl getExpertPage()
        {
            int selected = panel.getSelected();
            if (expert[selected] == null)
            {
                expert[selected] = new ServoExpert(selected, pageSwitch);
                expert[selected].updateValues();
            }
            expertMode = true;
            return expert[selected];
        }

        public UserControl getSidebar()
        {
            return panel;
        }
    }
}
