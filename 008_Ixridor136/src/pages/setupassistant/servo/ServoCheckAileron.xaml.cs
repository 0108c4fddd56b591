/*
 * Runs the servo check step for the aileron axis. Activation loads the current direction into the
 * checkbox and sends the configuration. It then puts the device into setup mode with only the
 * aileron axis at 100% gain and dual rate, enables every servo output except throttle, and
 * subscribes to status updates that move the input slider. Deactivation resets all axes and
 * unsubscribes, so activated and deactivated must come in pairs or the handler is added twice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.setupassistant.servo
{
    /// <summary>
    /// Interaction logic for ServoCheckAileron.xaml
    /// </summary>
    public partial class ServoCheckAileron : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;
        /// <summary>
        /// True while activated() sets the checkbox from the loaded configuration.
        /// OnServoDirectionChange does nothing while it is set, so showing the stored direction
        /// does not also reverse it.
        /// </summary>
        private bool noReverse = false;

        public ServoCheckAileron(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;

            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        /**
          * setupassistant page
          */
        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_SERVOCHECK");
        }

        /**
          * setupassistant page
          */
        public bool canEnter()
        {
            // Shown unless CustomData holds AILERON as false; a missing key counts as enabled.
            return !parentFrame.CustomData.ContainsKey("AILERON") || (bool)parentFrame.CustomData["AILERON"];
        }

        /**
          * setupassistant page
          */
        public void activated()
        {
            Configuration config = IxridorDevice.getInstance().systemConfig;
            if (config != null)
            {
                noReverse = true;
                // For VTAIL or NONE, the direction is the reverse flag of the first output
                // carrying aileron, flap or aileron-flap. For other wing types it is the sign of
                // the aileron mix, and a negative mix shows as checked.
                if (config.system.wingtype == (int)WingType.VTAIL || config.system.wingtype == (int)WingType.NONE)
                {
                    // get first servo function mapped
                    int index = IxridorDevice.getInstance().findFirstServoFunctionMapped((int)ServoFunction.AILERON, (int)ServoFunction.FLAP, (int)ServoFunction.AILERONFLAP);
                    // An index of 16 or more is not used to read rcout, and the checkbox keeps its
                    // previous state.
                    if (index < 16)
                        cbServoDirection.IsChecked = (config.system.rcout[index].reverse == 1);
                }
                else
                {
                    cbServoDirection.IsChecked = config.system.rcout_mix_aileron < 0;
                }
                noReverse = false;
            }

            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage msg = new SetupModeMessage();
            msg.reset_all_axis = 1;
            msg.axis_aileron = 1;
            msg.pidsettings.gain_direct = 100;    // aileron gain = 100%
            
            msg.pidsettings.rc_dual_rate = 100;   // RC-DualRate = 100%   

            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, msg.getBuffer());
            
            // Enable all servo outputs but the throttle.
            ServoOutputDisableMessage outputDisableMsg = new ServoOutputDisableMessage();
            outputDisableMsg.state = IxridorDevice.SERVO_DISABLE_MESSAGE_ENABLE_NO_THROTTLE;
            IxridorDevice.getInstance().sendMessageAndReceive(ServoOutputDisableMessage.SERVO_OUTPUT_DISABLE, outputDisableMsg.getBuffer());

            IxridorDevice.getInstance().StatusDataAvailable += OnStatusData;
        }

        /**
          * setupassistant page
          */
        public void deactivated(bool moveForward)
        {
            SetupModeMessage msg = new SetupModeMessage();
            msg.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, msg.getBuffer());

            IxridorDevice.getInstance().StatusDataAvailable -= OnStatusData;
        }

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
        {
            if (noReverse == false)
            {
                Configuration config = IxridorDevice.getInstance().systemConfig;
                // Uses the same wingtype test as activated, so the toggle changes the value the
                // checkbox was loaded from.
                if (config.system.wingtype == (int)WingType.VTAIL || config.system.wingtype == (int)WingType.NONE)
                {
                    IxridorDevice.getInstance().reverseServoFunctionMapped((int)ServoFunction.AILERON, (int)ServoFunction.FLAP, (int)ServoFunction.AILERONFLAP);
                }
                else
                {
                    // Negating keeps the amount and flips the sign. For example, 80 becomes -80,
                    // which the next activation shows as checked.
                    IxridorDevice.getInstance().setConfigValue("system.rcout_mix_aileron", -config.system.rcout_mix_aileron);
                }
                IxridorDevice.getInstance().sendConfiguration(true);
            }
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            // The slider update is queued on the control's dispatcher, which owns the WPF
            // elements. statusData is read when the queued action runs, not when the event fired.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if (status != null)
                {
                    inputSlider.Value = status.rcin_aileron_processed;
                }
            }));
        }
    }
}
