#pragma warning disable 1591

namespace Ixridor_1_1_1 {
    
    
    /// <summary>
    /// ReceiverEasy
    /// </summary>
    public class ReceiverEasy : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 13 "..\..\Pages\Receiver\ReceiverEasy.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent receiverType;
        
        #line default
        #line hidden
        
        
        #line 17 "..\..\Pages\Receiver\ReceiverEasy.xaml"
        internal System.Windows.Controls.Button telemetry;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        /// <summary>
        /// ReceiverEasy
        /// </summary>
        public ReceiverEasy() {
            this.InitializeComponent();
            
            // load styles to local resources
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            for(int i = 2; i < 8; ++i)
            {
                this.receiverType.addItem(i, Ixridor_1_1_1.util.StringResource.getString("system.rcin_receivertype_" + i));
            }
            this.receiverType.setValue(5);
            
            pages.receiver.ReceiverPage.pageSwitch.PageChanged += OnPageSwitch;
            
            communication.IxridorDevice.getInstance().VersionInfoAvailable += onVersionInfo;
            communication.IxridorDevice.getInstance().SystemConfigChanged += onVersionInfo;
        }
        
        private void OnPageSwitch(object sender, Ixridor_1_1_1.pages.PageSwitchEventArgs args)
        {
            if (System.Object.ReferenceEquals(args.page, this))
            {
                // pass RC inputs to devices
                Ixridor_1_1_1.IxridorInterface.rcInputEnabled = true;
            }
            else
            {
                // do not pass RC inputs to devices
                Ixridor_1_1_1.IxridorInterface.rcInputEnabled = false;
            }
        }
        
        private void onVersionInfo (object sender, System.EventArgs args)
        {
            if (Ixridor_1_1_1.communication.IxridorDevice.getInstance().versionInfo != null)
            {
                if (Ixridor_1_1_1.util.VersionHelper.isMLINK(Ixridor_1_1_1.communication.IxridorDevice.getInstance().versionInfo))
                    receiverType.IsEnabled = false;
                else
                    receiverType.IsEnabled = true;
                
                // visibility of telemetry setup button
                if (receiverType.getValue() == 5)
                    telemetry.Visibility = System.Windows.Visibility.Visible;
                else
                    telemetry.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        
        private void telemetry_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Ixridor_1_1_1.ReceiverTelemetry telemetry = new Ixridor_1_1_1.ReceiverTelemetry();
            
            Ixridor_1_1_1.pages.receiver.ReceiverPage.pageSwitch.switchTo(telemetry);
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
            System.Uri resourceLocater = new System.Uri("/Ixridor_1_1_1;component/pages/receiver/receivereasy.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Pages\Receiver\ReceiverEasy.xaml"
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
            this.receiverType = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 2:
            this.telemetry = ((System.Windows.Controls.Button)(target));
            
            #line 17 "..\..\Pages\Receiver\ReceiverEasy.xaml"
            this.telemetry.Click += new System.Windows.RoutedEventHandler(this.telemetry_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
