/*
 * Implements a numeric spin box whose text shows a display value, while callers pass whole-number
 * stored values in and out. convertToDisplay and convertToValue translate between the two: they
 * scale by 0.1 when InputType is "time" or "meter_per_second" and pass other types through
 * unchanged. MinValue and MaxValue are kept internally in display units. The arrows change the
 * value by SingleStepIncrement on a click, or, while held, by AutoStepIncrement on each timer tick
 * once AutoIncrementDelay ticks have passed. Typed input is filtered, and ValueChange is raised
 * after arrow steps, on Enter and when focus is lost.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Speedsensor.util;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Speedsensor.component
{
    /// <summary>
    /// Interaction logic for FloatingNumberBox.xaml
    /// </summary>
    public partial class FloatingNumberBox : UserControl
    {
        /// <summary>
        /// Drives repeat stepping while an arrow is held. It only runs between a mouse-down and the
        /// matching mouse-up or mouse-leave.
        /// </summary>
        private DispatcherTimer autoIncrementTimer = new DispatcherTimer();
        /// <summary>
        /// Counts timer ticks since the current press. It is reset on each mouse-down and is never
        /// reset while the arrow stays held, so once past the delay every tick steps.
        /// </summary>
        private int autoIncrementCounter = 0;
        /// <summary>
        /// The signed step for the current press: +AutoStepIncrement for up, -AutoStepIncrement for
        /// down.
        /// </summary>
        private double autoTimerStep = 0;
        /// <summary>
        /// Set once the timer has stepped at least once. Mouse-up then skips the single step, so a
        /// long press does not add an extra click step at the end.
        /// </summary>
        private bool autoIncrementDone = false;
        private string inputType = null;
        /// <summary>
        /// minValue and maxValue hold display units, such as seconds for "time", not stored units.
        /// </summary>
        private double minValue = 0;
        private double maxValue = 0;
        private double singleStepIncrement = 0;
        private double autoStepIncrement = 0;


        public FloatingNumberBox()
        {
            InitializeComponent();
            SingleStepIncrement = 1;
            AutoStepIncrement = 10;
            AutoIncrementDelay = 5;
            autoIncrementTimer.Tick += new EventHandler(OnAutoIncrementTimer);
            // TimeSpan(long) counts 100-ns ticks, so 1,000,000 ticks gives 100 ms. With
            // AutoIncrementDelay 5, holding an arrow starts stepping after about 500 ms and then
            // steps every 100 ms.
            autoIncrementTimer.Interval = new TimeSpan(1000000);
            // InputType is still null here, so this limit is stored unscaled. MinValue and
            // MaxValue convert with the InputType current when they are set, so InputType must be
            // set before them. For example, with "time" set first, MaxValue = 100 stores 10.0.
            MaxValue = int.MaxValue;
            Unit = "";
        }


        private void OnUpMouseEnter(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
        }

        private void OnUpMouseLeave(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up.png");
            autoIncrementTimer.Stop();
        }

        private void OnUpMouseDown(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_pressed.png");
            autoTimerStep = AutoStepIncrement;
            autoIncrementCounter = 0;
            autoIncrementDone = false;
            autoIncrementTimer.Start();
        }

        private void OnUpMouseUp(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
            autoIncrementTimer.Stop();

            if (!autoIncrementDone)
            {
                double disp = convertToDisplay(getValue(), InputType);
                // Steps in display units and converts back. Example: for "time", a stored value of
                // 25 shows as 2.5; adding 1 gives 3.5, which is stored as 35.
                setValue((int)convertToValue(disp + SingleStepIncrement, InputType));

                if (ValueChange != null)
                {
                    // Event aufrufen
                    ValueChange(this, new EventArgs());
                }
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
                double disp = convertToDisplay(getValue(), InputType);
                setValue((int)convertToValue(disp - SingleStepIncrement, InputType));

                if (ValueChange != null)
                {
                    // Event aufrufen
                    ValueChange(this, new EventArgs());
                }
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            string str = tb.Text;

            // Builds the text as it would look after this keystroke: inserted at the caret, or
            // replacing the current selection.
            if (tb.SelectionLength == 0)
            {
                str = str.Insert(tb.CaretIndex, e.Text);
            }
            else
            {
                str = str.Remove(tb.SelectionStart, tb.SelectionLength);
                str = str.Insert(tb.SelectionStart, e.Text);
            }

            if (str.StartsWith("-") || str.StartsWith("+"))
            {
                // Only a single sign at the very start is tolerated; a sign anywhere else fails
                // the digit test below. A negative result is still clamped to minValue, which
                // defaults to 0.
                str = str.Substring(1);
            }


            // On Enter, the event is queued through BeginInvoke so it runs after the current input
            // handling. The "\r" itself is not a digit, so the regex below rejects it and it never
            // enters the text.
            if (e.Text.EndsWith("\r"))
            {
                this.Dispatcher.BeginInvoke(new Action(
                    delegate()
                    {
                        if (ValueChange != null)
                        {
                            // Event aufrufen
                            ValueChange(this, new EventArgs());
                        }
                    }));
            }

            // Komma und den Dezimaltrenner der Kultur zulassen
            str = str.Replace(',', '0');
            // Separators are turned into '0' only in this copy, so they pass the digit-only test
            // while the real text keeps them; several separators are not prevented.
            str = str.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "0");

            // Falls Sonderzeichen drin sind, eingabe unterbinden
            Regex regex = new Regex("[^0-9]+");
            // Setting Handled to true rejects the keystroke whenever anything other than digits
            // remains.
            e.Handled = regex.IsMatch(str);
        }

        private void OnAutoIncrementTimer(object sender, EventArgs e)
        {
            autoIncrementCounter++;

            // Ticks below the delay do nothing; from then on every tick steps by autoTimerStep and
            // raises ValueChange.
            if (autoIncrementCounter >= AutoIncrementDelay)
            {
                double disp = convertToDisplay(getValue(), InputType);
                setValue((int)convertToValue(disp + autoTimerStep, InputType));
                autoIncrementDone = true;

                if (ValueChange != null)
                {
                    // Event aufrufen
                    ValueChange(this, new EventArgs());
                }
            }
        }

        private void OnFocusLost(object sender, RoutedEventArgs e)
        {
            if (ValueChange != null)
            {
                // Event aufrufen
                ValueChange(this, new EventArgs());
            }
        }

        /// <summary>
        /// Reads the text through a side effect: it parses, clamps in display units, converts to
        /// stored units, and rewrites the box through setValue. Unparsable text leaves 0, which is
        /// then clamped. Example: "time" with text "2.5" gives 25, and the box is reset to "2.5".
        /// </summary>
        public int getValue()
        {
            double i = 0;

            try
            {
                i = Convert.ToDouble(value.Text);
            }
            catch
            {
            }

            if (i < minValue)
                i = minValue;

            if (i > maxValue)
                i = maxValue;

            i = convertToValue(i, InputType);
            setValue((int)i);

            return (int)i;
        }

        /// <summary>
        /// Clamps after converting to display units, so the limits apply in the units the user
        /// sees.
        /// </summary>
        public void setValue(int value)
        {
            double db = convertToDisplay(value, InputType);

            if (db < minValue)
                db = minValue;

            if (db > maxValue)
                db = maxValue;

            if (InputType == "gear")
            {
                // "gear" is not scaled by convertToDisplay, so a stored 5 shows as "5.00"; every
                // other type shows one decimal place. string.Format uses the current culture's
                // separator.
                this.value.Text = string.Format("{0:0.00}", db);
            }
            else
            {
                this.value.Text = string.Format("{0:0.0}", db);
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
            ToolTip tip = UITool.createTooltip(text, header, footer);
            value.ToolTip = tip;
            up.ToolTip = tip;
            down.ToolTip = tip;
            lblUnit.ToolTip = tip;
        }

        /// <summary>
        /// Returns null when the tooltip was set to something other than a ToolTip object or was
        /// never set.
        /// </summary>
        public ToolTip getToolTip()
        {
            if (value.ToolTip is ToolTip)
            {
                return (ToolTip)value.ToolTip;
            }

            return null;
        }

        public int MinValue { 
            // Converting back with the current InputType means these read correctly only if
            // InputType has not changed since the limit was set.
            get { return (int)convertToValue(minValue, InputType); } 
            set { minValue = convertToDisplay(value, InputType); } 
        }

        public int MaxValue { 
            get { return (int)convertToValue(maxValue, InputType); }
            set { maxValue = convertToDisplay(value, InputType); } 
        }

        public string InputType 
        { 
            get { return inputType; }
            set { inputType = value; } 
        }

        /// <summary>
        /// Inside the getter, value is the TextBox field; in the setter, value is the assigned
        /// brush, hence this.value in the setter.
        /// </summary>
        public System.Windows.Media.Brush NumberBackground 
        { 
            get { return value.Background; }
            set { this.value.Background = value; } 
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Forwards the opening event so the owner can fill the tooltip just before it shows.
            if( ToolTipSetup != null ){
                ToolTipSetup(this, e);
            }
        }

        public static double convertToDisplay(long value, string InputType)
        {
            double ret = value;

            if( InputType == "time" )
            {
                ret = (value * 0.1);
            }

            if (InputType == "meter_per_second")
            {
                ret = (value * 0.1);
            }

            return ret;
        }

        public static long convertToValue(double value, string InputType)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, and throws
            // OverflowException outside the int range. For scaled types, the division by 0.1
            // replaces this first result.
            long ret = Convert.ToInt32(value);

            if( InputType == "time" )
            {
                ret = Convert.ToInt32(value / 0.1);
            }

            if (InputType == "meter_per_second")
            {
                ret = Convert.ToInt32(value / 0.1);
            }

            return ret;
        }

        public string Unit 
        { 
            get { return lblUnit.Text; }
            set {

                // An empty or null unit hides the label with Hidden, so it still keeps its space
                // in the layout.
                if(value != null && value != ""){
                    lblUnit.Text = value;
                    lblUnit.Visibility = Visibility.Visible;
                }
                else{
                    lblUnit.Text = "";
                    lblUnit.Visibility = Visibility.Hidden;
                }
            }
        }

        public event EventHandler ValueChange;
        public event ToolTipEventHandler ToolTipSetup;
    }
}
