/*
 * Runs a rudder gyro check. On activation it loads the rudder-invert flag into a checkbox, puts
 * the device into setup mode for the rudder axis with fixed gains and subscribes to status data.
 * Each status update puts the rudder output on a slider, offset by 3000. Toggling the checkbox
 * stores and uploads the invert flag and then sends the same setup-mode message again.
 * Deactivation resets all axes and unsubscribes. Every setup message sent is followed by a
 * readMessage call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.setupassistant
{
    public partial class SensorcheckRudder : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Used for both gain and gain_i in every rudder setup message on this page.
        /// </summary>
        private const int GAIN = 75;
        private SetupAssistantFrame parentFrame;

        public SensorcheckRudder(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            this.InitializeComponent();

            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            // The slider starts collapsed.
            this.progressSlider.Visibility = Visibility.Collapsed;
        }

        public string getName()
        {
            return (string)this.FindResource("SETUP_PAGE_SENSORCHECK");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {
            Configuration config = IxridorDevice.getInstance().systemConfig;
            // The checkbox is only synced when the device already holds a system configuration.
            if (config != null)
            {
                this.cbReverseGyro.IsChecked = config.system.sensor_rudder_invert == 1;
            }

            SetupModeMessage setupMsg = new SetupModeMessage();
            // reset_all_axis with axis_rudder set selects only the rudder axis, with direct gain
            // and dual rate at zero.
            setupMsg.reset_all_axis = 1;
            setupMsg.axis_rudder = 1;
            setupMsg.pidsettings.gain_direct = 0;
            setupMsg.pidsettings.rc_dual_rate = 0;
            setupMsg.pidsettings.gain = GAIN;
            setupMsg.pidsettings.gain_i = GAIN;
            setupMsg.pidsettings.max_i = 40000;
            IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, setupMsg.getBuffer());
            // Each sendMessage here is followed by one readMessage.
            IxridorDevice.getInstance().readMessage();

            IxridorDevice.getInstance().StatusDataAvailable += OnStatusData;

        }

        public void deactivated()
        {
            SetupModeMessage setupMsg = new SetupModeMessage();
            setupMsg.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, setupMsg.getBuffer());
            IxridorDevice.getInstance().readMessage();

            // Unsubscribes after the reset message is sent, matching the subscription made in
            // activated().
            IxridorDevice.getInstance().StatusDataAvailable -= OnStatusData;
        }

        private void OnGyroDirectionChange(object sender, RoutedEventArgs e)
        {
            bool val = this.cbReverseGyro.IsChecked.Value;
            // Checked maps to 1 and unchecked to 0, the same encoding activated() compares
            // against.
            IxridorDevice.getInstance().setConfigValue("system.sensor_rudder_invert", val ? 1 : 0);
            IxridorDevice.getInstance().sendConfiguration(true);

            // Sends the same setup-mode message as activated() again, after the configuration
            // upload.
            SetupModeMessage setupMsg = new SetupModeMessage();
            setupMsg.reset_all_axis = 1;
            setupMsg.axis_rudder = 1;
            setupMsg.pidsettings.gain_direct = 0;
            setupMsg.pidsettings.rc_dual_rate = 0;
            setupMsg.pidsettings.gain = GAIN;
            setupMsg.pidsettings.gain_i = GAIN;
            setupMsg.pidsettings.max_i = 40000;
            IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, setupMsg.getBuffer());
            IxridorDevice.getInstance().readMessage();
        }

        private void OnStatusData(object sender, EventArgs e)
        {
            StatusMessage status = IxridorDevice.getInstance().statusData;
            if (status != null)
            {
                // RC[2] is Rudder
                this.progressSlider.Value = status.rc_out[2] - 3000;
            }

        }
    }
}
