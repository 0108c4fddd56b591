/*
 * Runs the setup step that checks the middle flap servos on a six-flap proportional setup.
 * canEnter reads the choices that earlier pages stored in the frame's CustomData. activated writes
 * temporary middle-flap values into the shared device configuration, sends it, puts the device
 * into setup mode and subscribes to status updates. While the page is shown, each status update
 * moves the input slider, and the direction checkbox flips the sign of both middle values.
 * deactivated restores the flap values, unsubscribes and records the checkbox state for later
 * pages.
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
    /// Interaction logic for FlapsCheckMiddle.xaml
    /// </summary>
    public partial class FlapsCheckMiddle : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public FlapsCheckMiddle(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_FLAPSCHECK");
        }

        public bool canEnter()
        {
            // flaps_type and flaps_control are read without a key check, so both must already be
            // in CustomData whenever flaps_activated is true, or the lookup fails.
            return parentFrame.CustomData.ContainsKey("flaps_activated")
                && ((bool)parentFrame.CustomData["flaps_activated"]
                    && (FlapsSettings.FlapsType)parentFrame.CustomData["flaps_type"] == FlapsSettings.FlapsType.FLAPS6
                    && (FlapsSettings.FlapsControl)parentFrame.CustomData["flaps_control"] == FlapsSettings.FlapsControl.PROPORTIONAL);
        }

        public void activated()
        {
            // Edits the device's shared configuration object in place; nothing reaches the device
            // until sendConfiguration is called below.
            Configuration conf = IxridorDevice.getInstance().systemConfig;
            conf.system.flaps_phase_switch = 3;
            conf.system.rcout[7].function = 110;
            conf.system.rcout[7].reverse = 1;
            conf.system.rcout[8].function = 111;
            conf.system.flaps_speed = 200;
            // Both middle values start positive at 100; OnServoDirectionChange flips them to -100
            // and back.
            conf.system.flaps_proportional_middle_up = 100;
            conf.system.flaps_proportional_middle_down = 100;
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage setupmode = new SetupModeMessage();
            setupmode.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, setupmode.getBuffer());

            // turn servoout off
            ServoOutputDisableMessage servoOutputDisableMessage = new ServoOutputDisableMessage();
            servoOutputDisableMessage.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, servoOutputDisableMessage.getBuffer());

            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(OnStatusData);
        }

        public void deactivated(bool moveForward)
        {
            Configuration conf = IxridorDevice.getInstance().systemConfig;
            conf.system.flaps_phase_switch = 0;
            conf.system.flaps_speed = (int)ConfigurationDefaultValues.getDefaults()["system.flaps_speed"];
            conf.system.flaps_proportional_middle_up = 0;
            conf.system.flaps_proportional_middle_down = 0;
            IxridorDevice.getInstance().sendConfiguration(true);

            // A new delegate for the same method on the same instance compares equal, so this
            // removes the handler added in activated.
            IxridorDevice.getInstance().StatusDataAvailable -= new EventHandler(OnStatusData);

            // Later pages read flaps_middle_inverted to learn the direction chosen on this page.
            parentFrame.CustomData["flaps_middle_inverted"] = cbServoDirection.IsChecked;
        }

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            Configuration conf = IxridorDevice.getInstance().systemConfig;
            conf.system.flaps_proportional_middle_up *= -1;
            conf.system.flaps_proportional_middle_down *= -1;
            IxridorDevice.getInstance().sendConfiguration(true);
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            // The slider is updated through the control's dispatcher, as WPF requires for touching
            // UI elements from the status event.
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if (status != null)
                {
                    // Mirrors the raw input around 3000: a reading of 2500 gives 500, and 3500
                    // gives -500.
                    inputSlider.Value = -(status.rcin_flaps_proportional_flaps - 3000);
                }
            }));
        }
    }
}
