/*
 * Builds the settings panel for one servo output: it fills the function, frequency and failsafe
 * selectors, then binds each input to a "system.rcout.<servo>.*" configuration key through
 * CommunicationName. Device status events update the live position display and pick which limit
 * field to highlight. Device config events reload every input. Edits to the middle, minimum or
 * maximum values are previewed on the device by a background TransmitThread. The expandable
 * direct-control slider drives the output through a separate DirectControlTransmitThread. Page
 * switches collapse direct control and, when this page is shown, decide whether the expert switch
 * is offered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;

using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.pages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6
{
    public partial class ServoEasy : UserControl
    {
        /// <summary>
        /// Page host; the constructor subscribes to its PageChanged, and checkExpertAvailable tells
        /// it whether to show the expert switch.
        /// </summary>
        private PageSwitchInterface pageSwitch;

        /// <summary>
        /// Coalesces rapid trim edits into at most one RCServoTrimMessage every 100 ms, always
        /// sending the newest value; only one trim type is previewed at a time.
        /// </summary>
        private class TransmitThread
        {
            private Thread thread;
            private int value;
            private int servo;
            private int type;
            /// <summary>
            /// Starts at 0, so a first request for value 0 is ignored until something else has been
            /// sent.
            /// </summary>
            private int lastTransmitted;

            public void transmit(int servo, int type, int value)
            {
                if (value != lastTransmitted)
                {
                    // A type of 0 means idle; while a preview is running, requests for a different
                    // trim type are dropped rather than queued.
                    if (type == this.type || this.type == 0)
                    {
                        this.value = value;
                        this.type = type;
                        this.servo = servo;

                        if (thread == null)
                        {
                            thread = new Thread(worker);
                            thread.Start();
                        }
                    }
                }
            }

            /// <summary>
            /// Keeps sending until the last value sent equals the latest requested one, so values
            /// set during the 100 ms pause are picked up on the next pass.
            /// </summary>
            public void worker()
            {
                while (value != lastTransmitted)
                {
                    // Snapshot the value so lastTransmitted records what was actually sent, even
                    // if transmit changes value during the send.
                    int sending = value;
                    RCServoTrimMessage msg = new RCServoTrimMessage();
                    msg.servo = servo;
                    msg.type = type;
                    msg.minimum = sending;
                    msg.position = sending;
                    msg.maximum = sending;

                    IxridorDevice.getInstance().sendMessageAndReceive(RCServoTrimMessage.RCSERVO_TRIM, msg.getBuffer());

                    lastTransmitted = sending;
                    Thread.Sleep(100);
                }

                // Clearing type and servo lets the next transmit of any trim type start a fresh
                // worker.
                thread = null;
                type = 0;
                servo = 0;
            }
        }

        /// <summary>
        /// Sends direct position commands at most every 20 ms; unlike TransmitThread it guards its
        /// hand-off with a lock and can be forced to resend an unchanged value.
        /// </summary>
        private class DirectControlTransmitThread
        {
            private Thread thread;
            private int value;
            private int servo;
            private bool forced;
            private int lastTransmitted;
            private readonly object sync = new object();

            public void transmit(int servo, int value, bool forced = false)
            {
                lock (sync)
                {
                    // forced lets the caller repeat the last value, e.g. sending 0 again after 0
                    // was already sent.
                    if((value != lastTransmitted) || forced)
                    {
                        this.value = value;
                        this.servo = servo;
                        this.forced = forced;

                        if(thread == null)
                        {
                            thread = new Thread(worker);
                            thread.Start();
                        }
                    }
                }
            }

            public void worker()
            {
                // forced is cleared after the first send, so a forced request produces exactly one
                // extra message unless the value changes again.
                while((value != lastTransmitted) || forced)
                {
                    DirectServoControlMessage msg = new DirectServoControlMessage();
                    msg.servo = servo;
                    msg.position_relative = value;

                    IxridorDevice.getInstance().sendMessageAndReceive(DirectServoControlMessage.DIRECTSERVO_CONTROL, msg.getBuffer());

                    lastTransmitted = msg.position_relative;
                    forced = false;
                    Thread.Sleep(20);
                }

                // Re-checks under the lock because transmit may store a new value after the loop
                // test failed but before thread is cleared; in that case a new worker takes over
                // instead of losing the value.
                lock (sync)
                {
                    if((value != lastTransmitted) || forced)
                    {
                        thread = new Thread(worker);
                        thread.Start();
                        return;
                    }

                    thread = null;
                    servo = 0;
                }
            }
        }

        private TransmitThread servoTrimPreviewThread = new TransmitThread();
        private DirectControlTransmitThread servoDirectControlThread = new DirectControlTransmitThread();

        /// <summary>
        /// Function codes left out of the 100–112 range built in the constructor.
        /// </summary>
        private int[] servoFunctionsHide = new int[] { 106, 109 };

        private Brush highlight = new SolidColorBrush(Color.FromRgb(240, 240, 240));
        private Brush neutral = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// Counts Ctrl-clicks on the frequency selector; it is reset whenever another page is
        /// shown.
        /// </summary>
        int servoFreqencyClicked = 0;

        private string communicationName;
        private int servo;

        public ServoEasy(int servo, PageSwitchInterface pageSwitch)
        {
            InitializeComponent();

            this.servo = servo;
            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            this.pageSwitch = pageSwitch;

            name.Content = StringResource.getResourceString("SERVO_LABEL") + " " + (servo + 1);

            // Adds functions 100 to 112 except those in servoFunctionsHide, then 0–17 and 255, so
            // the list order is 100…112, 0…17, 255.
            for (int i = 100; i <= 112; i++)
            {
                bool valid = true;

                foreach (int j in servoFunctionsHide)
                {
                    if (j == i)
                    {
                        valid = false;
                        break;
                    }
                }

                if (valid)
                {
                    servoFunction.addItem(i, StringResource.getString("system.rcout.function_" + i));
                }
            }

            for (int i = 0; i < 18; i++)
            {
                servoFunction.addItem(i, StringResource.getString("system.rcout.function_" + i));
            }

            servoFunction.addItem(255, StringResource.getString("system.rcout.function_255"));

            servoFunction.setValue(0);

            servoFrequency.addItem(42000, StringResource.getString("system.rcout.frequency_42000"));
            servoFrequency.addItem(16666, StringResource.getString("system.rcout.frequency_16666"));
            servoFrequency.addItem(10000, StringResource.getString("system.rcout.frequency_10000"));
            servoFrequency.addItem(6006, StringResource.getString("system.rcout.frequency_6006"));

            servoFrequency.setValue(42000);

            // Fires when the configuration holds a frequency that is not in the list.
            servoFrequency.UnknownValue += OnServoFrequencyUnknown;
             
             failsafeFunction.addItem(2, StringResource.getString("system.rcout.failsafe_type_2"));
             failsafeFunction.addItem(3, StringResource.getString("system.rcout.failsafe_type_3"));
             failsafeFunction.addItem(1, StringResource.getString("system.rcout.failsafe_type_1"));
             
             failsafeFunction.setValue(2);
             
             // Each handler is called once by hand so visibility matches the default selections
             // before any config arrives.
             servoFunction.ValueChange += OnServoFunctionChange;
             OnServoFunctionChange(null, null);
             failsafeFunction.ValueChange += OnFailsafeFunctionChange;
             OnFailsafeFunctionChange(null, null);
             
             IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
             IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfigChanged;
             
             // Setting this property derives all component keys, e.g. servo 2 gives
             // "system.rcout.2.function".
             CommunicationName = "system.rcout." + servo;
             
             // Overrides the Collapsed state just set by OnFailsafeFunctionChange with Hidden,
             // which keeps the button's layout space.
             applyCurrentPositionFailsafe.Visibility = Visibility.Hidden;
             
             middlePosition.ValueChange += OnServoMiddlePositionChanged; 
             limitMinimum.ValueChange += OnServoMinimumChanged; 
             limitMaximum.ValueChange += OnServoMaximumChanged;

            directControlGroup.Visibility = Visibility.Collapsed; 
            directControl.Expanded += OnDirectControlChanged;
            directControl.Collapsed += OnDirectControlChanged;
            directControlSlider.ValueChanged += OnDirectControlPositionChanged;
            btnGoMaximum.MouseLeftButtonDown += OnGoMaximum;
            btnGoMiddle.MouseLeftButtonDown += OnGoMiddle;
            btnGoMinimum.MouseLeftButtonDown += OnGoMinimum;

            directControl.ToolTip = UITool.createTooltip((string)FindResource("SERVO_DIRECTCONTROL_TOOLTIP"), "", "");
            btnGoMaximum.ToolTip = UITool.createTooltip((string)FindResource("SERVO_DIRECTCONTROL_GO_MAXIMUM_TOOLTIP"), "", "");
            btnGoMiddle.ToolTip = UITool.createTooltip((string)FindResource("SERVO_DIRECTCONTROL_GO_MIDDLE_TOOLTIP"), "", "");
            btnGoMinimum.ToolTip = UITool.createTooltip((string)FindResource("SERVO_DIRECTCONTROL_GO_MINIMUM_TOOLTIP"), "", "");
            directControlValue.ToolTip = UITool.createTooltip((string)FindResource("SERVO_DIRECTCONTROL_POSITION_TOOLTIP"), "", "");

            reverse.registerValueChange();
            this.servoFrequencyInfo.ToolTip = UITool.createTooltip((string)FindResource("SERVO_FREQUENCYINFORMATION_TOOLTIP"), "", "");
            
            pageSwitch.PageChanged += this.onPageChanged;
        }

        /// <summary>
        /// Leaving the page collapses direct control, which through OnDirectControlChanged sends
        /// the forced release command.
        /// </summary>
        public void onPageChanged(object sender, PageSwitchEventArgs args)
        {
            if (args.page == this)
            {
                checkExpertAvailable();
            }
            else
            {
                directControl.IsExpanded = false;
                servoFreqencyClicked = 0;
            }
        }

        /// <summary>
        /// Reads the function from the device configuration, not from the selector, so an unsaved
        /// selection does not change the result; functions 255 and 0–17 pass null, all others pass
        /// false.
        /// </summary>
        private void checkExpertAvailable()
        {
            Configuration config = IxridorDevice.getInstance().systemConfig;

            if (config != null)
            {
                long function = config.system.rcout[servo].function;

                if (function == 255 || (function >= 0 && function < 18))
                {
                    pageSwitch.showExpertSwitch(null);
                }
                else
                {
                    pageSwitch.showExpertSwitch(false);
                }
            }
        }

        private void OnDirectControlChanged(object sender, EventArgs e)
        {
            directControlGroup.Visibility = directControl.IsExpanded ? Visibility.Visible : Visibility.Hidden;
                
            if (!directControl.IsExpanded)
            {
                // Forced so this command goes out even if the last direct value sent was already
                // 0.
                servoDirectControlThread.transmit(255,0,true); 
            } else
            {
                // performs a bounce effect to make the slider work
                directControlSlider.Value = 1;
                // WPF only raises ValueChanged on a real change, so the detour through 1 makes
                // sure 0 is transmitted for this servo after the release command above.
                directControlSlider.Value = 0;
            } 
        }

        private void OnDirectControlPositionChanged(object sender, EventArgs e)
        {
            servoDirectControlThread.transmit(servo, (int)directControlSlider.Value);
        }

        /// <summary>
        /// Trim types sent to the device are 1 for minimum, 2 for middle and 3 for maximum.
        /// </summary>
        private void OnServoMiddlePositionChanged(object sender, EventArgs e)
        {
            servoTrimPreviewThread.transmit(servo, 2, middlePosition.getValue());
        }
        
        private void OnServoMinimumChanged(object sender, EventArgs e)
        {
            servoTrimPreviewThread.transmit(servo, 1, limitMinimum.getValue());
        }
        
        private void OnServoMaximumChanged(object sender, EventArgs e)
        {
            servoTrimPreviewThread.transmit(servo, 3, limitMaximum.getValue());
        }

        /// <summary>
        /// Buttons only move the slider; its ValueChanged handler performs the transmit, using the
        /// slider range of -1000 to 1000.
        /// </summary>
        private void OnGoMaximum(object sender, EventArgs e)
        {
            directControlSlider.Value = 1000;
        }

        private void OnGoMiddle(object sender, EventArgs e)
        {
            directControlSlider.Value = 0;
        }

        private void OnGoMinimum(object sender, EventArgs e)
        {
            directControlSlider.Value = -1000;
        }

        private void OnStatusDataAvailable(object sender, EventArgs e)
        {
            // Work is queued onto the control's Dispatcher because it touches WPF elements.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                Configuration config = IxridorDevice.getInstance().systemConfig;
            
                if(status != null && config != null)
                {
                    prgPosition.Minimum = config.system.rcout[servo].endpos_b;
                    prgPosition.Maximum = config.system.rcout[servo].endpos_a;
                    // Position relative to middle with the sign flipped, e.g. middlepos 3000 and
                    // output 3200 give -200, inside the endpos_b..endpos_a range.
                    prgPosition.Value = (status.rc_out[servo] - config.system.rcout[servo].middlepos) * (-1);

                    prgPositionNoSetup.Value = status.rc_out[servo];
                    
                    // With the slider centred the middle position from config is shown instead of
                    // the live output; displayed values are halved, e.g. 3000 shows "1500".
                    if((int)directControlSlider.Value == 0)
                    {
                        directControlValue.Text = (config.system.rcout[servo].middlepos / 2) + "";
                    } else
                    {
                        directControlValue.Text = (status.rc_out[servo] / 2) + "";
                    }

                    // More than 100 above middle highlights middle and minimum, more than 100
                    // below highlights middle and maximum, otherwise minimum and maximum; with
                    // middlepos 3000, an output of 3150 falls in the first case.
                    if(status.rc_out[servo] > config.system.rcout[servo].middlepos + 100)
                    {
                        middlePosition.NumberBackground = highlight;
                        limitMinimum.NumberBackground = highlight;
                        limitMaximum.NumberBackground = neutral;
                    } else if(status.rc_out[servo] < (config.system.rcout[servo].middlepos - 100))
                    {
                        middlePosition.NumberBackground = highlight;
                        limitMinimum.NumberBackground = neutral;
                        limitMaximum.NumberBackground = highlight;
                    } 
                    else
                    {
                        middlePosition.NumberBackground = neutral;
                        limitMinimum.NumberBackground = highlight;
                        limitMaximum.NumberBackground = highlight;
                    }

                    current_ms1.Text = status.rc_out[servo] / 2 + "";
                    current_ms2.Text = status.rc_out[servo] / 2 + "";
                }
            }));
        }

        private void OnSystemConfigChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                updateValues();
            }));
        }
        
        /// <summary>
        /// Each component reloads from the configuration key set by CommunicationName; the name
        /// comes from the device separately.
        /// </summary>
        public void updateValues()
        {
            this.servoFrequency.updateValue();
            this.limitMaximum.updateValue(); ;
            this.limitMinimum.updateValue();
            this.middlePosition.updateValue();
            this.reverse.updateValue();
            this.failsafePosition.updateValue();
            this.failsafeFunction.updateValue();
            this.servoFunction.updateValue();
            this.servoName.Text = IxridorDevice.getInstance().getServoName(servo);
        }

        public void OnFailsafeFunctionChange(object sender, EventArgs args)
        {
            // Only failsafe type 3 uses a fixed position, so only then are the position field and
            // the apply button shown.
            if(this.failsafeFunction.getValue() == 3)
            {
                failsafePosition.Visibility = Visibility.Visible;
                applyCurrentPositionFailsafe.Visibility = Visibility.Visible;
            } else
            {
                failsafePosition.Visibility = Visibility.Collapsed;
                applyCurrentPositionFailsafe.Visibility = Visibility.Collapsed;
            }
        }

        public void OnServoFunctionChange(object sender, EventArgs args)
        {
            int function = servoFunction.getValue();

            // Function 255 hides every setting and clears the name, then stores the empty name on
            // the device through the focus-lost path.
            if (function == 255)
            {
                servoSetupGroup.Visibility = Visibility.Hidden;
                servoNoSetupGroup.Visibility = Visibility.Hidden;
                servoFrequency.Visibility = Visibility.Hidden;
                servoFrequencyInfo.Visibility = Visibility.Hidden;

                failsafeGroup.Visibility = Visibility.Hidden;

                servoNameLabel.Visibility = Visibility.Hidden;
                servoName.Visibility = Visibility.Hidden;
                servoName.Text = "";

                OnServonameFocusLost(this, null);
            }
            else if (function >= 0 && function < 18)
            {
                servoSetupGroup.Visibility = Visibility.Hidden;
                servoNoSetupGroup.Visibility = Visibility.Visible;
                servoFrequency.Visibility = Visibility.Visible;
                servoFrequencyInfo.Visibility = Visibility.Visible;

                failsafeGroup.Visibility = Visibility.Visible;

                servoNameLabel.Visibility = Visibility.Visible;
                servoName.Visibility = Visibility.Visible;
            }
            else if(function == 105)
            {
                servoSetupGroup.Visibility = Visibility.Hidden;
                servoNoSetupGroup.Visibility = Visibility.Visible;
                servoFrequency.Visibility = Visibility.Visible;
                servoFrequencyInfo.Visibility = Visibility.Visible;

                failsafeGroup.Visibility = Visibility.Visible;

                servoNameLabel.Visibility = Visibility.Visible;
                servoName.Visibility = Visibility.Visible;
            }
            else
            {
                servoSetupGroup.Visibility = Visibility.Visible;
                servoNoSetupGroup.Visibility = Visibility.Hidden;
                servoFrequency.Visibility = Visibility.Visible;
                servoFrequencyInfo.Visibility = Visibility.Visible;

                failsafeGroup.Visibility = Visibility.Visible;

                servoNameLabel.Visibility = Visibility.Visible;
                servoName.Visibility = Visibility.Visible;
            }
            
            // Runs after every selection change, including the call made from the constructor.
            checkExpertAvailable();
        }

        private void OnServoFrequencyUnknown(object sender, InputSelectionComponent.UnknownValueEvent args)
        {
            // Only 35000 is handled: the list is rebuilt with it included, the value is written
            // back to the config, and the selector reloads; other unknown values are ignored.
            if(args.value == 35000) // hidden servo frequency
            {
                servoFrequency.removeAllItems();
                servoFrequency.addItem(42000, StringResource.getString("system.rcout.frequency_42000"));
                servoFrequency.addItem(35000, StringResource.getString("system.rcout.frequency_35000"));
                servoFrequency.addItem(16666, StringResource.getString("system.rcout.frequency_16666"));
                servoFrequency.addItem(10000, StringResource.getString("system.rcout.frequency_10000"));
                servoFrequency.addItem(6006, StringResource.getString("system.rcout.frequency_6006"));

                IxridorDevice.getInstance().setConfigValue("system.rcout." + servo + ".frequency", 35000L);
                servoFrequency.updateValue();
            }
        }

        private void OnServoFrequencyInfoPressed(object sender, EventArgs args)
        {
            ServoInformationWindow window = new ServoInformationWindow();
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        private void OnServoFrequencyMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left Ctrl key counts; exactly the tenth such click selects 35000, and later
            // clicks do nothing until the counter is reset on leaving the page.
            if(Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                servoFreqencyClicked++;

                if(servoFreqencyClicked == 10)
                {
                    servoFrequency.setValue(35000); 
                }
            }
        }

        private void OnServonamePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            string text = textbox.Text;

            // Builds the text as it would read after this input, replacing any selection, so the
            // length check sees the result.
            if (textbox.SelectionLength == 0)
            {
                text = text.Insert(textbox.CaretIndex, e.Text);
            }
            else
            {
                text = text.Remove(textbox.SelectionStart, textbox.SelectionLength);
                text = text.Insert(textbox.SelectionStart, e.Text);
            }

            // A single leading sign is removed before measuring, so it is not counted toward the
            // limit.
            if (text.StartsWith("-") || text.StartsWith("+"))
            {
                text = text.Substring(1);
            }
            
            // Queued on the Dispatcher so the name is saved after the current input event has
            // finished.
            if(e.Text.EndsWith("\r")) // keyPress "Enter"
            { 
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    applyServoName();
                }));
            }
            
            // Rejects input that would make the name longer than 20 characters, e.g. typing into a
            // 20-character name.
            if (text.Length > 20)
            {
                e.Handled = true;
            }
        }
        
        private void OnServonameFocusLost(object sender, RoutedEventArgs e)
        {
            applyServoName();
        }
        
        private void applyServoName()
        {
            IxridorDevice.getInstance().setServoName(servo, servoName.Text);
        }
        
        private void applyCurrentPositionFailsafe_Click(object sender, RoutedEventArgs e)
        {
            StatusMessage status = IxridorDevice.getInstance().statusData;
            
            if(status != null)
            {
                int value = status.rc_out[servo];
                int function = servoFunction.getValue();
                
                // For setup functions (100 and up except 105) the live output is clamped to the
                // limits, e.g. min 2000, max 4000 and output 4200 store 4000; other functions
                // store the raw output.
                if(function >= 100 && function != 105)
                {
                    if(value < limitMinimum.getValue())
                    {
                        value = limitMinimum.getValue();
                    }
                    
                    if(value > limitMaximum.getValue())
                    {
                        value = limitMaximum.getValue();
                    }
                }
                
                IxridorDevice.getInstance().setConfigValue("system.rcout." + servo + ".failsafe_position", value);
                failsafePosition.updateValue();
            }
        }
        
        public string CommunicationName {
            get
            {
                return communicationName;
            }
            set
            {
                communicationName = value;
                servoFunction.CommunicationName = value + ".function";
                servoFrequency.CommunicationName = value + ".frequency";
                
                // The maximum field maps to endpos_a and the minimum field to endpos_b, the same
                // keys the position bar uses as its maximum and minimum.
                limitMaximum.CommunicationName = value + ".endpos_a";
                limitMinimum.CommunicationName = value + ".endpos_b";
                middlePosition.CommunicationName = value + ".middlepos";
                failsafeFunction.CommunicationName = value + ".failsafe_type";
                failsafePosition.CommunicationName = value + "" + ".failsafe_position";
                reverse.CommunicationName = value + ".reverse";
            }
        }
    }
}
