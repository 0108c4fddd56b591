/*
 * Telemetry settings page that lets the user pick a protocol and assign addresses to several
 * telemetry values, hiding fields the chosen protocol does not use. Every address selector is
 * registered in msbSelectors and shares two handlers. One handler marks duplicate address choices
 * in pink and sets the global msbClashDetected flag. The other highlights, in an opened drop-down,
 * the addresses that other visible selectors already use. Visibility feeds into both handlers, so
 * each protocol change re-runs the clash check.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6 {
    /// <summary>
    /// Interaktionslogik für ReceiverTelemetry.xaml
    /// </summary>
    public partial class ReceiverTelemetry : UserControl {
        /// <summary>
        /// Holds every address selector in the order addItems registered them; the clash and
        /// highlight logic only looks at entries here.
        /// </summary>
        private List<InputSelectionComponent> msbSelectors = new List<InputSelectionComponent>();

        public ReceiverTelemetry() {
            InitializeComponent();

            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            for (int i = 0; i < 3; i++) {
                protocol.addItem(i, StringResource.getString("system.telemetry_type_" + i));
            }

            // The handler is attached before the stored protocol is loaded, so a change event
            // raised by the load reaches OnProtocolChange.
            protocol.ValueChange += OnProtocolChange;
            protocol.updateValue();

            addItems(addressGainAileron);
            addItems(addressGainElevator);
            addItems(addressGainRudder);
            addItems(addressPhase);
            addItems(addressState);
            addItems(addressVoltage1);
            addItems(addressVoltage2);

            alarmVoltage1on.updateValue();
            alarmVoltage1off.updateValue();

            // The second voltage address needs a nonzero protocol and a device with at least 12
            // servos; the two voltage-2 alarms copy its visibility.
            addressVoltage2.Visibility = protocol.getValue() == 0 ? Visibility.Collapsed : (VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo) >= 12 ? Visibility.Visible : Visibility.Collapsed);
            alarmVoltage2on.Visibility = addressVoltage2.Visibility;
            alarmVoltage2on.updateValue();
            alarmVoltage2off.Visibility = addressVoltage2.Visibility;
            alarmVoltage2off.updateValue();

            OnMSBValueChanged(this, System.EventArgs.Empty);
        }

        public void OnProtocolChange(object sender, System.EventArgs args) {
            addrLabel.Visibility = protocol.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed;
            separator.Visibility = protocol.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed;
            addressGainAileron.Visibility = protocol.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed;
            addressGainElevator.Visibility = protocol.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed;
            addressGainRudder.Visibility = protocol.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed;
            // The phase address shows only for protocol 1, and the state address only for protocol
            // 2.
            addressPhase.Visibility = protocol.getValue() == 1 ? (protocol.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed;
            addressState.Visibility = protocol.getValue() == 2 ? (protocol.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed;
            addressVoltage1.Visibility = protocol.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed;
            addressVoltage2.Visibility = protocol.getValue() == 0 ? Visibility.Collapsed : (VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo) >= 12 ? Visibility.Visible : Visibility.Collapsed);
            alarmVoltage2on.Visibility = addressVoltage2.Visibility;
            alarmVoltage2off.Visibility = addressVoltage2.Visibility;
            // Hidden selectors are excluded from clash checks, so any visibility change requires
            // re-evaluating clashes.
            OnMSBValueChanged(this, System.EventArgs.Empty);
        }

        private void OnMSBDropDownOpened(object sender, System.EventArgs e) {
            var inputSelectionComponent = (InputSelectionComponent) sender;

            // Items 0 to 15 are reset first so that marks from an earlier opening do not linger;
            // item 255 is never marked.
            for (int i = 0; i < 16; i++) {
                var plain = inputSelectionComponent.getItemByID(i);
                plain.Foreground = Brushes.Black;
                plain.FontWeight = FontWeights.Normal;
            }

            foreach (var other in this.msbSelectors) {
                if (other == inputSelectionComponent || other.Visibility != Visibility.Visible) {
                    continue;
                }

                int value = other.getValue();

                if (value == 0xff) {
                    continue;
                }

                // For example, if the elevator selector holds 3, item 3 of the opened selector
                // turns red and bold.
                var item = inputSelectionComponent.getItemByID(value);

                item.Foreground = Brushes.Red;
                item.FontWeight = FontWeights.Bold;
            }
        }

        private void OnMSBValueChanged(object sender, System.EventArgs e) {
            // The flag is cleared up front and set by any clash found, so it reflects only the
            // current selections.
            IxridorInterface.msbClashDetected = false;

            foreach (var selection in this.msbSelectors) {
                bool clash = false;

                foreach (var other in this.msbSelectors) {
                    if(other == selection) {
                        continue;
                    }

                    // A clash needs equal values, a value other than 255, and both selectors
                    // visible; for example, aileron and rudder both on 4 turn both pink, while
                    // both on 255 do not.
                    if(selection.getValue() == other.getValue() && selection.getValue() != 0xff && selection.Visibility == Visibility.Visible && other.Visibility == Visibility.Visible) {
                        clash = IxridorInterface.msbClashDetected = true;
                        break;
                    }
                }

                if(clash) {
                    selection.Background = new SolidColorBrush(Color.FromRgb(255, 200, 200));
                } else {
                    selection.Background = Brushes.White;
                }
            }
        }

        void addItems(InputSelectionComponent cmp) {
            for(int i = 0; i < 16; i++) {
                cmp.addItem(i, StringResource.getString("system.telemetry_addr_" + i));
            }

            // Each selector offers IDs 0 to 15 plus 255, and 255 is the one value exempt from
            // clash marking.
            cmp.addItem(255, StringResource.getString("system.telemetry_addr_255"));
            // Values are loaded before the change handlers are attached; the constructor runs the
            // clash check once all selectors are loaded.
            cmp.updateValue();

            msbSelectors.Add(cmp);
            cmp.DropDownOpened += OnMSBDropDownOpened;
            cmp.ValueChange += OnMSBValueChanged;
        }
    }
}
