/*
 * A setup assistant page for checking the aileron gyro. On entry it shows the stored aileron
 * invert flag in a checkbox, puts the device into setup mode with only the aileron axis active at
 * fixed gains, and subscribes to status updates. Toggling the checkbox writes the flag into the
 * configuration, sends it, and repeats the setup-mode command. Leaving the page, in either
 * direction, resets all axes and unsubscribes. Status updates move a slider from the first RC
 * output, although the constructor collapses that slider.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for sensorcheckaileron.xaml
    /// </summary>
    public partial class SensorcheckAileron : UserControl, SetupAssistantPageInterface
    {
        /// <summary>
        /// Used for both gain and gain_i in every setup-mode message this page sends.
        /// </summary>
        private const int GAIN = 75;
    
        SetupAssistantFrame parentFrame;

        public SensorcheckAileron(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
            progressSlider.Visibility = Visibility.Collapsed;
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_SENSORCHECK");
        }

        public bool canEnter()
        {
            // The page is skipped only when the frame's CustomData holds AILERON as false; a
            // missing key lets it be entered. Any non-bool value under that key throws on the
            // cast.
            return !parentFrame.CustomData.ContainsKey("AILERON") || (bool)parentFrame.CustomData["AILERON"];
       }

        public void activated()
        {
            Configuration systemConfig = IxridorDevice.getInstance().systemConfig;
            if(systemConfig != null)
            {
                // With no configuration loaded, the checkbox keeps whatever state it already had.
                cbReverseGyro.IsChecked = systemConfig.system.sensor_aileron_invert == 1;
            }

            SetupModeMessage message = new SetupModeMessage();
            message.reset_all_axis = 1;
            message.axis_aileron = 1;
            message.pidsettings.gain_direct = 0;
            message.pidsettings.rc_dual_rate = 0;
            message.pidsettings.gain = GAIN;
            message.pidsettings.gain_i = GAIN;
            message.pidsettings.max_i = 40000;
            
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, message.getBuffer());

            // Paired with the removal in deactivated. Activating twice without deactivating would
            // attach the handler twice.
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusData;
        }

        public void deactivated(bool moveForward)
        {
            SetupModeMessage message = new SetupModeMessage();
            // Only reset_all_axis is set, so no axis stays in setup mode after the page is left.
            message.reset_all_axis = 1;
            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, message.getBuffer());
            
            IxridorDevice.getInstance().StatusDataAvailable -= OnStatusData;
        }

        private void OnGyroDirectionChange(object sender, RoutedEventArgs e)
        {
            bool state = cbReverseGyro.IsChecked.Value;
            IxridorDevice.getInstance().setConfigValue("system.sensor_aileron_invert", state ? 1 : 0);
            IxridorDevice.getInstance().sendConfiguration(true);

            SetupModeMessage message = new SetupModeMessage();
            message.reset_all_axis = 1;
            message.axis_aileron = 1;
            message.pidsettings.gain_direct = 0;
            message.pidsettings.rc_dual_rate = 0;
            message.pidsettings.gain = GAIN;
            message.pidsettings.gain_i = GAIN;
            message.pidsettings.max_i = 40000;

            IxridorDevice.getInstance().sendMessageAndReceive(SetupModeMessage.SETSETUPMODE, message.getBuffer());
        }
        
        private void OnStatusData(object sender, EventArgs e)
        {
            // The update is queued on the control's dispatcher, so the slider is touched on the UI
            // thread whichever thread raised the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if(status != null)
                {
                    // Output 0 is shifted down by 3000; for example, rc_out[0] = 3400 puts the
                    // slider at 400.
                    progressSlider.Value = status.rc_out[0]-3000;
                }

            }));
        }
    }
}
