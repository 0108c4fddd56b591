using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixridor_1_1_1.util;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace Ixridor_1_1_1.component
{
    /// <summary>
    /// Interaction logic for NumberBox.xaml
    /// </summary>
    public partial class NumberBox : System.Windows.Controls.UserControl
    {
        int autoIncrementCounter;
        int autoIncrementStep;
        bool autoIncrementDone;

        string inputType;
        int minValue;
        int maxValue;
        int singleStepIncrement;
        int autoStepIncrement;

        DispatcherTimer autoIncrementTimer = new DispatcherTimer();

        public NumberBox()
        {
            InitializeComponent();
            SingleStepIncrement = 1;
            AutoStepIncrement = 10;
            AutoIncrementDelay = 5;

            autoIncrementTimer.Tick += OnAutoIncrementTimer;
            // 1,000,000 ticks of 100 ns is 100 ms per tick, so with the delay of 5 the first
            // automatic step comes after about 500 ms and then one follows every 100 ms while the
            // button is held.
            autoIncrementTimer.Interval = new TimeSpan(1000000);
            MaxValue = int.MaxValue;
        }

        private void OnUpMouseEnter(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
        }

        private void OnUpMouseLeave(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up.png");
            // Stopping here keeps the value from running on after the pointer leaves while
            // pressed; autoIncrementDone stays false, so a later mouse-up over the button still
            // adds one step.
            autoIncrementTimer.Stop();
        }

        private void OnUpMouseDown(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_pressed.png");

            //Start wait / increment timer
            autoIncrementStep = AutoStepIncrement;
            // The counter and the done flag are reset on every press so the initial delay applies
            // afresh each time.
            autoIncrementCounter = 0;
            autoIncrementDone = false;
            autoIncrementTimer.Start();
        }

        private void OnUpMouseUp(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");

            //Stop wait / increment timer
            autoIncrementTimer.Stop();

            //Single increment if auto increment wasn't done
            if (!autoIncrementDone)
            {
                int currentValue = getValue();
                currentValue += SingleStepIncrement;
                setValue(currentValue);
                if (ValueChange != null)
                    ValueChange(this, new EventArgs());
            }
            
        }

        private void OnDownMouseEnter(object sender, MouseEventArgs e)
        {
            down.Source = ResourceManager.getImageResource("/res/numberinput_down_highlighted.png");
        }

        private void OnDownMouseLeave(object sender, MouseEventArgs e)
        {
            down.Source = ResourceManager.getImageResource("/res/numberinput_down.png");
            autoIncrementTimer.Stop();
        }

        private void OnDownMouseDown(object sender, MouseButtonEventArgs e)
        {
            down.Source = ResourceManager.getImageResource("/res/numberinput_down_pressed.png");

            //Start wait / increment timer
            autoIncrementStep = -AutoStepIncrement;
            autoIncrementCounter = 0;
            autoIncrementDone = false;
            autoIncrementTimer.Start();
        }

        private void OnDownMouseUp(object sender, MouseButtonEventArgs e)
        {
            down.Source = ResourceManager.getImageResource("/res/numberinput_down_highlighted.png");

            //Stop auto increment timer
            autoIncrementTimer.Stop();

            //Single increment if auto increment wasn't done
            if (!autoIncrementDone)
            {
                int currentValue = getValue();
                currentValue -= SingleStepIncrement;
                setValue(currentValue);
                if (ValueChange != null)
                    ValueChange(this, new EventArgs());
            }
            
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //Create the text box text which would be present after the change was applied
            TextBox textbox = (TextBox)sender;
            string text = textbox.Text;
            if (textbox.SelectionLength == 0) //Nothing is selected - insert into current cursor position
                text = text.Insert(textbox.CaretIndex, e.Text);
            else //something is selected - replace the seleced region with the new text
            {
                text = text.Remove(textbox.SelectionStart, textbox.SelectionLength);
                text = text.Insert(textbox.SelectionStart, e.Text);
            }

            //Check if '-'/'+' sign is present in text - if so, remove it for analysation
            if (text.StartsWith("-") || text.StartsWith("+"))
                text = text.Substring(1);

            //Did the user press enter?
            if (e.Text.EndsWith("\r"))
            {
                // Posting through the dispatcher raises the event after this preview handler
                // returns rather than from inside it.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (ValueChange != null)
                            ValueChange(this, new EventArgs());
                    }));
            }

            //Setup regex
            Regex regex = new Regex("[^0-9]+");

            //Set 'Handled' if regex matched
            e.Handled = regex.IsMatch(text);
        }

        private void OnAutoIncrementTimer(object sender, EventArgs e)
        {
            autoIncrementCounter++;
            if (autoIncrementCounter >= AutoIncrementDelay)
            {
                //Do auto increment step
                int currentValue = getValue();
                currentValue += autoIncrementStep;
                setValue(currentValue);
                // Once a repeat step has fired, the mouse-up handler must not add the single step
                // as well.
                autoIncrementDone = true;
                if (ValueChange != null)
                    ValueChange(this, new EventArgs());
            }
        }

        private void OnFocusLost(object sender, RoutedEventArgs e)
        {
            //Call value change
            if (ValueChange!=null)
                ValueChange(this, new EventArgs());
        }

        /// <summary>
        /// Returns the value of this number box and clamps it correctly
        /// </summary>
        /// <returns>Current number box value</returns>
        public int getValue()
        {
            int result = 0;

            try
            {
                // Empty text, a lone sign or a number beyond the int range throws here, and the
                // value then falls back to 0 before clamping.
                result = Convert.ToInt32(value.Text);
            }
            catch { /*Use 0 if input was not parseable*/ }

            //Clamp to min / max value
            if (result < minValue) result = minValue;
            if (result > maxValue) result = maxValue;

            //Clamping the text (to avoid non-parseable but existing '-' sign)
            if (result.ToString() != value.Text)
                value.Text = result.ToString();

            //Return number box value (special handling for the 'servo'-inputType
            if (InputType == "servo")
                result *= 2;

            return result;
        }

        /// <summary>
        /// Sets the value of the numberbox
        /// </summary>
        /// <param name="value">Value which should be set</param>
        public void setValue(int value)
        {
            //Special handling for the 'servo'-inputType
            if (InputType == "servo")
                value = value / 2;

            //Clamp to min / max value
            if (value < minValue) value = minValue;
            if (value > maxValue) value = maxValue;

            //Setup new text box text
            this.value.Text = value.ToString();
        }

        public int SingleStepIncrement
        {
            get 
            {
                // The step is doubled for "servo" because setValue halves it again, so one click
                // still moves the text by singleStepIncrement.
                if (InputType == "servo")
                    return singleStepIncrement * 2;

                return singleStepIncrement;
            }
            set { singleStepIncrement = value; }
        }

        public int AutoStepIncrement
        {
            get
            {
                if (InputType == "servo")
                    return autoStepIncrement * 2;

                return autoStepIncrement;
            }
            set { autoStepIncrement = value; }
        }

        public int AutoIncrementDelay { get; set; }

        /// <summary>
        /// Sets the tooltip
        /// </summary>
        /// <param name="text">Tooltip text</param>
        public void setToolTip(string text, string header = "", string footer = "")
        {
            // One tooltip object is shared by the text field and both arrows, so hovering any part
            // shows the same content.
            ToolTip tooltip = UITool.createTooltip(text, header, footer);
            value.ToolTip = tooltip;
            up.ToolTip = tooltip;
            down.ToolTip = tooltip;
        }

        /// <summary>
        /// Gets the current tooltip as ToolTip object
        /// </summary>
        public ToolTip getToolTip()
        {
            // Returns null when the tooltip was set to something other than a ToolTip, such as a
            // plain string.
            if (value.ToolTip is ToolTip)
                return ((ToolTip)value.ToolTip);

            return null;
        }

        /// <summary>
        /// Retrieves the min number textbox value
        /// </summary>
        public int MinValue
        { 
            get
            {
                if (InputType == "servo")
                    return minValue*2;

                return minValue;
            }
            set
            {
                // Limits are stored halved, matching the text units, so getValue and setValue can
                // clamp without converting; setting 1001 stores 500 and reads back as 1000.
                if (InputType == "servo")
                    minValue = value/2;
                else
                    minValue = value;
            }
        }

        /// <summary>
        /// Retrieves the max number textbox value
        /// </summary>
        public int MaxValue
        {
            get
            {
                if (InputType == "servo")
                    return maxValue * 2;

                return maxValue;
            }
            set
            {
                if (InputType == "servo")
                    maxValue = value / 2;
                else
                    maxValue = value;
            }
        }

        /// <summary>
        /// Determines the type of this numberbox. Currently possible values: normal, servo
        /// </summary>
        public string InputType
        {
            get
            {
                return inputType;
            }
            set
            {
                // This tests the type held before the assignment, because the new value is stored
                // only after the check.
                if (InputType == "servo")
                { 
                    SingleStepIncrement = 2;
                }

                inputType = value;
            }
        }

        /// <summary>
        /// Gets or sets the background color of the number textbox
        /// </summary>
        public Brush NumberBackground
        {
            get
            {
                return value.Background;
            }
            set
            {
                this.value.Background = value;
            }
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // The control itself is passed as sender, so handlers see the NumberBox rather than
            // the inner part that opened the tooltip.
            if (ToolTipSetup != null)
                ToolTipSetup(this, e);
        }

        /// <summary>
        /// Event which is triggered after the value was changed by this controls
        /// </summary>
        public event EventHandler ValueChange;

        /// <summary>
        /// Occurs when the tooltip shows up - useful for tooltip manipulation
        /// </summary>
        public event ToolTipEventHandler ToolTipSetup;

    }
}
