/*
 * Builds the editor panel for one servo output. The constructor fills the function, frequency and
 * failsafe pickers, wires their change handlers, and derives each child control's configuration
 * key from the servo number through CommunicationName. Choosing a function or failsafe type shows
 * or hides groups of fields. A device status event feeds a position bar with the live output
 * value, and a button copies that live value, clamped to the set limits, into the failsafe
 * position setting.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using System.Windows;
using Ixridor_1_1_1.util;
using Ixridor_1_1_1.component;
using System.Windows.Media.Animation;
using System.IO.Ports;

namespace Ixridor_1_1_1
{
    /// <summary>
    /// Interaction logic for Servo.xaml
    /// </summary>
    public partial class Servo : UserControl

    {
        /// <summary>
        /// Base key set through CommunicationName, e.g. "system.rcout.0" for servo 0.
        /// </summary>
        private string communicationName;

        /// <summary>
        /// Zero-based index into the device's rcout configuration and rc_out status arrays; the
        /// label shows it one-based.
        /// </summary>
        private int servo;

        public Servo(int servo)
        {
            InitializeComponent();
            this.servo = servo;
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            // The label is one-based, so servo 0 is shown as the label text followed by 1.
            name.Content = StringResource.getResourceString("SERVO_LABEL") + " " + (servo+1);
           
            // Function codes 100–108 are added before 0–17, so they appear first in the picker,
            // and 255 is added last.
            for (int i = 100; i < 109; i++)
            {
                servoFunction.addItem(i, StringResource.getString("system.rcout.function_" + i));
            }

           
            for (int i = 00; i < 18; i++)
            {
                servoFunction.addItem(i, StringResource.getString("system.rcout.function_" + i));
            }
           

            servoFunction.addItem(255, StringResource.getString("system.rcout.function_255"));
            // The default 0 falls in the 0–17 range, which OnServoFunctionChange treats as hiding
            // the setup group.
            servoFunction.setValue(0);
          
            servoFrequency.addItem (42000, StringResource.getString("system.rcout.frequency_42000"));
            servoFrequency.addItem (16666, StringResource.getString("system.rcout.frequency_16666"));
            servoFrequency.addItem (10000, StringResource.getString("system.rcout.frequency_10000"));
            servoFrequency.addItem (6006, StringResource.getString("system.rcout.frequency_6006"));
            servoFrequency.setValue(42000);
            
            failsafeFunction.addItem (2, StringResource.getString("system.rcout.failsafe_type_2"));
            failsafeFunction.addItem (3, StringResource.getString("system.rcout.failsafe_type_3"));
            failsafeFunction.addItem (1, StringResource.getString("system.rcout.failsafe_type_1"));
           
            
            failsafeFunction.setValue(2);

            // Each handler is called once by hand after subscribing, because the setValue defaults
            // above ran before any handler existed; this makes the dependent groups match the
            // defaults from the start.
            servoFunction.ValueChange += new EventHandler(OnServoFunctionChange);
            OnServoFunctionChange(null, null);
                        
            failsafeFunction.ValueChange += new EventHandler(OnFailsafeFunctionChange);
            OnFailsafeFunctionChange(null, null);

            // Subscribes to a device-wide event; the handler reads shared device state rather than
            // the event args.
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;

            CommunicationName = "system.rcout." + servo;

            // Overrides the Collapsed state set by OnFailsafeFunctionChange just above, so the
            // button starts hidden but keeps its layout space until the next failsafe change sets
            // it to Visible or Collapsed.
            applyCurrentPositionFailsafe.Visibility = Visibility.Hidden;
        }

        void OnStatusDataAvailable(object sender, EventArgs e)
        {
            // Queues the update on the control's dispatcher so the progress bar is only touched
            // from its own thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                StatusMessage statusData = IxridorDevice.getInstance().statusData;
                Configuration config = IxridorDevice.getInstance().systemConfig;

                // Either snapshot may still be null before the first status or configuration
                // arrives; the bar is then left unchanged.
                if (statusData != null && config != null)
                {
                    prgPosition.Minimum = config.system.rcout[servo].endpos_b;
                    prgPosition.Maximum = config.system.rcout[servo].endpos_a;
                    // The range runs from endpos_b to endpos_a, and the value is the output's
                    // offset from middlepos with its sign flipped: rc_out 1600 with middlepos 1500
                    // gives -100.
                    prgPosition.Value = (statusData.rc_out[servo] - config.system.rcout[servo].middlepos) * -1;
                }
               
 
            }));
        }  

        /// <summary>
        /// Setting the base key rewrites each child control's key by suffix, e.g. "system.rcout.2"
        /// gives "system.rcout.2.endpos_a" for the maximum limit; the getter only returns the
        /// stored base.
        /// </summary>
        public string CommunicationName
        {
            set
            {
                communicationName = value;
                servoFunction.CommunicationName = value + ".function";
                servoFrequency.CommunicationName = value + ".frequency";
                limitMaximum.CommunicationName = value + ".endpos_a";
                limitMinimum.CommunicationName = value + ".endpos_b";
                limitMiddle.CommunicationName = value + ".middlepos";
                failsafeFunction.CommunicationName = value + ".failsafe_type";
                failsafePosition.CommunicationName = value + ".failsafe_position";
                reverse.CommunicationName = value + ".reverse";                
                
            }

            get
            {
                return communicationName;
            }

        }

        /// <summary>
        /// Refreshes each key-bound child control in turn; the name label and the position bar are
        /// not included.
        /// </summary>
        public void updateValues()
        {
            servoFrequency.updateValue();
            limitMaximum.updateValue();
            limitMinimum.updateValue();
            limitMiddle.updateValue();
            reverse.updateValue();
            failsafePosition.updateValue();
            failsafeFunction.updateValue();
            servoFunction.updateValue();
        }      

        /// <summary>
        /// Only failsafe type 3 shows the position field and the apply button; any other type
        /// collapses both.
        /// </summary>
        public void OnFailsafeFunctionChange(object sender, EventArgs args)
        {
            failsafePosition.Visibility = failsafeFunction.getValue() == 3 ? Visibility.Visible : Visibility.Collapsed;
            applyCurrentPositionFailsafe.Visibility = failsafeFunction.getValue() == 3 ? Visibility.Visible : Visibility.Collapsed;
        }
        
        /// <summary>
        /// Chooses which groups show for the selected function code. 255 hides setup, frequency and
        /// failsafe. Codes 0–17 and 105 hide only the setup group. Any other code, such as 100,
        /// shows all three.
        /// </summary>
        public void OnServoFunctionChange(object sender, EventArgs args)
        {            
            int value = servoFunction.getValue();               
            if (value == 255)
            {
                servosetupGroup.Visibility = Visibility.Hidden;
                servoFrequency.Visibility = Visibility.Hidden;
                failsafeGroup.Visibility = Visibility.Hidden;
            }
            else if (value >= 0 && value < 18)
            {
                servosetupGroup.Visibility = Visibility.Hidden;                
                servoFrequency.Visibility = Visibility.Visible;
                failsafeGroup.Visibility = Visibility.Visible;
            }
            else if (value == 105)
            {
                servosetupGroup.Visibility = Visibility.Hidden;
                servoFrequency.Visibility = Visibility.Visible;
                failsafeGroup.Visibility = Visibility.Visible;
            }           
            else 
            {                
                servosetupGroup.Visibility = Visibility.Visible;
                servoFrequency.Visibility = Visibility.Visible;
                failsafeGroup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Takes the servo's live output from the latest status, clamps it into the limit pickers'
        /// range, writes it as the failsafe position and refreshes that field; nothing happens
        /// before the first status arrives.
        /// </summary>
        private void applyCurrentPositionFailsafe_Click(object sender, RoutedEventArgs e)
        {
            StatusMessage statusData = IxridorDevice.getInstance().statusData;
            
            if (statusData != null)
            {
                int pos = statusData.rc_out[servo];

                // The minimum is applied first, then the maximum: with limits 1000–2000, a live
                // value of 2100 becomes 2000 and 900 becomes 1000.
                if (pos < limitMinimum.getValue())
                {
                    pos = limitMinimum.getValue();
                }
                if (pos > limitMaximum.getValue())
                {
                    pos = limitMaximum.getValue();
                }

                // The key is built from the servo index and matches the one CommunicationName sets
                // on failsafePosition.
                IxridorDevice.getInstance().setConfigValue("system.rcout." + servo + ".failsafe_position", pos);
                failsafePosition.updateValue();
            }
        }
    }
}
