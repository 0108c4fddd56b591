/*
 * Drives a setup-assistant page that checks the inner flap servos when flaps are switched, alone
 * or with proportional control. activated writes a temporary configuration into the device
 * singleton's systemConfig and sends it: phase switch source 2, and static flap deflections of
 * -800 in phase 0 and 800 in phase 2. It then enters setup mode, sends the no-throttle servo
 * output state and subscribes to status updates. OnStatusData mirrors the phase switch input on a
 * slider, and OnServoDirectionChange negates both static deflections. deactivated zeroes the
 * temporary values, restores the default speed, unsubscribes and saves the checkbox state as
 * flaps_inner_inverted in CustomData.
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
    /// Interaction logic for FlapsCheckInnerSwitch.xaml
    /// </summary>
    public partial class FlapsCheckInnerSwitch : UserControl, SetupAssistantPageInterface
    {
        SetupAssistantFrame parentFrame;

        public FlapsCheckInnerSwitch(SetupAssistantFrame parentFrame)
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
            // Complements FlapsCheckInner, which takes the PROPORTIONAL control mode instead. Here
            // any flap type except FLAPS4_SPOILER qualifies, with either SWITCH or
            // SWITCH_PROPORTIONAL control.
            return parentFrame.CustomData.ContainsKey("flaps_activated")
                && (bool)parentFrame.CustomData["flaps_activated"]
                && (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"]
                != FlapsSettings.FlapsType.FLAPS4_SPOILER
                && ((FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"]
                == FlapsSettings.FlapsControl.SWITCH ||
                (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"]
                == FlapsSettings.FlapsControl.SWITCH_PROPORTIONAL);
        }

        public void activated()
        {
            String imgname = "servocheck_flaps4_inner.png";
            // Only FLAPS6 switches to the six-flap picture.
            if ((FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS6)
            {
                imgname = "servocheck_flaps6_inner.png";
            }
            imgPlane.Source = ResourceManager.getImageResource("res/setupassistant/" + imgname);

            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 2;
            cfg.system.rcout[5].function = (byte)OutputMapping.Function.FLP_I;
            cfg.system.rcout[5].reverse = 1;
            cfg.system.rcout[6].function = (byte)OutputMapping.Function.FLP_I_AUX;
            cfg.system.flaps_speed = 200;
            // Proportional inner travel is set here too and zeroed in deactivated, but
            // OnServoDirectionChange does not touch it.
            cfg.system.flaps_proportional_inner_up = 100;
            cfg.system.flaps_proportional_inner_down = 100;
            // Phases 0 and 2 get deflections of equal size and opposite sign; phase 1 is not
            // touched here.
            cfg.system.flaps_phase[0].static_flaps = -800;
            cfg.system.flaps_phase[2].static_flaps = 800;
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage setupmode = new SetupModeMessage();
            setupmode.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, setupmode.getBuffer());

            ServoOutputDisableMessage disable = new ServoOutputDisableMessage();
            disable.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, disable.getBuffer());

            // Removed again in deactivated with an equal delegate, so each activation must be
            // matched by one deactivation.
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusData);
        }

        public void deactivated(bool moveForward)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 0;
            // The cast requires the defaults entry for system.flaps_speed to be boxed as an int.
            cfg.system.flaps_speed = (int)ConfigurationDefaultValues.getDefaults()["system.flaps_speed"];
            cfg.system.flaps_proportional_inner_up = 0;
            cfg.system.flaps_proportional_inner_down = 0;
            // Zeroing both phases also clears any sign flip from OnServoDirectionChange, so the
            // direction choice survives only as the CustomData flag below.
            cfg.system.flaps_phase[0].static_flaps = 0;
            cfg.system.flaps_phase[2].static_flaps = 0;
            IxridorDevice.getInstance().sendConfiguration(true);

            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusData);
            parentFrame.CustomData["flaps_inner_inverted"] = cbServoDirection.IsChecked;
        }

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            // Flips the sign of both deflections: -800 and 800 become 800 and -800, and a second
            // call restores them.
            cfg.system.flaps_phase[0].static_flaps *= -1;
            cfg.system.flaps_phase[2].static_flaps *= -1;
            IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnStatusData(Object sender, EventArgs e)
        {
            // The slider may only be changed on the control's dispatcher thread, so the read and
            // update are queued there.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if (status != null)
                {
                    // Reads the phase switch channel rather than the proportional one, with the
                    // same 3000-minus mapping: 2500 shows as 500.
                    inputSlider.Value = -(status.rcin_flapsphase_switch - 3000);
                }
            }));
        }

    }
}
