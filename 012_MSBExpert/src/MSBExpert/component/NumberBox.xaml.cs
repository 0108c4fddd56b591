using System.Windows.Controls;
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Text.RegularExpressions;
using MSBExpert.util;

namespace MSBExpert.component
{
	/// <summary>
	/// Interaction logic for NumberBox.xaml
	/// </summary>
	public partial class NumberBox : UserControl
	{
        /// <summary>
        /// An integer text box with up/down arrows. A short click steps by SingleStepIncrement;
        /// holding the arrow repeats by AutoStepIncrement.
        /// </summary>
        public NumberBox()
        {
            this.InitializeComponent();

            this.SingleStepIncrement = 1;
            this.AutoStepIncrement = 10;
            this.AutoIncrementDelay = 5;
            
			// Set up the timer to increase values while keeping the
			// up or down button pressed down.
			this.autoIncrementTimer.Tick += OnAutoIncrementTimer;
			// 1,000,000 ticks is 100 ms. With AutoIncrementDelay 5, the first repeat comes after
			// 500 ms and then every 100 ms, because the counter stays at or above the delay.
			this.autoIncrementTimer.Interval = new TimeSpan(1000 * 1000);

            this.MaxValue = Int32.MaxValue;
        }
      
		// Implementation of the mouse over event of the UP button.
		private void OnUpMouseEnter(object sender, MouseEventArgs e) {
			this.up.Source = ResourceManager.getImageResource(
				"/res/numberinput_up_highlighted.png");
        }

		// Implementation of the mouse leave event of the UP button.
        private void OnUpMouseLeave(object sender, MouseEventArgs e) {
			this.up.Source = ResourceManager.getImageResource(
				"/res/numberinput_up.png");
			// Leaving the arrow stops repeating, and no single step is applied.
			this.autoIncrementTimer.Stop();
        }

		// Implementation of the mouse down event of the UP button.
		private void OnUpMouseDown(object sender, MouseButtonEventArgs e) {
			this.up.Source = ResourceManager.getImageResource(
				"/res/numberinput_up_pressed.png");
			// The counter and flag are reset so each press starts with the full delay again.
			this.autoIncrementStep = this.AutoStepIncrement;
			this.autoIncrementCounter = 0;
			this.autoIncrementDone = false;
			this.autoIncrementTimer.Start();
        }

		// Implementation of the mouse up event of the UP button.
		private void OnUpMouseUp(object sender, MouseButtonEventArgs e) {
			this.up.Source = ResourceManager.getImageResource(
				"/res/numberinput_up_highlighted.png");
			this.autoIncrementTimer.Stop();

			// A press that already auto-repeated adds no extra single step on release.
			if (!this.autoIncrementDone) {
				int value = this.getValue();
				this.setValue(value + Math.Max(this.SingleStepIncrement,
					(int) convertToValue(1, InputType)));

				// Call delegate.
				if (this.ValueChangeDelegate != null)
					this.ValueChangeDelegate(this, new EventArgs());
			}
		}

		// Implementation of the mouse over event of the DOWN button.
		private void OnDownMouseEnter(object sender, MouseEventArgs e) {
			this.down.Source = ResourceManager.getImageResource(
				"/res/numberinput_down_highlighted.png");
        }

		// Implementation of the mouse leave event of the DOWN button.
        private void OnDownMouseLeave(object sender, MouseEventArgs e) {
			this.down.Source = ResourceManager.getImageResource(
				"/res/numberinput_down.png");
			this.autoIncrementTimer.Stop();
        }

		// Implementation of the mouse down event of the DOWN button.
		private void OnDownMouseDown(object sender, MouseButtonEventArgs e) {
			this.down.Source = ResourceManager.getImageResource(
				"/res/numberinput_down_pressed.png");
			this.autoIncrementStep = -this.AutoStepIncrement;
			this.autoIncrementCounter = 0;
			this.autoIncrementDone = false;
			this.autoIncrementTimer.Start();
        }

		// Implementation of the mouse up event of the DOWN button.
		private void OnDownMouseUp(object sender, MouseButtonEventArgs e) {
			this.down.Source = ResourceManager.getImageResource(
				"/res/numberinput_down_highlighted.png");
			this.autoIncrementTimer.Stop();

			if (!this.autoIncrementDone) {
				int value = this.getValue();
				this.setValue(value - Math.Max(this.SingleStepIncrement,
					(int) convertToValue(1, InputType)));

				// Call delegate.
				if (this.ValueChangeDelegate != null)
					this.ValueChangeDelegate(this, new EventArgs());
			}
		}

        // Implementation of the text input event.
		private void OnPreviewTextInput(object sender,
			TextCompositionEventArgs e) {
			// Get the textbox.
            TextBox box = (TextBox) sender;
			
			// Get its content.
            String oldInput = box.Text;
			
			// Insert the last typed character at the cursor position to get
			// the new content.
            oldInput = oldInput.Insert(box.CaretIndex, e.Text);
			
			// Negative numbers with '-' or positive numbers with '+' are
			// supported as input.
            if (oldInput.StartsWith("-") || oldInput.StartsWith("+"))
                oldInput = oldInput.Substring(1);

			// The input has to consist of digits only.
            Regex regex = new Regex("[^0-9]+");

			// If return is pressed...
            if (e.Text.EndsWith("\r")) {
				// ...get the dispatcher to call the delegate to indicate that
				// the number has been successfully entered.
				this.Dispatcher.BeginInvoke((Action) (() => {
					// Queued so subscribers run after the typed text, including the Return key,
					// has been handled.
					if (this.ValueChangeDelegate != null)
						this.ValueChangeDelegate(this, new EventArgs());
				}));
			}

			// Cancel the event if invalid characters were entered.
            e.Handled = regex.IsMatch(oldInput);
        }

		// Handler of the timer event of the auto-increment feature.
		private void OnAutoIncrementTimer(object sender, EventArgs e) {
			// Count the timer events.
			this.autoIncrementCounter++;

			// If the specified number of timer events have passed...
			if (this.autoIncrementCounter >=
				this.AutoIncrementDelay) {
				// ...change the value.
				int value = this.getValue();
				// The step goes through getValue/setValue, so it is clamped to the range and
				// converted for InputType.
				this.setValue(value + autoIncrementStep);
				this.autoIncrementDone = true;

				// Call delegate.
				if (this.ValueChangeDelegate != null)
					this.ValueChangeDelegate(this, new EventArgs());
			}
		}

        // Implementation of the focus-lost-event.
        private void OnFocusLost(object sender, RoutedEventArgs e) {
			if (this.ValueChangeDelegate != null)
				this.ValueChangeDelegate(this, new EventArgs());
        }

		// Get the number from the textbox.
		public int getValue() {
			// Empty or non-numeric text counts as 0, then is clamped to the minimum.
			int val = 0;
			try {
				val = Convert.ToInt32(this.value.Text);
			} catch {
			}

			// Check the boundaries.
			if (val < minValue)
				val = minValue;
			// Clamping happens in display units, because minValue and maxValue are stored
			// converted.
			if (val > maxValue)
				val = maxValue;

			// Convert to the canonical value for the component config message.
			val = (int) convertToValue(val, InputType);
			// Writes the normalized number back into the text box, so reading the value can change
			// the displayed text.
			setValue(val);

			return val;
		}

		// Set the textbox value.
		public void setValue(int value) {
			// Convert to the number to be displayed for the component config
			// message.
			int val = convertToDisplay(value, InputType);

			// Check the boundaries.
			if (val < minValue)
				val = minValue;
			// For "speed", value 125 shows as 12. Reading it back gives 120, so the last digit is
			// lost on a round trip.
			if (val > maxValue)
				val = maxValue;

			// Set the value.
			this.value.Text = val.ToString();
		}

        // The global increment value for single steps.
        private int singleStepIncrement;

		// Getter and setter of the global increment value for single steps
		public int SingleStepIncrement {
			get { return this.singleStepIncrement; }
			set { this.singleStepIncrement = value; }
		}

        // The global increment value for auto increment steps.
		private int autoStepIncrement;
        
		// Getter and setter for the increment value of auto incremented steps
		public int AutoStepIncrement {
			get { return this.autoStepIncrement; }
			set { this.autoStepIncrement = value; }
		}

		// Getter and setter of the number of timer events to trigger a number
		// change
		public int AutoIncrementDelay { get; set; }

		// Set the tooltip of the widget.
		public void setToolTip(string text, string header = "",
			string footer = "") {
			// Create the tooltip.
			ToolTip tooltip = UITool.createTooltip(text, header, footer);

			// Set the tooltip.
			this.value.ToolTip = tooltip;
			// All three parts share one tooltip instance.
			this.up.ToolTip = tooltip;
			this.down.ToolTip = tooltip;
		}

        // Counter for auto increment events.
		private int autoIncrementCounter;

        // The amount whith which the number has to be changed in one
		// auto increment event.
		private int autoIncrementStep;

		// Indicates whether an auto increment event has already occured.
		private bool autoIncrementDone;

        // The mimimum value
        private int minValue;
        // Getter for the minimum value
        public int MinValue {
			// The limits are stored in display units and returned in canonical units. Set
			// InputType before MinValue or MaxValue, or the stored limits will use the wrong
			// conversion.
			get { return (int) convertToValue(this.minValue, InputType); }
            set { this.minValue = convertToDisplay(value, InputType); }
        }
		
        // The maximum value
        private int maxValue;
        // Getter for the maximum value
        public int MaxValue {
			get { return (int) convertToValue(this.maxValue, InputType); }
            set { this.maxValue = convertToDisplay(value, InputType); }
        }

        // Return the background property of the inner textbox to
        // allow binding of this value.
        public Brush NumberBackground {
            get { return value.Background; }
            set { this.value.Background = value; }
        }

        // The input type property
        private string inputType;

        // Getter and setter for the input type property
        public string InputType {
            get { return inputType; }
            set { inputType = value; }
        }

		// Convert from the canonical value of the component config message
		// to the number to be displayed.
		public static int convertToDisplay(int value, string InputType) {
            // Speeds value are multiplied with 10 by the GUI so that the user
			// can enter 12.5 as seen in the numberbox with value of 125.
			int val = value;
			// Integer division truncates: 125 becomes 12 and -125 becomes -12.
			if (InputType == "speed")
				val = value / 10;
			return val;
		}
		
		// Convert from the number to be displayed to the canonical value
		// of the component config message.
		public static long convertToValue(long value, string InputType) {
            // Multiply speeds by 10 before writing to variable
			long val = System.Convert.ToInt32(value);
            // Multiplies the original long value. For non-speed types the Convert.ToInt32 result
            // is used instead, which throws outside the int range.
            if (InputType == "speed")
                val = value * 10;
            return val;
		}

		// The delegate for the value change event.
		private EventHandler ValueChangeDelegate;

		// The delegate for the tooltip opening event.
		private ToolTipEventHandler ToolTipSetupDelegate;
		
		// Implementation of the value change event.
		public event EventHandler ValueChange {
			add { ValueChangeDelegate += value; }
			remove { ValueChangeDelegate -= value; }
		}

		// Implementation of the tooltip opening event.
		public event ToolTipEventHandler ToolTipSetup {
			add { ToolTipSetupDelegate += value; }
			remove { ToolTipSetupDelegate -= value; }
		}

        // Implementation of the tooltip opening event.
		private void OnToolTipOpening(object sender, ToolTipEventArgs e) {
			if (this.ToolTipSetupDelegate != null)
				this.ToolTipSetupDelegate(this, e);
		}

		// Automatic increment activation timer.
		System.Windows.Threading.DispatcherTimer autoIncrementTimer =
			new System.Windows.Threading.DispatcherTimer();
	}
}
