/*
 * Expert settings panel for one flight mode that names six child controls from a "mode" plus
 * number prefix and shows or hides the speed-reduction row depending on the device's system
 * configuration. The constructor subscribes one handler to both the config-available and
 * config-changed events of the shared device instance. Each time either event fires, that handler
 * reads the current configuration on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.pages;
using Action = System.Action;

namespace Ixridor_1_3_6 {
    /// <summary>
    /// Interaktionslogik für ModeSettingsExpert.xaml
    /// </summary>
    public partial class ModeSettingsExpert : UserControl {
        PageSwitchInterface pageSwitch;
        private string communicationName;

        public ModeSettingsExpert(PageSwitchInterface pageSwitch, int mode) {
            this.pageSwitch = pageSwitch;
            InitializeComponent();

            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            CommunicationName = "mode" + mode;
            IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfigAvailable;
            IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfigAvailable;
        }

        public string CommunicationName {
            get { return this.communicationName; }
            set {
                this.communicationName = value;
                aileron.CommunicationName = value + ".aileron";
                elevator.CommunicationName = value + ".elevator";
                rudder.CommunicationName = value + ".rudder";
                // These keys use suffixes that differ from the control names; for example, mode 1
                // gives "mode1.static_elevator_offset".
                elevator_offset.CommunicationName = value + ".static_elevator_offset";
                aileron_to_rudder.CommunicationName = value + ".aileron_to_rudder_mix";
                speed_reduction.CommunicationName = value + ".speed_reduction";
            }
        }

        void OnSystemConfigAvailable(object sender, EventArgs args) {
            // BeginInvoke moves the work onto the control's UI thread, since WPF elements may only
            // be touched there.
            this.Dispatcher.BeginInvoke((Action)(() => {
                Configuration config = IxridorDevice.getInstance().systemConfig;

                if(config != null) {
                    // An address below 16 shows the label, control and separator together, and any
                    // other value collapses all three; a null config leaves them unchanged.
                    speed_label.Visibility = config.system.speedsensor_addr < 16 ? Visibility.Visible : Visibility.Collapsed;
                    speed_reduction.Visibility = speed_label.Visibility;
                    speed_separator.Visibility = speed_label.Visibility;
                }
            
            }));
        }
    }
}
