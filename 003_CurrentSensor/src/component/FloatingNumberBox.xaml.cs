/*
 * Implements a numeric spin box whose text shows a raw integer in display units: InputType
 * "voltage" scales it by 0.01, "current" by 0.1, and anything else by 1. convertToDisplay and
 * convertToValue translate between the two, and getValue and setValue clamp to the limits and
 * rewrite the text with fixed decimals. The up and down images step the value once per click or,
 * while held, repeatedly through a shared DispatcherTimer. Typed input is filtered keystroke by
 * keystroke. Steps, Enter and losing focus raise ValueChange.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using CurrentSensor.util;

namespace CurrentSensor.component
{
    /// <summary>
    /// Interaktionslogik für FloatingNumberBox.xaml
    /// </summary>
    public partial class FloatingNumberBox : UserControl
    {
        /// <summary>
        /// Runs while a button is held; the counter, step and done flag below are reset on each
        /// mouse-down and read by OnAutoIncrementTimer and the mouse-up handlers.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer autoIncrementTimer = new System.Windows.Threading.DispatcherTimer();
        private int autoIncrementCounter;
        private double autoTimerStep;
        private bool autoIncrementDone;

        private string inputType;
        /// <summary>
        /// Limits are stored in display units so they compare directly with the parsed text.
        /// </summary>
        private double minValue;
        private double maxValue;

        public event EventHandler ValueChange;
        public event ToolTipEventHandler ToolTipSetup;

        public FloatingNumberBox()
        {
            InitializeComponent();

            SingleStepIncrement = 1.0;
            AutoStepIncrement = 10.0;
            AutoIncrementDelay = 5;
            this.autoIncrementTimer.Tick += new EventHandler(OnAutoIncrementTimer);
            // 1,000,000 ticks of 100 ns is 100 ms, so with AutoIncrementDelay 5 a held button
            // starts repeating after about half a second.
            this.autoIncrementTimer.Interval = new System.TimeSpan(1000000);

            // InputType is still null here, so this limit is stored unscaled; MinValue and
            // MaxValue convert with the InputType current at assignment, and changing InputType
            // later doesn't rescale them.
            MaxValue = int.MaxValue;
        }


        private void OnUpMouseEnter( object sender, MouseEventArgs e )
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
        }

        private void OnUpMouseLeave( object sender, MouseEventArgs e )
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up.png");
            this.autoIncrementTimer.Stop();
        }

        private void OnUpMouseDown( object sender, MouseButtonEventArgs e )
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_pressed.png");

            // The single step is applied on mouse-up instead, and only if the timer never fired a
            // step.
            this.autoTimerStep = AutoStepIncrement;
            this.autoIncrementCounter = 0;
            this.autoIncrementDone = false;
            this.autoIncrementTimer.Start();
        }

        private void OnUpMouseUp(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");

            this.autoIncrementTimer.Stop();
            // The step is added in display units: with voltage and a step of 1.0, raw 1234 shows
            // as 12.34, becomes 13.34, and is stored back as raw 1334.
            if (this.autoIncrementDone != true)
            {
                double val = convertToDisplay(this.getValue(), this.InputType);
                setValue((int)convertToValue(val + SingleStepIncrement, InputType));
                if (this.ValueChange != null)
                {
                    this.ValueChange(this, new EventArgs());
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
            this.autoIncrementTimer.Stop();
        }

        private void OnDownMouseDown(object sender, MouseButtonEventArgs e)
        {
            down.Source = ResourceManager.getImageResource("/res/numberinput_down_pressed.png");

            this.autoTimerStep = -AutoStepIncrement;
            this.autoIncrementCounter = 0;
            this.autoIncrementDone = false;
            this.autoIncrementTimer.Start();
        }

        private void OnDownMouseUp(object sender, MouseButtonEventArgs e)
        {
            down.Source = ResourceManager.getImageResource("/res/numberinput_down_highlighted.png");

            this.autoIncrementTimer.Stop();
            if (this.autoIncrementDone != true)
            {
                double val = convertToDisplay(getValue(), InputType);
                setValue((int)convertToValue(val - SingleStepIncrement, InputType));
                if (this.ValueChange != null)
                {
                    this.ValueChange(this, new EventArgs());
                }
            }
        }


        /// <summary>
        /// Builds the text as it would be after this input, replacing any selection, and rejects
        /// the keystroke (Handled = true) unless that text is all digits after the allowances
        /// below.
        /// </summary>
        private void OnPreviewTextInput( object sender, TextCompositionEventArgs e )
        {
            TextBox txtBox = (TextBox)sender;
            string txtBoxContent = txtBox.Text;

            if (txtBox.SelectionLength == 0)
            {
                txtBoxContent = txtBoxContent.Insert(txtBox.CaretIndex, e.Text);
            }
            else // Text is selected
            {
                txtBoxContent = txtBoxContent.Remove(txtBox.SelectionStart, txtBox.SelectionLength);
                txtBoxContent = txtBoxContent.Insert(txtBox.SelectionStart, e.Text);
            }

            // Only one leading sign is removed, so a sign anywhere else still fails the digit
            // check.
            if (txtBoxContent.StartsWith("-") || txtBoxContent.StartsWith("+"))
            {
                //Positives/negatives Vorzeichen wird beim Umwandeln in einen long-Wert ignoriert.
                txtBoxContent = txtBoxContent.Substring(1);
            }

            // Enter arrives as "\r"; ValueChange is deferred through the dispatcher, while the
            // "\r" itself fails the digit check below and never enters the text.
            if (e.Text.EndsWith("\r"))
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (this.ValueChange != null)
                    {
                        this.ValueChange(this, new EventArgs());
                    }
                    return;
                }), null);
                
            }
            //Remove after dotter in value due to overload of value to display.
            txtBoxContent = txtBoxContent.Replace(',', '0');
            // Separators become '0' only for the check: with "." as the culture separator, typing
            // "5" after "12.3" tests "12035" and passes, while typing "a" tests "1203a" and is
            // rejected.
            txtBoxContent = txtBoxContent.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "0");
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(txtBoxContent);
        }


        private void OnAutoIncrementTimer( object sender, EventArgs e )
        {
            this.autoIncrementCounter++;
            // The first AutoIncrementDelay ticks only count; each tick after that adds
            // autoTimerStep (±AutoStepIncrement) and marks the press as handled so mouse-up adds
            // no extra single step.
            if ( this.autoIncrementCounter >= this.AutoIncrementDelay )
            {
                double val = convertToDisplay(this.getValue(), InputType);
                setValue((int)convertToValue(val + this.autoTimerStep, InputType));
                this.autoIncrementDone = true;
                if (this.ValueChange != null)
                {
                    this.ValueChange(this, new EventArgs());
                }
            }
        }

        private void OnFocusLost(object sender, RoutedEventArgs e)
        {
            if (this.ValueChange != null)
            {
                this.ValueChange(this, new EventArgs());
            }
        }

        /// <summary>
        /// Parses the text in the current culture, falls back to 0 on empty or unparseable text,
        /// clamps in display units, converts to raw and writes the result back through setValue, so
        /// reading also reformats the box.
        /// </summary>
        public int getValue()
        {
            double tmpVal = 0.0;

            //Check for null value so that on emply textbox 0 value is inserted.
            try
            {
                tmpVal = Convert.ToDouble(this.value.Text);
            }
            catch
            {
                ;
            }

            if (tmpVal < this.minValue)
            {
                tmpVal = this.minValue;
            }

            if (tmpVal > this.maxValue)
            {
                tmpVal = this.maxValue;
            }

            // Caps the display value at the largest one whose raw form fits an int, about
            // 21474836.47 for voltage, since convertToValue uses Convert.ToInt32, which throws on
            // overflow.
            double maxDisplay = convertToDisplay(int.MaxValue, this.InputType);
            if (tmpVal > maxDisplay)
            {
                tmpVal = maxDisplay;
            }

            tmpVal = convertToValue(tmpVal, this.InputType);
            setValue((int)tmpVal);
            return (int)tmpVal;
        }

        /// <summary>
        /// Converts to display units, clamps there and formats with two decimals for voltage and
        /// one otherwise, in the current culture.
        /// </summary>
        public void setValue(int value)
        {
            double tmpVal = FloatingNumberBox.convertToDisplay(value, this.InputType);

            if (tmpVal < this.minValue)
            {
                tmpVal = this.minValue;
            }

            if (tmpVal > this.maxValue)
            {
                tmpVal = this.maxValue;
            }

            if (InputType == "voltage")
            {
                this.value.Text = String.Format("{0:0.00}", tmpVal);
            }
            else
            {
                this.value.Text = String.Format("{0:0.0}", tmpVal);
            }
        }

        public double SingleStepIncrement
        {
            get;
            set;
        }

        public double AutoStepIncrement
        {
            get;
            set;
        }

        public int AutoIncrementDelay
        {
            get;
            set;
        }

        public void setToolTip(string text, string header = "", string footer = "")
        {
            ToolTip tooltip = UITool.createTooltip(text, header, footer);
            this.value.ToolTip = tooltip;
            this.up.ToolTip = tooltip;
            this.down.ToolTip = tooltip;
        }

        /// <summary>
        /// Null when the tooltip is anything other than a ToolTip object, such as plain text or
        /// nothing.
        /// </summary>
        public ToolTip getToolTip()
        {
            if (!(value.ToolTip is ToolTip))
            {
                return null;
            }
            return (ToolTip)value.ToolTip;
        }

        private void OnToolTipOpening( object sender, ToolTipEventArgs e )
        {
            if (this.ToolTipSetup != null)
            {
                this.ToolTipSetup(this, e);
            }
        }

        public int MinValue
        {
            get
            {
                int val = (int)convertToValue(this.minValue, this.InputType);
                return val;
            }
            set
            {
                this.minValue = convertToDisplay(value, this.InputType);
            }
        }
        public int MaxValue
        {
            get
            {
                int val = (int)convertToValue(this.maxValue, InputType);
                return val;
            }
            set
            {
                this.maxValue = convertToDisplay(value, InputType);
            }
        }

        public string InputType
        {
            get
            {
                return this.inputType;
            }
            set
            {
                this.inputType = value;
            }
        }

        public Brush NumberBackground
        {
            get { return value.Background; }
            set { this.value.Background = value; }
        }

        public static double convertToDisplay(long value, string InputType)
        {
            double result = value ;

            if (InputType == "voltage")
            {
                result = value * 0.01;
            }
            if (InputType == "current")
            {
                result = value * 0.1;
            }
            return result;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer (ties to even) rather than truncating, so
        /// a quotient like 1233.9999999 from floating-point division becomes 1234.
        /// </summary>
        public static long convertToValue(double value, string InputType)
        {
            long result = Convert.ToInt32(value);

            if (InputType == "voltage")
            {
                result = Convert.ToInt32((value / 0.01));
            }
            if (InputType == "current")
            {
                result = Convert.ToInt32((value / 0.1));
            }

            return result;
        }


 	}
}
