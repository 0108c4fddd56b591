/*
 * Expert row for one servo that labels it with its one-based number and binds four mode controls
 * to the device key for that servo. The prefix is "system.rcout." plus the zero-based servo index,
 * and updateValues reloads all four controls from it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.pages;
using Ixridor_1_3_6.util;
using Action = System.Action;

namespace Ixridor_1_3_6 {
    /// <summary>
    /// Interaktionslogik für ServoExpert.xaml
    /// </summary>
    public partial class ServoExpert : UserControl {
        private string communicationName;
        private int servo;
        int[] servoFunctionsHide = new int[] { 106, 109 };

        private Brush highlight = new SolidColorBrush(Color.FromRgb(0xf0, 0xf0, 0xf0));
        private Brush neutral = new SolidColorBrush(Colors.Transparent);

        public ServoExpert(int servo, PageSwitchInterface pageSwitch) {
            InitializeComponent();

            this.servo = servo;
            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Servo index 0 is shown as number 1.
            name.Content = StringResource.getResourceString("SERVO_LABEL") + " " + (servo + 1);

            CommunicationName = "system.rcout." + servo;
        }

        public void updateValues() {
            mode1.updateValue();
            mode2.updateValue();
            mode3.updateValue();
            mode4.updateValue();
        }

        public string CommunicationName {
            get {
                return this.communicationName;
            }
            set { 
                this.communicationName = value;

                // All four controls use the same key; for example, servo 2 gives
                // "system.rcout.2.mode_enable" for mode1 to mode4.
                mode1.CommunicationName = value + ".mode_enable";
                mode2.CommunicationName = value + ".mode_enable";
                mode3.CommunicationName = value + ".mode_enable";
                mode4.CommunicationName = value + ".mode_enable";
            }
        }
    }
}
