#pragma warning disable 1591

namespace Ixridor_1_1_1 {
    
    
    /// <summary>
    /// ReceiverTelemetry
    /// </summary>
    public class ReceiverTelemetry : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 12 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent protocol;
        
        #line default
        #line hidden
        
        
        #line 13 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal System.Windows.Controls.Image separator;
        
        #line default
        #line hidden
        
        
        #line 14 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal System.Windows.Controls.Label addrLabel;
        
        #line default
        #line hidden
        
        
        #line 15 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent addressState;
        
        #line default
        #line hidden
        
        
        #line 16 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent addressPhase;
        
        #line default
        #line hidden
        
        
        #line 17 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent addressGainAileron;
        
        #line default
        #line hidden
        
        
        #line 18 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent addressGainElevator;
        
        #line default
        #line hidden
        
        
        #line 19 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent addressGainRudder;
        
        #line default
        #line hidden
        
        
        #line 20 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent addressVoltage1;
        
        #line default
        #line hidden
        
        
        #line 21 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent addressVoltage2;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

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
            
            protocol.ValueChange += OnProtocolChange;
            protocol.updateValue();
            
            addItems(addressGainAileron);
            addItems(addressGainElevator);
            addItems(addressGainRudder);
            addItems(addressPhase);
            addItems(addressState);
            addItems(addressVoltage1);
            addItems(addressVoltage2);
            
            addressVoltage2.Visibility = (protocol.getValue() == 0 || Ixridor_1_1_1.util.VersionHelper.getDeviceServoCount(Ixridor_1_1_1.communication.IxridorDevice.getInstance().versionInfo) < 12) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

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
            
            cmp.addItem(255, Ixridor_1_1_1.util.StringResource.getString("system.telemetry_addr_255"));
            cmp.updateValue();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Ixridor_1_1_1;component/pages/receiver/receivertelemetry.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Pages\Receiver\ReceiverTelemetry.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.protocol = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 2:
            this.separator = ((System.Windows.Controls.Image)(target));
            return;
            case 3:
            this.addrLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 4:
            this.addressState = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 5:
            this.addressPhase = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 6:
            this.addressGainAileron = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 7:
            this.addressGainElevator = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 8:
            this.addressGainRudder = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 9:
            this.addressVoltage1 = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 10:
            this.addressVoltage2 = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
