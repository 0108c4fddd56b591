/*
 * Telemetry settings for the receiver: a protocol selector with three entries and seven address
 * selectors, each offering addresses 0 to 15 plus 255. OnProtocolChange shows or hides the
 * selectors for the chosen protocol. Protocol 0 hides all of them, phase appears only for 1 and
 * state only for 2. The second voltage needs a non-zero protocol and a device with at least 12
 * servos.
 */
#pragma warning disable 1591

namespace Ixridor_1_1_1 {

    /// <summary>
    /// ReceiverTelemetry
    /// </summary>
    public partial class ReceiverTelemetry : System.Windows.Controls.UserControl {

        /// <summary>
        /// ReceiverTelemetry
        /// </summary>
        public ReceiverTelemetry() {
            this.InitializeComponent();
            
            // load styles to local resources
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            for(int i = 0; i < 3; ++i)
            {
                this.protocol.addItem(i, Ixridor_1_1_1.util.StringResource.getString("system.telemetry_type_" + i));
            }
            
            // The handler is attached before updateValue, so any change that call reports already
            // updates the visibility.
            protocol.ValueChange += OnProtocolChange;
            protocol.updateValue();
            
            addItems(addressGainAileron);
            addItems(addressGainElevator);
            addItems(addressGainRudder);
            addItems(addressPhase);
            addItems(addressState);
            addItems(addressVoltage1);
            addItems(addressVoltage2);
            
            // Only the second voltage selector's visibility is set here, using the same rule as in
            // OnProtocolChange.
            addressVoltage2.Visibility = (protocol.getValue() == 0 || Ixridor_1_1_1.util.VersionHelper.getDeviceServoCount(Ixridor_1_1_1.communication.IxridorDevice.getInstance().versionInfo) < 12) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Example: protocol 1 on a device with 8 servos shows the label, the separator, the three
        /// gain selectors, phase and the first voltage. It hides state and the second voltage.
        /// </summary>
        public void OnProtocolChange(object sender, System.EventArgs args)
        {
            addrLabel.Visibility = (protocol.getValue() == 0) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            separator.Visibility = (protocol.getValue() == 0) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            addressGainAileron.Visibility = (protocol.getValue() == 0) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            addressGainElevator.Visibility = (protocol.getValue() == 0) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            addressGainRudder.Visibility = (protocol.getValue() == 0) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            addressPhase.Visibility = (protocol.getValue() == 1 && protocol.getValue() != 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            addressState.Visibility = (protocol.getValue() == 2 && protocol.getValue() != 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            addressVoltage1.Visibility = (protocol.getValue() == 0) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            addressVoltage2.Visibility = (protocol.getValue() == 0 || Ixridor_1_1_1.util.VersionHelper.getDeviceServoCount(Ixridor_1_1_1.communication.IxridorDevice.getInstance().versionInfo) < 12) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }
        
        private void addItems(Ixridor_1_1_1.component.InputSelectionComponent cmp)
        {
            for (int i = 0; i < 16; i++)
                cmp.addItem(i, Ixridor_1_1_1.util.StringResource.getString("system.telemetry_addr_" + i));
            
            // 255 is offered after the sixteen numbered addresses and is labelled from its own
            // resource key.
            cmp.addItem(255, Ixridor_1_1_1.util.StringResource.getString("system.telemetry_addr_255"));
            cmp.updateValue();
        }
    }
}

#pragma warning restore 1591
