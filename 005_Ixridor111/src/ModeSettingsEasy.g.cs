#pragma warning disable 1591

namespace Ixridor_1_1_1 {
    
    
    /// <summary>
    /// ModeSettingsEasy
    /// </summary>
    public class ModeSettingsEasy : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 15 "..\..\Pages\Mode\ModeSettingsEasy.xaml"
        internal Ixridor_1_1_1.component.ModeSettingsEasyAxis aileron;
        
        #line default
        #line hidden
        
        
        #line 16 "..\..\Pages\Mode\ModeSettingsEasy.xaml"
        internal Ixridor_1_1_1.component.ModeSettingsEasyAxis elevator;
        
        #line default
        #line hidden
        
        
        #line 19 "..\..\Pages\Mode\ModeSettingsEasy.xaml"
        internal Ixridor_1_1_1.component.ModeSettingsEasyAxis rudder;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        /// <summary>
        /// ModeSettingsEasy
        /// </summary>
        public ModeSettingsEasy(int mode) {
            this.InitializeComponent();
            
            // load styles to local resources
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            this.CommunicationName = "mode" + mode;
        }
        
        private string communicationName;
        
        public string CommunicationName {
            get {
                return this.communicationName;
            }
            set {
                communicationName = value;
                aileron.CommunicationName = value + ".aileron";
                elevator.CommunicationName = value + ".elevator";
                rudder.CommunicationName = value + ".rudder";
            }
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
            System.Uri resourceLocater = new System.Uri("/Ixridor_1_1_1;component/pages/mode/modesettingseasy.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Pages\Mode\ModeSettingsEasy.xaml"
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
            this.aileron = ((Ixridor_1_1_1.component.ModeSettingsEasyAxis)(target));
            return;
            case 2:
            this.elevator = ((Ixridor_1_1_1.component.ModeSettingsEasyAxis)(target));
            return;
            case 3:
            this.rudder = ((Ixridor_1_1_1.component.ModeSettingsEasyAxis)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
