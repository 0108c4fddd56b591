/*
 * Easy settings for one flight mode: the mode number forms a name prefix that is passed down to
 * the aileron, elevator and rudder controls. Compiler warning 1591, missing XML comments, is
 * switched off for this file.
 */
#pragma warning disable 1591

namespace Ixridor_1_1_1 {

    /// <summary>
    /// ModeSettingsEasy
    /// </summary>
    public partial class ModeSettingsEasy : System.Windows.Controls.UserControl {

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
                // Mode 2 gives "mode2", and the three children get "mode2.aileron",
                // "mode2.elevator" and "mode2.rudder". The children exist only after
                // InitializeComponent, which the constructor runs first.
                aileron.CommunicationName = value + ".aileron";
                elevator.CommunicationName = value + ".elevator";
                rudder.CommunicationName = value + ".rudder";
            }
        }
    }
}

#pragma warning restore 1591
