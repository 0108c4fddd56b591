/*
 * Integer spin box made of a text field plus up and down arrow images. Values are clamped to a
 * minimum and maximum, and ValueChange is raised after arrow steps, Enter and focus loss. Pressing
 * an arrow starts a 100 ms timer. Releasing before the delay count is reached gives a single step,
 * while holding longer repeats a larger step on each tick. For the input type servo the field
 * shows half of the working value: getValue doubles the shown number, setValue halves its
 * argument, and the step, minimum and maximum properties scale the same way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using WelsaRio.util;

namespace WelsaRio.component
{
    /// <summary>
    /// Interaction logic for numberbox.xaml
    /// </summary>
    public partial class NumberBox : UserControl
    {
        public static String ASSEMBLYNAME = "Ixridor";

        public event EventHandler ValueChange;
        public event ToolTipEventHandler ToolTipSetup;

        /// <summary>
        /// Drives press-and-hold repeat; it runs only while an arrow is held over its image.
        /// </summary>
        DispatcherTimer autoIncrementTimer = new DispatcherTimer();

        /// <summary>
        /// Ticks counted since the press, compared against AutoIncrementDelay.
        /// </summary>
        int autoIncrementCounter;
        int autoIncrementStep;
        /// <summary>
        /// Set once the hold has repeated, so the following release does not add a single step as
        /// well.
        /// </summary>
        bool autoIncrementDone;

        string inputType;

        int minValue;
        int maxValue;
        int singleStepIncrement;
        int autoStepIncrement;

        public NumberBox()
        {
            InitializeComponent();

            SingleStepIncrement = 1;
            AutoStepIncrement = 10;
            AutoIncrementDelay = 5;
            autoIncrementTimer.Tick += new EventHandler(OnAutoIncrementTimer);
            // One TimeSpan tick is 100 ns, so 1,000,000 ticks is 100 ms; with the delay of 5 the
            // first repeat comes 500 ms after the press.
            autoIncrementTimer.Interval = new TimeSpan(1000 * 1000);
            // Set while inputType is still null, so the bound is stored as given.
            MaxValue = Int32.MaxValue;
        }

        private void OnUpMouseEnter(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
        }

        private void OnUpMouseLeave(object sender, MouseEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up.png");
            // Leaving the arrow while it is held stops the repeat.
            autoIncrementTimer.Stop();
        }

        private void OnUpMouseDown(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_pressed.png");
            // AutoStepIncrement already includes the servo doubling, so a servo hold moves the
            // working value by 20 per tick with the default of 10.
            autoIncrementStep = AutoStepIncrement;
            autoIncrementCounter = 0;
            autoIncrementDone = false;
            autoIncrementTimer.Start();
        }

        private void OnUpMouseUp(object sender, MouseButtonEventArgs e)
        {
            up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
            autoIncrementTimer.Stop();

            // A short click, released before the first repeat, moves by exactly
            // SingleStepIncrement.
            if (!autoIncrementDone)
            {
                int v = getValue();
                setValue(v + SingleStepIncrement);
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
            // Negated so the shared timer handler counts down.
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
                int v = getValue();
                setValue(v - SingleStepIncrement);
                if (ValueChange != null)
                    ValueChange(this, new EventArgs());
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            string text = textBox.Text;
            // Checks the text as it would be after this input: caret 1 in 12 with input 5 gives
            // 152.
            text = text.Insert(textBox.CaretIndex, e.Text);

            // One leading sign is allowed, so -12 and +12 pass, while 1-2 keeps its minus and is
            // rejected.
            if (text.StartsWith("-") || text.StartsWith("+"))
                text = text.Substring(1);

            Regex regex = new Regex("[^0-9]+");

            // Enter arrives as a carriage return. ValueChange is posted to run after this event,
            // and since the return is not a digit the check below also keeps it out of the text.
            if (e.Text.EndsWith("\r"))
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (ValueChange != null)
                        ValueChange(this, new EventArgs());
                }));
            }

            // Handled true blocks the input; only digits after an optional single sign get
            // through.
            e.Handled = regex.IsMatch(text);
        }

        private void OnAutoIncrementTimer(object sender, EventArgs e)
        {
            autoIncrementCounter++;

            // Counting on past the delay makes every later tick step too: with delay 5 and step 10
            // the value moves by 10 at 500 ms, 600 ms, 700 ms and on.
            if (autoIncrementCounter >= AutoIncrementDelay)
            {
                int v = getValue();
                setValue(v + autoIncrementStep);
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
        /// Parses the shown text, clamps it to the stored bounds, writes the clamped text back, and
        /// only then doubles for servo. Text that does not parse reads as 0 before clamping, so abc
        /// with minimum 5 becomes 5 and the field shows 5.
        /// </summary>
        public int getValue()
        {
            int v = 0;
            try
            {
                v = Convert.ToInt32(value.Text);
            }
            catch (Exception) { }

            // minValue and maxValue are in shown units, so clamping happens before the servo
            // doubling.
            if (v < minValue)
                v = minValue;

            if (v > maxValue)
                v = maxValue;

            if (v.ToString() != value.Text)
                value.Text = v.ToString();

            // A shown 45 returns 90.
            if (InputType == "servo")
                v = v * 2;

            return v;
        }

        public void setValue(int value)
        {
            // Halved with integer division, so for servo both 91 and 90 show 45.
            if (InputType == "servo")
                value = value / 2;

            if (value < minValue)
                value = minValue;

            if (value > maxValue)
                value = maxValue;

            this.value.Text = value.ToString();
        }

        /// <summary>
        /// Reads as twice the stored step for servo, so the step is in working units and setValue's
        /// halving turns it back into one shown step.
        /// </summary>
        public int SingleStepIncrement
        {
            get
            {
                if (InputType == "servo")
                    return this.singleStepIncrement * 2;

                return this.singleStepIncrement;
            }
            set
            {
                this.singleStepIncrement = value;
            }
        }

        public int AutoStepIncrement
        {
            get
            {
                if (InputType == "servo")
                    return this.autoStepIncrement * 2;


                return this.autoStepIncrement;
            }
            set
            {
                this.autoStepIncrement = value;
            }
        }

        public int AutoIncrementDelay { get; set; }

        public void setToolTip(string text, string header = "", string footer = "")
        {
        }

        public int MinValue
        {
            get
            {
                // Bounds are kept in shown units: a servo minimum set to 100 is stored as 50 and
                // read back as 100.
                if (InputType == "servo")
                    return this.minValue * 2;

                return this.minValue;
            }
            set
            {
                if (InputType == "servo")
                    this.minValue = value / 2;
                else
                    this.minValue = value;
            }
        }

        public int MaxValue
        {
            get
            {
                if (InputType == "servo")
                    return this.maxValue * 2;

                return this.maxValue;
            }
            set
            {
                if (InputType == "servo")
                    this.maxValue = value / 2;
                else
                    this.maxValue = value;
            }
        }

        /// <summary>
        /// Changing the type does not convert stored bounds, so InputType has to be set before
        /// MinValue and MaxValue for them to be halved.
        /// </summary>
        public string InputType
        {
            get
            {
                return inputType;
            }
            set
            {
                if (InputType == "servo")
                    SingleStepIncrement = 2;

                inputType = value;
            }
        }

        /// <summary>
        /// Passes the opening event on to ToolTipSetup subscribers so they can adjust the tooltip
        /// before it shows.
        /// </summary>
        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (ToolTipSetup != null)
                ToolTipSetup(this, e);
        }
    }
}
