using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;

namespace Ixridor_1_1_1.pages.setupassistant {
    public partial class SensorcheckAileron : UserControl, SetupAssistantPageInterface {
        private const int GAIN = 75;
        private SetupAssistantFrame parentFrame;

        public SensorcheckAileron(SetupAssistantFrame parentFrame) {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            progressSlider.Visibility = Visibility.Collapsed;
        }

        public string getName() {
            return (string)this.FindResource("SETUP_PAGE_SENSORCHECK");
        }

        public bool canEnter() {
            return true;
        }

        public void activated() {
            IxridorDevice device = IxridorDevice.getInstance();
            Configuration config = device.systemConfig;
            if (config != null) {
                cbReverseGyro.IsChecked = config.system.sensor_aileron_invert == 1;
            }

            SetupModeMessage setupMode = new SetupModeMessage();
            setupMode.reset_all_axis = 1;
            setupMode.axis_aileron = 1;
            setupMode.pidsettings.gain_direct = 0;
            setupMode.pidsettings.rc_dual_rate = 0;
            setupMode.pidsettings.gain = GAIN;
            setupMode.pidsettings.gain_i = GAIN;
            setupMode.pidsettings.max_i = 40000L;
            device.sendMessage(SetupModeMessage.SETSETUPMODE, setupMode.getBuffer());
            device.readMessage();

            device.StatusDataAvailable += OnStatusData;
        }

        public void deactivated() {
            IxridorDevice device = IxridorDevice.getInstance();
            SetupModeMessage setupMode = new SetupModeMessage();
            setupMode.reset_all_axis = 1;
            device.sendMessage(SetupModeMessage.SETSETUPMODE, setupMode.getBuffer());
            device.readMessage();

            device.StatusDataAvailable -= OnStatusData;
        }

        private void OnGyroDirectionChange(object sender, RoutedEventArgs e) {
            bool reversed = cbReverseGyro.IsChecked.Value;
            IxridorDevice device = IxridorDevice.getInstance();
            device.setConfigValue("system.sensor_aileron_invert", reversed ? 1 : 0);
            device.sendConfiguration(true);

            SetupModeMessage setupMode = new SetupModeMessage();
            setupMode.reset_all_axis = 1;
            setupMode.axis_aileron = 1;
            setupMode.pidsettings.gain_direct = 0;
            setupMode.pidsettings.rc_dual_rate = 0;
            setupMode.pidsettings.gain = GAIN;
            setupMode.pidsettings.gain_i = GAIN;
            setupMode.pidsettings.max_i = 40000L;
            device.sendMessage(SetupModeMessage.SETSETUPMODE, setupMode.getBuffer());
            device.readMessage();
        }

        private void OnStatusData(object sender, EventArgs e) {
            StatusMessage status = IxridorDevice.getInstance().statusData;
            if (status != null) {
                progressSlider.Value = status.rc_out[0] - 3000;
            }
        }
    }
}
