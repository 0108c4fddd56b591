/*
 * Drives a setup-assistant page that checks the middle flap servos of six-flap setups controlled
 * by switch. activated maps rcout[7] and rcout[8] to the middle flap functions and sets phase
 * switch source 2, speed 200, middle travel 100 and opposite static deflections in phases 0 and 2.
 * It sends the whole systemConfig, enters setup mode, sends the no-throttle servo output state and
 * subscribes to status updates. The slider follows the phase switch input, and
 * OnServoDirectionChange negates the static deflections and resends. deactivated zeroes these
 * values, restores the default speed, unsubscribes and stores flaps_middle_inverted in CustomData.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    /// <summary>
    /// Interaction logic for FlapsCheckMiddleSwitch.xaml
    /// </summary>
    public partial class FlapsCheckMiddleSwitch : UserControl, SetupAssistantPageInterface
    {
        SetupAssistantFrame parentFrame;

        public FlapsCheckMiddleSwitch(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_FLAPSCHECK");
        }

        public bool canEnter()
        {
            // Only FLAPS6 with SWITCH or SWITCH_PROPORTIONAL control qualifies. flaps_activated is
            // checked first, so a frame with no flaps data returns false before the casts run.
            return parentFrame.CustomData.ContainsKey("flaps_activated")
                && (bool)parentFrame.CustomData["flaps_activated"]
                && (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"]
                == FlapsSettings.FlapsType.FLAPS6
                && ((FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"]
                == FlapsSettings.FlapsControl.SWITCH ||
                (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"]
                == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL);
        }

        public void activated()
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 2;
            // The middle flap outputs are mapped, as in the proportional middle check.
            cfg.system.rcout[7].function = IxridorDevice.SERVO_FUNCTION_MIDDLE_FLAPS_1;
            cfg.system.rcout[7].reverse = 1;
            cfg.system.rcout[8].function = IxridorDevice.SERVO_FUNCTION_MIDDLE_FLAPS_2;
            cfg.system.flaps_speed = 200;
            cfg.system.flaps_proportional_middle_up = 100;
            cfg.system.flaps_proportional_middle_down = 100;
            // Uses the same -800 and 800 deflections as the inner switch page; phase 1 keeps
            // whatever static value the configuration already holds.
            cfg.system.flaps_phase[0].static_flaps = -800;
            cfg.system.flaps_phase[2].static_flaps = 800;
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage setupmode = new SetupModeMessage();
            setupmode.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, setupmode.getBuffer());

            ServoOutputDisableMessage disable = new ServoOutputDisableMessage();
            disable.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, disable.getBuffer());

            // Must be balanced by the removal in deactivated, or later status events would still
            // reach this page.
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusData);
        }

        public void deactivated(bool moveForward)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 0;
            // Speed goes back to the defaults table value, not to its value before activated.
            cfg.system.flaps_speed = (int)ConfigurationDefaultValues.getDefaults()["system.flaps_speed"];
            cfg.system.flaps_proportional_middle_up = 0;
            cfg.system.flaps_proportional_middle_down = 0;
            // Zeroing the deflections also discards a sign flipped by OnServoDirectionChange, so
            // the checkbox state is saved separately below.
            cfg.system.flaps_phase[0].static_flaps = 0;
            cfg.system.flaps_phase[2].static_flaps = 0;
            IxridorDevice.getInstance().sendConfiguration(true);

            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusData);
            // Stored under its own key, so it does not overwrite the inner result written by
            // FlapsCheckInnerSwitch.
            parentFrame.CustomData["flaps_middle_inverted"] = cbServoDirection.IsChecked;
        }

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            // Each call swaps the signs: phase 0 goes from -800 to 800 and phase 2 from 800 to
            // -800.
            cfg.system.flaps_phase[0].static_flaps *= -1;
            cfg.system.flaps_phase[2].static_flaps *= -1;
            IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnStatusData(Object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    StatusMessage status = IxridorDevice.getInstance().statusData;
                    if (status != null)
                    {
                        // Same mapping as the inner pages: an input of 3800 shows as -800.
                        inputSlider.Value = -(status.rcin_flapsphase_switch - 3000);
                    }
                }));
        }
    }
}
