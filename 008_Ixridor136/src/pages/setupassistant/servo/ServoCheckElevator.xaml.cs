/*
 * Runs the servo check step for the elevator axis. It shows the current elevator direction and
 * switches the device into setup mode with only the elevator axis at 100% gain and dual rate.
 * While the page is active, it mirrors the processed elevator input on a slider. Toggling the
 * checkbox reverses the direction and resends the configuration. Deactivated resets all axes and
 * removes the status handler added in activated. Unlike the aileron step, it sends no servo output
 * enable message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.setupassistant.servo
{
    /// <summary>
    /// Interaction logic for ServoCheckElevator.xaml
    /// </summary>
    public partial class ServoCheckElevator : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;
        /// <summary>
        /// Keeps the checkbox update in activated() from being taken as a user reversal by
        /// OnServoDirectionChange.
        /// </summary>
        private bool noReverse = false;

        public ServoCheckElevator(SetupAssistantFrame parentFrame)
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
            Configuration config = IxridorDevice.getInstance().systemConfig;
            // Hidden for wingtype VTAIL once a configuration is loaded.
            if (config != null && config.system.wingtype == (int)WingType.VTAIL) return false;
            // Once past the VTAIL filter, the page opens unless CustomData holds ELEVATOR as
            // false; a missing key counts as enabled.
            return !parentFrame.CustomData.ContainsKey("ELEVATOR") || (bool)parentFrame.CustomData["ELEVATOR"];
        }

        /**
          * setupassistant page
          */
        public void activated()
        {
            Configuration config = IxridorDevice.getInstance().systemConfig;
            if(config != null)
            {
                noReverse = true;
                // With VTAIL, the reverse flag of the first output mapped to elevator holds the
                // direction. Otherwise the sign of the elevator mix does, and negative means
                // checked.
                if (config.system.wingtype == (int)WingType.VTAIL)
                {
                    // get first servo function mapped
                    int index = IxridorDevice.getInstance().findFirstServoFunctionMapped((int)ServoFunction.ELEVATOR);
                    // Only indices below 16 are read from rcout; otherwise the checkbox keeps its
                    // previous state.
                    if (index < 16)
                        cbServoDirection.IsChecked = (config.system.rcout[index].reverse == 1);
                }
                else
                {
                    cbServoDirection.IsChecked = config.system.rcout_mix_elevator < 0;
                }
                noReverse = false;
            }

            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage msg = new SetupModeMessage();
            msg.reset_all_axis = 1;
            // Sets the reset flag and enables only the elevator axis; deactivated sends the reset
            // flag alone.
            msg.axis_elevator = 1;
            msg.pidsettings.gain_direct = 100;    // Elevator gain = 100%
            
            msg.pidsettings.rc_dual_rate = 100;   // RC-DualRate = 100%   

            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, msg.getBuffer());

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
                // Must pick the same place as activated: the per-output flag for VTAIL and the mix
                // sign otherwise. For example, a mix of 60 becomes -60.
                if (config.system.wingtype == (int)WingType.VTAIL)
                {
                    IxridorDevice.getInstance().reverseServoFunctionMapped((int)ServoFunction.ELEVATOR);
                }
                else
                {
                    IxridorDevice.getInstance().setConfigValue("system.rcout_mix_elevator", -config.system.rcout_mix_elevator);
                }
                IxridorDevice.getInstance().sendConfiguration(true);
            }
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            // Queued on the dispatcher because the slider may only be changed on its own thread.
            // statusData is read when the action runs.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if (status != null)
                {
                    inputSlider.Value = status.rcin_elevator_processed;
                }
            }));
        }
    }
}
