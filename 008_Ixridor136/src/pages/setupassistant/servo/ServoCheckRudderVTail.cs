/*
 * Runs the servo check step for the rudder when the wing type is VTAIL. Activation shows a
 * negative rudder mix as checked and sends the configuration. It then puts the device into setup
 * mode with only the rudder axis at 100% gain and dual rate, and starts mirroring the processed
 * rudder input on a slider. Toggling negates the mix and resends the configuration. Deactivated
 * resets all axes and removes the status handler, so both calls must come in pairs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.setupassistant.servo
{
    /// <summary>
    /// Interaction logic for ServoCheckRudderVTail.xaml
    /// </summary>
    public partial class ServoCheckRudderVTail : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Page for reversing the rudder when rudder is mixed (wingtype VTAIL); the direction lives in
        /// the sign of rcout_mix_rudder rather than a per-output reverse flag.
        /// </summary>
        private SetupAssistantFrame parentFrame;
        /// <summary>
        /// Set around the checkbox update in activated() so that OnServoDirectionChange does not
        /// negate the mix while the stored value is being shown.
        /// </summary>
        private bool noReverse = false;

        public ServoCheckRudderVTail(SetupAssistantFrame parentFrame)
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
            // Shown only for wingtype VTAIL; with no configuration loaded yet the page is not filtered
            // by wingtype.
            if (config != null && config.system.wingtype != (int)WingType.VTAIL) return false;
            // When the wingtype filter passes, CustomData RUDDER set to false still hides the
            // page; a missing key counts as enabled.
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
                // For example, a mix of -50 shows checked, while 50 or 0 shows unchecked.
                cbServoDirection.IsChecked = config.system.rcout_mix_rudder < 0;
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
            if(noReverse == false)
            {
                Configuration config = IxridorDevice.getInstance().systemConfig;
                // Without a loaded configuration there is no mix to negate, so the toggle is
                // ignored.
                if (config == null) return;
                // Negates in place, for example 50 becomes -50, so toggling twice restores the
                // original value.
                IxridorDevice.getInstance().setConfigValue("system.rcout_mix_rudder", -config.system.rcout_mix_rudder);
                IxridorDevice.getInstance().sendConfiguration(true);
            }
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            // Queued on the dispatcher because WPF elements are owned by their thread. statusData
            // is read when the queued action runs.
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
