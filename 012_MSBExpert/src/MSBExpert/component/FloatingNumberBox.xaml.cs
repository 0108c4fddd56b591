/*
 * A numeric spin box that holds a raw integer but shows and edits it in display units chosen by
 * InputType, using the paired static converters convertToDisplay and convertToValue. The text box
 * is the only store of the current value. getValue parses the text, clamps it to the display-unit
 * limits, converts it to raw and writes it back through setValue, which formats it again. Pressing
 * an arrow image starts a 100 ms DispatcherTimer: releasing before the delay adds one single step,
 * while holding longer repeats the auto step on each tick. Arrow steps, auto steps, the Enter key
 * and loss of focus raise ValueChange; ordinary typing does not.
 */
using MSBExpert.util;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace MSBExpert.component
{
    public partial class FloatingNumberBox : UserControl
    {
        public event EventHandler ValueChange;
        public event ToolTipEventHandler ToolTipSetup;

        /// <summary>
        /// Timer ticks since the current press, compared with AutoIncrementDelay to decide when
        /// auto stepping begins.
        /// </summary>
        private int autoIncrementCounter;
        /// <summary>
        /// Signed step for the running auto increment in display units: +AutoStepIncrement for up,
        /// -AutoStepIncrement for down.
        /// </summary>
        private double autoTimerStep;
        /// <summary>
        /// Set once an auto step has happened, so the following mouse-up does not add an extra
        /// single step.
        /// </summary>
        private bool autoIncrementDone;

        private DispatcherTimer autoIncrementTimer = new DispatcherTimer();

        private string inputType;
        /// <summary>
        /// Limits are kept in display units, not raw units, so they compare directly with the
        /// parsed text.
        /// </summary>
        private double minValue;
        private double maxValue;
        /// <summary>
        /// Steps are in display units: with InputType "voltage" a step of 1.0 changes the raw value
        /// by 10.
        /// </summary>
        private double singleStepIncrement;
        private double autoStepIncrement;

        public FloatingNumberBox()
        {
            InitializeComponent();

            SingleStepIncrement = 1.0;
            AutoStepIncrement = 10.0;
            AutoIncrementDelay = 5;

            autoIncrementTimer.Tick += OnAutoIncrementTimer;
            // TicksPerSecond / 10 is 1,000,000 ticks, so the timer fires every 100 ms; with the
            // default delay of 5, auto stepping starts after about 500 ms.
            autoIncrementTimer.Interval = new TimeSpan(TimeSpan.TicksPerSecond / 10);
            // InputType is still null here, so the limit is stored unconverted. The InputType
            // setter never rescales limits, so InputType has to be set before MinValue and
            // MaxValue. minValue stays 0 until MinValue is set, so display values below 0 are
            // clamped to 0.
            MaxValue = int.MaxValue;
        }

        private void OnUpMouseEnter(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
        }

        private void OnUpMouseLeave(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up.png");
            // Leaving the arrow while it is held ends auto stepping.
            autoIncrementTimer.Stop();
        }

        private void OnUpMouseDown(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_pressed.png");

            // Each press restarts the counter and clears the done flag, so the delay is measured
            // from this press.
            autoTimerStep = AutoStepIncrement;
            autoIncrementCounter = 0;
            autoIncrementDone = false;
            autoIncrementTimer.Start();
        }

        private void OnUpMouseUp(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
            autoIncrementTimer.Stop();
            // A click released before the first auto step adds exactly one SingleStepIncrement.
            // Example with "voltage": raw 120 shows as 12.0, plus 1.0 gives 13.0, which is stored
            // as raw 130.
            if (!autoIncrementDone)
            {
                double val = convertToDisplay(getValue(), InputType);
                setValue((int)convertToValue(val + SingleStepIncrement, InputType));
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

            autoTimerStep = -AutoStepIncrement;
            autoIncrementCounter = 0;
            autoIncrementDone = false;
            autoIncrementTimer.Start();
        }

        private void OnDownMouseUp(object sender, MouseButtonEventArgs e)
        {
            down.Source = ResourceManager.getImageResource("/res/numberinput_down_highlighted.png");
            autoIncrementTimer.Stop();
            if (!autoIncrementDone)
            {
                double val = convertToDisplay(getValue(), InputType);
                setValue((int)convertToValue(val - SingleStepIncrement, InputType));
                if (ValueChange != null)
                    ValueChange(this, new EventArgs());
            }
        }

        /// <summary>
        /// Builds the text as it would read after the keystroke, replacing any selection. The input
        /// is then cancelled if that text holds anything other than digits, decimal separators or
        /// one leading sign.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            string newText = tb.Text;
            if (tb.SelectionLength == 0)
            {
                newText = newText.Insert(tb.CaretIndex, e.Text);
            }
            else
            {
                newText = newText.Remove(tb.SelectionStart, tb.SelectionLength);
                newText = newText.Insert(tb.SelectionStart, e.Text);
            }

            if (newText.StartsWith("-") || newText.StartsWith("+"))
                newText = newText.Substring(1);
            // Enter is reported through the dispatcher queue after the current input event
            // finishes. The carriage return itself is not a digit, so the check below also marks
            // it handled and keeps it out of the text.
            if(e.Text.EndsWith("\r"))
            {
                this.Dispatcher.BeginInvoke(new Action(() => { 
                    if (ValueChange != null)
                        ValueChange(this, new EventArgs()); 
                }));
            }

            // Treats a comma or the culture's decimal separator like a digit so that it passes the
            // check, allowing a decimal comma or point.
            newText = newText.Replace(',', '0');
            newText = newText.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "0");
            Regex regex = new Regex("[^0-9]+");
            // Example: typing "a" into "12" gives "12a", which matches and is rejected; typing a
            // separator gives "120" after replacement and is accepted.
            e.Handled = regex.IsMatch(newText);
        }

        /// <summary>
        /// Counts every tick but steps only from the AutoIncrementDelay-th tick on, once per tick.
        /// A held arrow therefore moves the value by AutoStepIncrement every 100 ms after the
        /// delay.
        /// </summary>
        private void OnAutoIncrementTimer(object sender, EventArgs e)
        {
            autoIncrementCounter++;
            if (autoIncrementCounter >= AutoIncrementDelay)
            {
                double val = convertToDisplay(getValue(), InputType);
                setValue((int)convertToValue(val + autoTimerStep, InputType));
                autoIncrementDone = true;
                if (ValueChange != null)
                    ValueChange(this, new EventArgs());
            }
        }

        private void OnFocusLost(object sender, RoutedEventArgs e)
        {
            if (ValueChange != null)
                ValueChange(this, new EventArgs());
        }

        /// <summary>
        /// Reads the value back from the text rather than from a field. Unparsable text becomes 0
        /// before clamping, and the clamped, converted result is written back so the box shows what
        /// is returned.
        /// </summary>
        public int getValue()
        {
            double val = 0;

            try
            {
                // Parses with the current culture's number format.
                val = Convert.ToDouble(value.Text);
            }
            catch
            {

            }

            if (val < minValue)
                val = minValue;
            if (val > maxValue)
                val = maxValue;
            // Example: with "gear", the text 2.5 becomes raw 250.
            val = convertToValue(val, InputType);
            setValue((int)val);
            return (int)val;
        }

        /// <summary>
        /// "gear" and "autoresetvoltage" are shown with two decimals and every other type with one, after clamping to the
        /// display limits.
        /// </summary>
        public void setValue(int value)
        {
            // Clamping happens after conversion because minValue and maxValue are in display
            // units.
            var val = convertToDisplay(value, InputType);
            if (val < minValue)
                val = minValue;
            if (val > maxValue)
                val = maxValue;

            if (InputType == "gear" || InputType == "autoresetvoltage")
            {
                this.value.Text = string.Format("{0:0.00}", val);
            }
            else
            {
                this.value.Text = string.Format("{0:0.0}", val);
            }
        }

        public double SingleStepIncrement
        {
            get { return singleStepIncrement; }
            set { singleStepIncrement = value; }
        }

        public double AutoStepIncrement
        {
            get { return autoStepIncrement; }
            set { autoStepIncrement = value; }
        }

        public int AutoIncrementDelay { get; set; }

        public void setToolTip(string text, string header = "", string footer = "")
        {
            // One tooltip object is shared by the text box and both arrows, so all three show the
            // same text.
            var tooltip = UITool.createTooltip(text, header, footer);

            value.ToolTip = tooltip;
            up.ToolTip = tooltip;
            down.ToolTip = tooltip;
        }

        public ToolTip getToolTip()
        {
            // Returns null when the text box's tooltip is unset or is not a ToolTip instance.
            if (!(value.ToolTip is ToolTip))
                return null;
            return (ToolTip)value.ToolTip;
        }

        /// <summary>
        /// Converted with whatever InputType is current at each call. Example: MaxValue = 100 under
        /// "voltage" stores 10.0, and the getter under "voltage" returns 100 again.
        /// </summary>
        public int MinValue
        {
            get { return (int)convertToValue(minValue, InputType); }
            set { minValue = convertToDisplay(value, InputType); }
        }
        public int MaxValue
        {
            get { return (int)convertToValue(maxValue, InputType); }
            set { maxValue = convertToDisplay(value, InputType); }
        }

        public string InputType
        {
            get { return inputType; }
            set { inputType = value; }
        }

        public Brush NumberBackground
        {
            get
            {
                return this.value.Background;
            }
            set
            {
                this.value.Background = value;
            }
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (ToolTipSetup != null)
                ToolTipSetup(this, e);
        }

        /// <summary>
        /// Maps a raw integer to display units; an InputType that matches none of the four names,
        /// including null, leaves the value unchanged. Example: "becvoltage" raw 12 shows 6.2, and
        /// "autoresetvoltage" raw 100 shows 5.0.
        /// </summary>
        public static double convertToDisplay(long value, string InputType)
        {
            double newVal = value;

            if (InputType == "voltage")
            {
                newVal = value * 0.1;
            }

            if (InputType == "becvoltage")
            {
                newVal = value / 10.0 + 5.0;
            }

            if (InputType == "autoresetvoltage")
            {
                newVal = value * 0.05;
            }

            if (InputType == "gear")
            {
                newVal = value / 100.0;
            }

            return newVal;
        }

        /// <summary>
        /// Inverse of convertToDisplay, rounding to the nearest integer with Convert.ToInt32, which
        /// rounds halves to even and throws OverflowException outside the Int32 range. Example:
        /// "becvoltage" 6.2 gives (6.2 - 5) * 10 = 12.
        /// </summary>
        public static long convertToValue(double value, string InputType)
        {
            long newVal = Convert.ToInt32(value);

            if (InputType == "voltage")
            {
                newVal = Convert.ToInt32(value / 0.1);
            }

            if (InputType == "becvoltage")
            {
                newVal = Convert.ToInt32((value - 5.0) * 10.0);
            }

            if (InputType == "autoresetvoltage")
            {
                newVal = Convert.ToInt32(value / 0.05);
            }

            if (InputType == "gear")
            {
                newVal = Convert.ToInt32(value * 100.0);
            }

            return newVal;
        }
    }
}
