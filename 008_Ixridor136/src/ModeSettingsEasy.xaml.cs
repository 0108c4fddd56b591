/*
 * Settings panel for one flight mode: the constructor derives a prefix such as "mode1" from the
 * mode number, and setting CommunicationName passes that prefix on to the aileron, elevator and
 * rudder controls as suffixed keys.
 */
using System.Windows.Controls;

namespace Ixridor_1_3_6 {
    /// <summary>
    /// Interaktionslogik für ModeSettingsEasy.xaml
    /// </summary>
    public partial class ModeSettingsEasy : UserControl {
        private string communicationName;

        public ModeSettingsEasy(int mode) {
            InitializeComponent();

            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            CommunicationName = "mode" + mode;
        }

        public string CommunicationName {
            get { return this.communicationName; }
            set {
                this.communicationName = value;
                // For example, mode 2 gives "mode2.aileron", "mode2.elevator" and "mode2.rudder".
                aileron.CommunicationName = value + ".aileron";
                elevator.CommunicationName = value + ".elevator";
                rudder.CommunicationName = value + ".rudder";
            }
        }
    }
}
