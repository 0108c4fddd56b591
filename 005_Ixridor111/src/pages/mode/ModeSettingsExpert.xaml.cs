#pragma warning disable 1591

namespace Ixridor_1_1_1 {

    /// <summary>
    /// ModeSettingsExpert
    /// </summary>
    public partial class ModeSettingsExpert : System.Windows.Controls.UserControl {

        /// <summary>
        /// ModeSettingsExpert
        /// </summary>
        public ModeSettingsExpert(Ixridor_1_1_1.pages.PageSwitchInterface pageSwitch, int mode) {
            this.pageSwitch = pageSwitch;
            this.InitializeComponent();
            
            // load styles to local resources
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            this.CommunicationName = "mode" + mode;
            // The handler runs on every page change but acts only when the page switched to is
            // this control.
            pageSwitch.PageChanged += onPageChanged;
        }
        
        private Ixridor_1_1_1.pages.PageSwitchInterface pageSwitch;
        
        /// <summary>
        /// Visibility is recomputed from the device's current config values each time this page is
        /// shown, so it follows the present flap modes rather than those at construction.
        /// </summary>
        public void onPageChanged (object sender, Ixridor_1_1_1.pages.PageSwitchEventArgs args)
        {
            if (System.Object.ReferenceEquals(args.page, this))
            {
                // restore visibility of aileron flaps
                long? val = Ixridor_1_1_1.communication.IxridorDevice.getInstance().getConfigValue("system.rcout_aileron_flaps_mode");
                // A missing value, or a mode outside 0..3, leaves the controls as they were. Modes
                // 0 and 3 hide all four. Mode 1 shows the offset and mode 2 the disable control,
                // each together with label and separator. Hidden rather than Collapsed keeps the
                // space reserved, so the layout does not shift between modes.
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
                // Same mode-to-visibility mapping as for the aileron flaps, applied to the dflaps
                // controls.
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
                // Every child is addressed under this mode's prefix; mode 1, for example, gives
                // "mode1.static_elevator_offset".
                communicationName = value;
                aileron.CommunicationName = value + ".aileron";
                elevator.CommunicationName = value + ".elevator";
                rudder.CommunicationName = value + ".rudder";
                elevator_offset.CommunicationName = value + ".static_elevator_offset";
                aileron_to_rudder.CommunicationName = value + ".aileron_to_rudder_mix";
                // flaps_offset and flaps_disable are bound to the same value, so both edit
                // "modeN.aileron_flaps"; modes 1 and 2 show only one of them at a time.
                // dflaps_offset and dflaps_disable share "modeN.dflaps" the same way.
                flaps_offset.CommunicationName = value + ".aileron_flaps";
                flaps_disable.CommunicationName = value + ".aileron_flaps";
                dflaps_offset.CommunicationName = value + ".dflaps";
                dflaps_disable.CommunicationName = value + ".dflaps";
            }
        }
    }
}

#pragma warning restore 1591
