#pragma warning disable 1591

namespace Ixridor_1_1_1 {
    
    
    /// <summary>
    /// ModeSettingsExpert
    /// </summary>
    public class ModeSettingsExpert : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 15 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.InputSliderComponent aileron_to_rudder;
        
        #line default
        #line hidden
        
        
        #line 16 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.InputSliderComponent elevator_offset;
        
        #line default
        #line hidden
        
        
        #line 18 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal System.Windows.Controls.Label flaps_label;
        
        #line default
        #line hidden
        
        
        #line 19 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.InputNumberComponent flaps_offset;
        
        #line default
        #line hidden
        
        
        #line 20 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.SwitchBox flaps_disable;
        
        #line default
        #line hidden
        
        
        #line 21 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal System.Windows.Controls.Image flaps_separator;
        
        #line default
        #line hidden
        
        
        #line 23 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal System.Windows.Controls.Label dflaps_label;
        
        #line default
        #line hidden
        
        
        #line 24 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.InputNumberComponent dflaps_offset;
        
        #line default
        #line hidden
        
        
        #line 25 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.SwitchBox dflaps_disable;
        
        #line default
        #line hidden
        
        
        #line 26 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal System.Windows.Controls.Image dflaps_separator;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.ModeSettingsExpertAxis aileron;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.ModeSettingsExpertAxis elevator;
        
        #line default
        #line hidden
        
        
        #line 33 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
        internal Ixridor_1_1_1.component.ModeSettingsExpertAxis rudder;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        /// <summary>
        /// ModeSettingsExpert
        /// </summary>
        public ModeSettingsExpert(Ixridor_1_1_1.pages.PageSwitchInterface pageSwitch, int mode) {
            this.pageSwitch = pageSwitch;
            this.InitializeComponent();
            
            // load styles to local resources
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            this.CommunicationName = "mode" + mode;
            pageSwitch.PageChanged += onPageChanged;
        }
        
        private Ixridor_1_1_1.pages.PageSwitchInterface pageSwitch;
        
        public void onPageChanged (object sender, Ixridor_1_1_1.pages.PageSwitchEventArgs args)
        {
            if (System.Object.ReferenceEquals(args.page, this))
            {
                // restore visibility of aileron flaps
                long? val = Ixridor_1_1_1.communication.IxridorDevice.getInstance().getConfigValue("system.rcout_aileron_flaps_mode");
                if (val != null)
                {
                    switch ((long)val)
                    {
                        case 0:
                            flaps_label.Visibility = System.Windows.Visibility.Hidden;
                            flaps_offset.Visibility = System.Windows.Visibility.Hidden;
                            flaps_disable.Visibility = System.Windows.Visibility.Hidden;
                            flaps_separator.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        case 1:
                            flaps_label.Visibility = System.Windows.Visibility.Visible;
                            flaps_offset.Visibility = System.Windows.Visibility.Visible;
                            flaps_disable.Visibility = System.Windows.Visibility.Hidden;
                            flaps_separator.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 2:
                            flaps_label.Visibility = System.Windows.Visibility.Visible;
                            flaps_offset.Visibility = System.Windows.Visibility.Hidden;
                            flaps_disable.Visibility = System.Windows.Visibility.Visible;
                            flaps_separator.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 3:
                            flaps_label.Visibility = System.Windows.Visibility.Hidden;
                            flaps_offset.Visibility = System.Windows.Visibility.Hidden;
                            flaps_disable.Visibility = System.Windows.Visibility.Hidden;
                            flaps_separator.Visibility = System.Windows.Visibility.Hidden;
                            break;
                    }
                }
                
                // restore visibility of differencial flaps
                val = Ixridor_1_1_1.communication.IxridorDevice.getInstance().getConfigValue("system.rcout_dflaps_mode");
                if (val != null)
                {
                    switch ((long)val)
                    {
                        case 0:
                            dflaps_label.Visibility = System.Windows.Visibility.Hidden;
                            dflaps_offset.Visibility = System.Windows.Visibility.Hidden;
                            dflaps_disable.Visibility = System.Windows.Visibility.Hidden;
                            dflaps_separator.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        case 1:
                            dflaps_label.Visibility = System.Windows.Visibility.Visible;
                            dflaps_offset.Visibility = System.Windows.Visibility.Visible;
                            dflaps_disable.Visibility = System.Windows.Visibility.Hidden;
                            dflaps_separator.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 2:
                            dflaps_label.Visibility = System.Windows.Visibility.Visible;
                            dflaps_offset.Visibility = System.Windows.Visibility.Hidden;
                            dflaps_disable.Visibility = System.Windows.Visibility.Visible;
                            dflaps_separator.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case 3:
                            dflaps_label.Visibility = System.Windows.Visibility.Hidden;
                            dflaps_offset.Visibility = System.Windows.Visibility.Hidden;
                            dflaps_disable.Visibility = System.Windows.Visibility.Hidden;
                            dflaps_separator.Visibility = System.Windows.Visibility.Hidden;
                            break;
                    }
                }
            }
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
                elevator_offset.CommunicationName = value + ".static_elevator_offset";
                aileron_to_rudder.CommunicationName = value + ".aileron_to_rudder_mix";
                flaps_offset.CommunicationName = value + ".aileron_flaps";
                flaps_disable.CommunicationName = value + ".aileron_flaps";
                dflaps_offset.CommunicationName = value + ".dflaps";
                dflaps_disable.CommunicationName = value + ".dflaps";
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
            System.Uri resourceLocater = new System.Uri("/Ixridor_1_1_1;component/pages/mode/modesettingsexpert.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Pages\Mode\ModeSettingsExpert.xaml"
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
            this.aileron_to_rudder = ((Ixridor_1_1_1.component.InputSliderComponent)(target));
            return;
            case 2:
            this.elevator_offset = ((Ixridor_1_1_1.component.InputSliderComponent)(target));
            return;
            case 3:
            this.flaps_label = ((System.Windows.Controls.Label)(target));
            return;
            case 4:
            this.flaps_offset = ((Ixridor_1_1_1.component.InputNumberComponent)(target));
            return;
            case 5:
            this.flaps_disable = ((Ixridor_1_1_1.component.SwitchBox)(target));
            return;
            case 6:
            this.flaps_separator = ((System.Windows.Controls.Image)(target));
            return;
            case 7:
            this.dflaps_label = ((System.Windows.Controls.Label)(target));
            return;
            case 8:
            this.dflaps_offset = ((Ixridor_1_1_1.component.InputNumberComponent)(target));
            return;
            case 9:
            this.dflaps_disable = ((Ixridor_1_1_1.component.SwitchBox)(target));
            return;
            case 10:
            this.dflaps_separator = ((System.Windows.Controls.Image)(target));
            return;
            case 11:
            this.aileron = ((Ixridor_1_1_1.component.ModeSettingsExpertAxis)(target));
            return;
            case 12:
            this.elevator = ((Ixridor_1_1_1.component.ModeSettingsExpertAxis)(target));
            return;
            case 13:
            this.rudder = ((Ixridor_1_1_1.component.ModeSettingsExpertAxis)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
