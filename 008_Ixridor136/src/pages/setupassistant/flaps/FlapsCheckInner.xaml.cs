/*
 * Drives a setup-assistant page that checks the inner flap servos when flaps are controlled
 * proportionally. On entry, activated writes temporary values into the device singleton's
 * systemConfig (output mapping, phase switch source, speed and inner travel) and sends them. It
 * then puts the device in setup mode, sends the ENABLE_NO_THROTTLE servo output state and
 * subscribes to status updates. OnStatusData mirrors the flaps input on a slider, and
 * OnServoDirectionChange flips the sign of the inner travel and resends. deactivated undoes the
 * temporary values, unsubscribes and records the checkbox state in the frame's shared CustomData.
 */
namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Ixridor_1_3_6.communication;
    using Ixridor_1_3_6.communication.messages;
    using Ixridor_1_3_6.util;

    /// <summary>
    /// Interaction logic for FlapsCheckInner.xaml
    /// </summary>
    public partial class FlapsCheckInner : UserControl, SetupAssistantPageInterface
    {
        SetupAssistantFrame parentFrame;

        public FlapsCheckInner(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_FLAPSCHECK");
        }

        /// <summary>
        /// Accepted only when flaps are activated, the type is anything but FLAPS4_SPOILER and
        /// control is PROPORTIONAL. The &amp;&amp; chain stops at a missing or false
        /// flaps_activated before the other keys are read, so flaps_type and flaps_control must be
        /// present whenever flaps_activated is true.
        /// </summary>
        public bool canEnter()
        {
            return parentFrame.CustomData.ContainsKey("flaps_activated")
                && (bool)parentFrame.CustomData["flaps_activated"]
                && (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"]
                != FlapsSettings.FlapsType.FLAPS4_SPOILER
                && (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"]
                == FlapsSettings.FlapsControl.PROPORTIONAL;
        }

        public void activated()
        {
            String imgname = "servocheck_flaps4_inner.png";
            // FLAPS6 picks the six-flap image; every other type keeps the four-flap image.
            if (((FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"])
                == FlapsSettings.FlapsType.FLAPS6)
            {
                imgname = "servocheck_flaps6_inner.png";
            }

            imgPlane.Source = ResourceManager.getImageResource("res/setupassistant/" + imgname);

            // Mutates the shared systemConfig in place and then sends all of it. deactivated
            // resets the phase switch, speed and inner travel but leaves the rcout[5] and rcout[6]
            // mapping as set here.
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 3;
            cfg.system.rcout[5].function = (byte)OutputMapping.Function.FLP_I;
            cfg.system.rcout[5].reverse = 1;
            cfg.system.rcout[6].function = (byte)OutputMapping.Function.FLP_I_AUX;
            cfg.system.flaps_speed = 200;
            cfg.system.flaps_proportional_inner_up = 100;
            cfg.system.flaps_proportional_inner_down = 100;
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage setupmode = new SetupModeMessage();
            setupmode.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, setupmode.getBuffer());

            ServoOutputDisableMessage disable = new ServoOutputDisableMessage();
            disable.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, disable.getBuffer());

            // Pairs with the removal in deactivated; entering twice without leaving would attach
            // the handler twice.
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusData);
        }

        public void deactivated(bool moveForward)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            cfg.system.flaps_phase_switch = 0;
            // Speed returns to the value from the defaults table, not to what it held before
            // activated; the cast expects that entry to be boxed as an int.
            cfg.system.flaps_speed = (int)ConfigurationDefaultValues.getDefaults()["system.flaps_speed"];
            cfg.system.flaps_proportional_inner_up = 0;
            cfg.system.flaps_proportional_inner_down = 0;
            IxridorDevice.getInstance().sendConfiguration(true);

            // Removing a new EventHandler works because delegate equality compares target and
            // method, so this matches the one added in activated.
            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusData);
            // IsChecked is a nullable bool, so the stored object is a boxed bool, or null when the
            // checkbox is indeterminate.
            parentFrame.CustomData["flaps_inner_inverted"] = cbServoDirection.IsChecked;
        }

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            Configuration cfg = IxridorDevice.getInstance().systemConfig;
            // Negating both travels flips the inner direction: 100 becomes -100, and a second call
            // restores 100.
            cfg.system.flaps_proportional_inner_up *= -1;
            cfg.system.flaps_proportional_inner_down *= -1;
            IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnStatusData(Object sender, EventArgs e)
        {
            // BeginInvoke runs the update on this control's dispatcher thread, where WPF allows
            // the slider to be touched, and returns without waiting.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    StatusMessage status = IxridorDevice.getInstance().statusData;
                    if (status != null)
                    {
                        // The slider shows 3000 minus the raw input: 2000 gives 1000, 3000 gives 0
                        // and 4000 gives -1000.
                        inputSlider.Value = -(status.rcin_flaps_proportional_flaps - 3000);
                    }
                }));
        }

    }
}
