/*
 * Edits an integer through a text box with up and down image buttons, and reports edits through
 * ValueChange. Values go in and come out in value units, while the text box and the stored limits
 * hold display units; with InputType "speed" one display unit is ten value units, otherwise the
 * two are equal. Holding an arrow starts a timer that begins repeating steps after
 * AutoIncrementDelay ticks; a quick click instead applies one single step on release. InputType
 * has to be set before MinValue and MaxValue, because their setters convert with the InputType
 * current at that moment.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Speedsensor.util;
using System.Windows.Controls.Primitives;

namespace Speedsensor.component
{   
    public partial class NumberBox : UserControl
    {
        public event EventHandler ValueChange;
        public event ToolTipEventHandler ToolTipSetup;
        /// <summary>
        /// Shared by both arrows; the sign of autoIncrementStep decides the direction.
        /// </summary>
        private DispatcherTimer autoIncrementTimer = new DispatcherTimer();
        /// <summary>
        /// Timer ticks since the arrow was pressed, compared with AutoIncrementDelay.
        /// </summary>
        private Int32 autoIncrementCounter;
        private Int32 autoIncrementStep;
        /// <summary>
        /// Set once a repeat step has run, so the release does not add a single step on top of the
        /// repeated ones.
        /// </summary>
        private bool autoIncrementDone;

        private string inputType;
        /// <summary>
        /// minValue and maxValue hold display units, already divided by ten for "speed".
        /// </summary>
        private Int32 minValue;
        private Int32 maxValue;
        private Int32 singleStepIncrement;
        private Int32 autoStepIncrement;

        public NumberBox()
        {
            InitializeComponent();
            SingleStepIncrement = 1;
            AutoStepIncrement = 10;
            AutoIncrementDelay = 5;
            autoIncrementTimer.Tick += OnAutoIncrementTimer;
            // 10,000,000 ticks of 100 ns make one second, so the interval is 100 ms; with the
            // default delay of 5, repeating starts after about half a second.
            autoIncrementTimer.Interval = new TimeSpan(10000000 / 10);
            // InputType is still null here, so Int32.MaxValue is stored unchanged and the upper
            // bound stays open.
            MaxValue = Int32.MaxValue;
            Unit = "";
        }
  
     
        private void OnUpMouseEnter(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
        }
        private void OnUpMouseLeave(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up.png");
            // Moving the pointer off the arrow ends a running repeat.
            autoIncrementTimer.Stop();
        }
        private void OnUpMouseDown(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_pressed.png");
            // Repeat steps are added in value units without the speed scaling; with "speed" the
            // default of 10 moves the display by 1 per tick.
            autoIncrementStep = AutoStepIncrement;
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
                Int32 i = getValue();
                // The step is at least one display unit: for "speed" convertToValue(1) is 10, so
                // text 12 reads as 120, becomes 130 and shows as 13.
                setValue(i + Math.Max(SingleStepIncrement, (Int32)convertToValue(1, InputType)));
                if (ValueChange != null)
                {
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
            autoIncrementStep = -AutoStepIncrement;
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
                Int32 i = getValue();
                setValue(i - Math.Max(SingleStepIncrement, (Int32)convertToValue(1, InputType)));
                if (ValueChange != null)
                {
                    ValueChange(this, new EventArgs());
                }
            }
        }
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox t = (TextBox)sender;
            String newValue = t.Text;
            // Builds the text as it would look after this input is inserted at the caret, then
            // drops one leading sign so negative or explicitly positive numbers pass the check.
            newValue = newValue.Insert(t.CaretIndex, e.Text);
            if (newValue.StartsWith("-") || newValue.StartsWith("+"))
            {
                newValue = newValue.Substring(1);
            }
            Regex r = new Regex("[^0-9]+"); //number only
            // Enter arrives as "\r"; the ValueChange call is queued on the dispatcher so it runs
            // after this input event is finished, and since "\r" is not a digit the key itself is
            // rejected below.
            if (e.Text.EndsWith("\r"))
            {
                this.Dispatcher.BeginInvoke(new Action(() => { if (ValueChange != null) { ValueChange(this, new EventArgs()); } }));
            }
            // Handled set to true blocks the input, so any remaining non-digit such as a letter, a
            // dot or a second sign is refused.
            e.Handled = r.IsMatch(newValue);
        }
        private void OnAutoIncrementTimer(object sender, EventArgs e)
        {
            autoIncrementCounter++;
            // Nothing happens until AutoIncrementDelay ticks have passed; after that every tick
            // steps once and raises ValueChange.
            if (autoIncrementCounter >= AutoIncrementDelay)
            {
                Int32 i = getValue();
                setValue(i + autoIncrementStep);
                autoIncrementDone = true; 
                if (ValueChange != null)
                {
                    ValueChange(this, new EventArgs());
                }
            }
        }
        private void OnFocusLost(object sender, RoutedEventArgs e)
        {
            if (ValueChange != null)
            {
                ValueChange(this, new EventArgs());
            }
        }
        /// <summary>
        /// Parses the text (0 when it is empty or not a valid Int32), clamps to the display limits,
        /// converts to value units and writes the result back through setValue, so reading also
        /// normalises the text box. Example with "speed" and text "abc": 0, raised to the minimum
        /// if that is higher, then times ten.
        /// </summary>
        public Int32 getValue()
        {
            Int32 retval = 0;
            try
            {
                retval = Convert.ToInt32(value.Text);
            }
            catch { }
            if (retval < minValue)
            {
                retval = minValue;
            }
            if (retval > maxValue)
            {
                retval = maxValue;
            }

            retval = (Int32)convertToValue(retval, InputType);
            setValue(retval);            
            return retval;
        }
        /// <summary>
        /// Takes value units, divides by ten for "speed" with integer division (125 shows as 12),
        /// clamps to the display limits and writes the text.
        /// </summary>
        public void setValue(Int32 value)
        {
            Int32 val=convertToDisplay(value,InputType);
            if (val < minValue)
            {
                val = minValue;
            }
            if (val > maxValue)
            {
                val = maxValue;
            }
            this.value.Text = val.ToString();
        }
        public Int32 SingleStepIncrement
        {
            set
            {
                singleStepIncrement = value;
            }
            get
            {
                return singleStepIncrement;
            }
        }
        public Int32 AutoStepIncrement
        {
            set
            {
                autoStepIncrement = value;
            }
            get
            {
                return autoStepIncrement;
            }
        }
        public Int32 AutoIncrementDelay { get; set; }
        /// <summary>
        /// One tooltip object is given to the text box, both arrows and the unit label.
        /// </summary>
        public void setToolTip(string text,string header="",string footer="") {
             ToolTip t= UITool.createTooltip(text,header,footer);
             
             value.ToolTip = t;
             up.ToolTip = t;
             down.ToolTip = t;
             lblUnit.ToolTip = t;
        }

        public Int32 MinValue
        {
            set
            {
                // Stored in display units with the InputType set so far; the getter multiplies
                // back, so with "speed" a minimum of 125 reads back as 120.
                minValue = convertToDisplay(value, InputType);
            }
            get
            {
                return (Int32)convertToValue(minValue, InputType);
            }
        }
        public Int32 MaxValue
        {
            set
            {
                maxValue = convertToDisplay(value, InputType);
            }
            get
            {
                return (Int32)convertToValue(maxValue, InputType);
            }
        }

        public string InputType
        {
            set
            {
                inputType = value;
            }
            get
            {
                return inputType;
            }
        }

        public Brush NumberBackground
        {
            set
            {
                this.value.Background = value;
            }
            get
            {
                return this.value.Background;
            }
        }        

        /// <summary>
        /// Integer division truncates toward zero, so with "speed" -15 becomes -1 and 19 becomes 1.
        /// </summary>
        public static Int32 convertToDisplay(Int32 value, string InputType) {
            int displayValue = value;
            if (InputType == "speed") {
                displayValue = value / 10;
            }
            return displayValue;
        }
        /// <summary>
        /// Convert.ToInt32 throws OverflowException for a value outside the Int32 range before any
        /// scaling is done; callers cast the Int64 result back to Int32.
        /// </summary>
        public static Int64 convertToValue(Int64 value,string InputType) {
            Int64 newValue = Convert.ToInt32(value);
            if (InputType == "speed")
            {
                newValue = value * 10;
            }
            return newValue;
        }
        /// <summary>
        /// Forwards the opening tooltip to ToolTipSetup with the same arguments and this control as
        /// sender.
        /// </summary>
        private void OnToolTipOpening(object sender, ToolTipEventArgs e) {
            if (ToolTipSetup != null) {
                ToolTipSetup(this, e);
            }
        }

        public String Unit {
            get {
                return lblUnit.Text;
            }
            set {
                // Null or empty hides the label so it takes no space; the getter then returns an
                // empty string.
                if (value != null && value != "")
                {
                    lblUnit.Text = value;
                    lblUnit.Visibility = Visibility.Visible;
                }
                else {
                    lblUnit.Text = "";
                    lblUnit.Visibility = Visibility.Collapsed;
                }
              
            }
        }
    }
}
