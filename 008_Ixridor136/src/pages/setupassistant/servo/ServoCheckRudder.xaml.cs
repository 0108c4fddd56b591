/*
 * Runs the servo check step for the rudder axis on wing types other than VTAIL. It shows whether
 * the first output mapped to rudder is reversed and puts the device into setup mode with only the
 * rudder axis at 100% gain and dual rate. Status updates move a slider with the processed rudder
 * input. Toggling the checkbox reverses that output and resends the configuration. Deactivated
 * resets all axes and removes the status handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.setupassistant.servo
{
    /// <summary>
    /// Interaction logic for ServoCheckRudder.xaml
    /// </summary>
    public partial class ServoCheckRudder : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;
        /// <summary>
        /// While true, OnServoDirectionChange ignores changes, so loading the stored direction in
        /// activated() does not reverse the servo.
        /// </summary>
        private bool noReverse = false;

        public ServoCheckRudder(SetupAssistantFrame parentFrame)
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
            // VTAIL is handled by ServoCheckRudderVTail. With no configuration loaded, the
            // wingtype filter does not apply and only CustomData RUDDER decides, with a missing
            // key counting as enabled.
            if (config != null && config.system.wingtype == (int)WingType.VTAIL) return false;
            return !parentFrame.CustomData.ContainsKey("RUDDER") || (bool)parentFrame.CustomData["RUDDER"];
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
                // For these wing types, the rudder direction is the reverse flag of the first
                // output mapped to rudder.
                if (config.system.wingtype != (int)WingType.VTAIL)
                {
                    // get first servo function mapped
                    int index = IxridorDevice.getInstance().findFirstServoFunctionMapped((int)ServoFunction.RUDDER);
                    // An index of 16 or more leaves the checkbox unchanged instead of indexing
                    // rcout.
                    if (index < 16)
                        cbServoDirection.IsChecked = (config.system.rcout[index].reverse == 1);
                }
                else
                {
                    // Only reached for wingtype VTAIL, which canEnter() excludes when a configuration
                    // is present.
                    cbServoDirection.IsChecked = config.system.rcout_mix_rudder < 0;
                }
                noReverse = false;
            }

            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage msg = new SetupModeMessage();
            msg.reset_all_axis = 1;
            // Sets the reset flag and enables only the rudder axis; deactivated sends the reset
            // flag alone.
            msg.axis_rudder = 1;
            msg.pidsettings.gain_direct = 100;    // Rudder gain = 100%
            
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
                // Follows the same wingtype test as activated, so the toggle changes the value the
                // checkbox was loaded from.
                if (config.system.wingtype != (int)WingType.VTAIL)
                {
                    IxridorDevice.getInstance().reverseServoFunctionMapped((int)ServoFunction.RUDDER);
                }
                else
                {
                    // Negates the mix, for example 40 becomes -40, so toggling twice restores the
                    // original value.
                    IxridorDevice.getInstance().setConfigValue("system.rcout_mix_rudder", -config.system.rcout_mix_rudder);
                }
                IxridorDevice.getInstance().sendConfiguration(true);
            }
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            // The update is queued on the dispatcher because WPF controls may only be changed on
            // the thread that owns them.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if (status != null)
                {
                    inputSlider.Value = status.rcin_rudder_processed;
                }
            }));
        }
    }
}
