#pragma warning disable 1591

namespace Ixridor_1_1_1 {
    
    
    /// <summary>
    /// ReceiverExpert
    /// </summary>
    public class ReceiverExpert : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 17 "..\..\Pages\Receiver\ReceiverExpert.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent modeselect_error;
        
        #line default
        #line hidden
        
        
        #line 19 "..\..\Pages\Receiver\ReceiverExpert.xaml"
        internal Ixridor_1_1_1.component.InputSelectionComponent modeselect_i2c_error;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        /// <summary>
        /// ReceiverExpert
        /// </summary>
        public ReceiverExpert() {
            this.InitializeComponent();
            
            // load styles to local resources
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            for(int i = 0; i < 4; ++i)
            {
                this.modeselect_error.addItem(i, Ixridor_1_1_1.util.StringResource.getString("system.modeselect_on_error_" + i));
            }
            this.modeselect_error.setValue(0);
            
            
            for(int i = 0; i < 4; ++i)
            {
                this.modeselect_i2c_error.addItem(i, Ixridor_1_1_1.util.StringResource.getString("system.modeselect_on_i2c_error_" + i));
            }
            this.modeselect_i2c_error.setValue(1);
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
            System.Uri resourceLocater = new System.Uri("/Ixridor_1_1_1;component/pages/receiver/receiverexpert.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Pages\Receiver\ReceiverExpert.xaml"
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
            this.modeselect_error = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            case 2:
            this.modeselect_i2c_error = ((Ixridor_1_1_1.component.InputSelectionComponent)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
