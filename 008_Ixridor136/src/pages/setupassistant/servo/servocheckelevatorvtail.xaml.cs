/*
 * Lets the user check and reverse the elevator servo direction on a V-tail model. On activation it
 * copies the current direction settings into two checkboxes, sends the configuration, and puts the
 * device into setup mode for the elevator axis only. It also subscribes to status data so a slider
 * follows the processed elevator input. Deactivation resets all axes and unsubscribes. The
 * noReverse flag keeps the checkbox handlers from acting while activated sets the boxes from the
 * configuration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant.servo
{
    public partial class ServoCheckElevatorVTail : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame = null;
        /// <summary>
        /// Set only while activated writes the checkboxes, so those writes do not trigger a
        /// reversal.
        /// </summary>
        private bool noReverse = false;
        public ServoCheckElevatorVTail(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string) FindResource("SETUP_PAGE_SERVOCHECK");
        }

        /// <summary>
        /// Shown only for wingtype VTAIL; with no configuration loaded the wingtype check is skipped.
        /// It is also skipped when CustomData holds ELEVATOR = false.
        /// </summary>
        public bool canEnter()
        {
            Configuration config = IxridorDevice.getInstance().systemConfig;
            if (config != null)
            {
                if (config.system.wingtype != (int)WingType.VTAIL)
                {
                    return false;
                }
            }
            return !parentFrame.CustomData.ContainsKey("ELEVATOR") || (bool) parentFrame.CustomData["ELEVATOR"];
        }

        public void activated()
        {
            Configuration config = IxridorDevice.getInstance().systemConfig;
            if (config != null)
            {
                noReverse = true;
                // Checked means the elevator mix is negative; the change handler keeps this true
                // by negating the value.
                cbServoDirection.IsChecked = config.system.rcout_mix_elevator < 0;
                // The index is used only when it is below 16; otherwise the single-servo checkbox
                // keeps its previous state.
                int index = IxridorDevice.getInstance().findFirstServoFunctionMapped(104, 254, 254);
                if (index < 16)
                {
                    cbOneServoDirection.IsChecked = config.system.rcout[index].reverse == 1;
                }
                noReverse = false;
            }

            // The configuration is sent before entering setup mode so the device moves the
            // elevator with the current settings.
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage setupMessage = new SetupModeMessage();
            setupMessage.reset_all_axis = 1;
            setupMessage.axis_elevator = 1;
            setupMessage.pidsettings.gain_direct = 100;
            setupMessage.pidsettings.rc_dual_rate = 100;
            // Only the elevator axis is active, with direct gain and dual rate both at 100.
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, setupMessage.getBuffer());

            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusData);
        }

        public void deactivated(bool moveForward)
        {
            SetupModeMessage setupMessage = new SetupModeMessage();
            setupMessage.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, setupMessage.getBuffer());

            // Removing a new EventHandler works because delegates compare equal when they share a
            // target and method.
            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusData);
        }


        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            if (!noReverse)
            {
                Configuration config = IxridorDevice.getInstance().systemConfig;
                if (config == null)
                {
                    return;
                }
                // Negating flips the direction, e.g. 100 becomes -100 and the checkbox now reads
                // checked. Without a configuration nothing happens.
                IxridorDevice.getInstance().setConfigValue("system.rcout_mix_elevator", -config.system.rcout_mix_elevator);
                IxridorDevice.getInstance().sendConfiguration(true);
            }
        }

        private void OnServoOneDirectionChange(object sender, RoutedEventArgs e)
        {
            if (!noReverse)
            {
                // Flips the reverse flag of the servo mapped to the same function that activated
                // read, then sends at once.
                IxridorDevice.getInstance().reverseServoFunctionMapped(104, 254, 254);
                IxridorDevice.getInstance().sendConfiguration(true);
            }
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            // The slider update is queued on this control's dispatcher because WPF elements may
            // only be changed on their owning thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StatusMessage data = IxridorDevice.getInstance().statusData;
                if (data != null)
                {
                    inputSlider.Value = data.rcin_elevator_processed;
                }
            }));
        }

    }
}
