/*
 * A numeric spin box: a text field shows a value with one decimal, and up and down images step it
 * by a single step on a short click or repeat a larger step while held. Callers work in internal
 * integer units, and getValue and setValue convert between those and the shown text, where
 * InputType "servo" divides by 2 and "voltage" by 20; both clamp to minValue and maxValue, which
 * are kept in display units. The press handlers, the release handlers and the timer share the
 * counter, the step and the done flag, so a release adds the single step only when the timer never
 * made a step. ValueChange is raised after every step, when focus is lost and after Enter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.component {
	public partial class FloatingNumberBox : UserControl {

		/// <summary>
		/// Ticks every 100 ms while an arrow is held and is stopped on release or when the pointer
		/// leaves the arrow.
		/// </summary>
		private DispatcherTimer autoIncrementTimer = new DispatcherTimer();
		/// <summary>
		/// Counts ticks since the press; stepping starts once it reaches AutoIncrementDelay.
		/// </summary>
		private int autoIncrementCounter;
		private int autoIncrementStep;
		/// <summary>
		/// Set by the first timer step, so the following mouse-up does not add a single step on top
		/// of the held ones.
		/// </summary>
		private bool autoIncrementDone;
		private string inputType;
		/// <summary>
		/// Limits in display units, for example 5 for a voltage box whose internal maximum is 100;
		/// minValue starts at 0.
		/// </summary>
		private double minValue;
		private double maxValue;
		private int singleStepIncrement;
		private int autoStepIncrement;

		public FloatingNumberBox() {
			this.InitializeComponent();

			this.SingleStepIncrement = 1;
			this.AutoStepIncrement = 10;
			this.AutoIncrementDelay = 5;
			this.autoIncrementTimer.Tick += this.OnAutoIncrementTimer;
			// 10000 ticks of 100 ns make 1 ms, so the interval is 100 ms.
			this.autoIncrementTimer.Interval = new TimeSpan(10000 * 100);
			// Runs while InputType is still null, so int.MaxValue is stored unscaled as the
			// display limit.
			this.MaxValue = int.MaxValue;
		}

		//---------------------------------------------------
		//	Events
		//---------------------------------------------------
		public event EventHandler ValueChange;
		public event ToolTipEventHandler ToolTipSetup;

		//---------------------------------------------------
		//	Actions
		//---------------------------------------------------
		private void OnUpMouseEnter(object sender, MouseEventArgs e) {
			this.up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
		}

		private void OnUpMouseLeave(object sender, MouseEventArgs e) {
			this.up.Source = ResourceManager.getImageResource("/res/numberinput_up.png");
			this.autoIncrementTimer.Stop();
		}

		private void OnUpMouseDown(object sender, MouseButtonEventArgs e) {
			this.up.Source = ResourceManager.getImageResource("/res/numberinput_up_pressed.png");
			// The direction is the sign of the stored step; for servo the getter has already
			// doubled it.
			this.autoIncrementStep = this.AutoStepIncrement;
			this.autoIncrementCounter = 0;
			this.autoIncrementDone = false;
			this.autoIncrementTimer.Start();
		}

		private void OnUpMouseUp(object sender, MouseButtonEventArgs e) {
			this.up.Source = ResourceManager.getImageResource("/res/numberinput_up_highlighted.png");
			this.autoIncrementTimer.Stop();
			// A press released before the delay ran out counts as one click: it reads the clamped
			// internal value and adds the single step, and setValue clamps again.
			if (!this.autoIncrementDone) {
				int value = this.getValue();
				this.setValue(value + this.SingleStepIncrement);
				if (this.ValueChange != null) this.ValueChange(this, new EventArgs());
			}
		}

		private void OnDownMouseEnter(object sender, MouseEventArgs e) {
			this.down.Source = ResourceManager.getImageResource("/res/numberinput_down_highlighted.png");
		}

		private void OnDownMouseLeave(object sender, MouseEventArgs e) {
			this.down.Source = ResourceManager.getImageResource("/res/numberinput_down.png");
			this.autoIncrementTimer.Stop();
		}

		private void OnDownMouseDown(object sender, MouseButtonEventArgs e) {
			this.down.Source = ResourceManager.getImageResource("/res/numberinput_down_pressed.png");
			this.autoIncrementStep = -this.AutoStepIncrement;
			this.autoIncrementCounter = 0;
			this.autoIncrementDone = false;
			this.autoIncrementTimer.Start();
		}

		private void OnDownMouseUp(object sender, MouseButtonEventArgs e) {
			this.down.Source = ResourceManager.getImageResource("/res/numberinput_down_highlighted.png");
			this.autoIncrementTimer.Stop();
			if (!this.autoIncrementDone) {
				int value = this.getValue();
				this.setValue(value - this.SingleStepIncrement);
				if (this.ValueChange != null) this.ValueChange(this, new EventArgs());
			}
		}

		private void OnPreviewTextInput(object sender, TextCompositionEventArgs e) {
			TextBox box = (TextBox)sender;
			string newText = box.Text;
			// Combine the newText with the old Text
			if (box.SelectionLength == 0) {
				newText = newText.Insert(box.CaretIndex, e.Text);
			}
			else {
				newText = newText.Remove(box.SelectionStart, box.SelectionLength);
				newText = newText.Insert(box.SelectionStart, e.Text);
			}

			// Remove sign
			if (newText.StartsWith("-") || newText.StartsWith("+")) newText = newText.Substring(1);

			// The carriage return fails the digit check below and is blocked, but ValueChange is
			// still queued on the dispatcher, so it runs after this input event has finished.
			if (e.Text.EndsWith("\r")) {
				this.Dispatcher.BeginInvoke(new Action(() => {
					if (this.ValueChange != null) this.ValueChange(this, new EventArgs());
				}));
			}

			// A comma or the culture's decimal separator counts as a digit here so decimal text passes the digits-only check.
			newText = newText.Replace(',', '0');
			newText = newText.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "0");
			// Setting Handled to true drops the keystroke and the box keeps its old text; for
			// example, typing "a" into "12" gives "12a", which matches, so the "a" is dropped.
			Regex regex = new Regex("[^0-9]+");
			e.Handled = regex.IsMatch(newText);
		}

		private void OnAutoIncrementTimer(object sender, EventArgs e) {
			this.autoIncrementCounter++;
			// With the default delay of 5, the first held step comes on the fifth tick, about 500
			// ms after the press, and after that one step comes on every tick.
			if (this.autoIncrementCounter >= this.AutoIncrementDelay) {
				int value = this.getValue();
				this.setValue(value + this.autoIncrementStep);
				this.autoIncrementDone = true;

				if(this.ValueChange != null) this.ValueChange(this, new EventArgs());
			}
		}

		private void OnFocusLost(object sender, RoutedEventArgs e) {
			// Keyboard edits are reported here and after Enter, not on each keystroke.
			if (this.ValueChange != null) this.ValueChange(this, new EventArgs());
		}

		//---------------------------------------------------
		//	Getter/Setter
		//---------------------------------------------------
		public int getValue() {
			double value = 0;
			try {
				value = Convert.ToDouble(this.value.Text);
			}
			catch (Exception) {}
			if (value < this.minValue) value = this.minValue;
			if (value > this.maxValue) value = this.maxValue;

			// Scales display units to internal units after clamping: voltage text "2.5" gives 50,
			// and servo text "37.3" gives 74.6, truncated to 74.
			if (this.InputType == "servo") value *= 2;	//-100% to 100%
			if (this.InputType == "voltage") value *= 20;	//   0v to 5v

			// Writes the normalized value back, so the servo example above now shows "37.0".
			this.setValue((int)value);

			return (int)value;
		}

		public void setValue(int value) {
			double newValue = value;

			// Undoes getValue's scaling, then clamps and shows one decimal, so voltage 52 shows
			// "2.6".
			if (this.InputType == "servo") newValue /= 2;		//-100% to 100%
			if (this.InputType == "voltage") newValue /= 20;		//   0v to 5v

			if (newValue < this.minValue) newValue = this.minValue;
			if (newValue > this.maxValue) newValue = this.maxValue;

			this.value.Text = String.Format("{0:0.0}", newValue);
		}

		public int SingleStepIncrement {
			get {
				// Returns internal units: after InputType "servo" sets the stored step to 2, a
				// click moves 4 internal units, which is 2 on the display; for voltage, 2 internal
				// units are 0.1 on the display.
				if (this.InputType == "servo") return this.singleStepIncrement * 2;
				return this.singleStepIncrement;
			}
			set {
				this.singleStepIncrement = value;
			}
		}

		public int AutoStepIncrement {
			get {
				// Doubled for servo like the single step, so holding an arrow with the default 10
				// moves 20 internal units, which is 10 on the display.
				if (this.InputType == "servo") return this.autoStepIncrement *2;
				return this.autoStepIncrement;
			}
			set {
				this.autoStepIncrement = value;
			}
		}

		//Number of timer ticks (100 ms each) before the auto increment starts.
		public int AutoIncrementDelay {
			get;	//default : 5
			set;
		}

		/// <summary>
		/// The text field and both arrows share one ToolTip object.
		/// </summary>
		public void setToolTip(string text, string header = "", string footer = "") {
			ToolTip toolTip = UITool.createTooltip(text, header, footer);
            this.value.ToolTip = toolTip;
            this.up.ToolTip = toolTip;
            this.down.ToolTip = toolTip;
        }

		public ToolTip getToolTip() {
			if (this.value.ToolTip is ToolTip) return (ToolTip)this.value.ToolTip;
			return null;
		}

		public int MinValue {
			get {
				// Both getter and setter convert with the InputType current at that moment, and
				// the setter uses integer division, so voltage MinValue = 39 stores 1; set
				// InputType before the limits.
				if (this.InputType == "servo") return (int)this.minValue * 2;
				if (this.InputType == "voltage") return (int)this.minValue * 20;
				return (int)this.minValue;
			}
			set {
				if (this.InputType == "servo") this.minValue = value / 2;
				else if (this.InputType == "voltage") this.minValue = value / 20;
				else this.minValue = value;
			}
		}

		public int MaxValue {
			get {
				// Converts the same way as MinValue; with voltage, MaxValue = 100 stores 5 and
				// reads back as 100.
				if (this.InputType == "servo") return (int)this.maxValue * 2;
				if (this.InputType == "voltage") return (int)this.maxValue * 20;
				return (int)this.maxValue; 
			}
			set {
				if (this.InputType == "servo") this.maxValue = value / 2;
				else if (this.InputType == "voltage") this.maxValue = value / 20;
				else this.maxValue = value;
			}
		}

		public string InputType { 
			get { return this.inputType; } 
			set { 
				// Only servo and voltage reset the single step, and other types keep the previous
				// step; limits already stored are not rescaled.
				this.inputType = value;
				if (this.InputType == "servo") this.SingleStepIncrement = 2;
				if (this.InputType == "voltage") this.SingleStepIncrement = 2;
			} 
		}

		public Brush NumberBackground { 
			get { return this.value.Background; } 
			set { this.value.Background = value; }
		}

		//---------------------------------------------------
		//	ToolTipSetup
		//---------------------------------------------------
		private void OnToolTipOpening(object sender, ToolTipEventArgs e) {
			// Passes the tooltip event args on to ToolTipSetup subscribers, with this control as
			// the sender.
			if (this.ToolTipSetup != null) this.ToolTipSetup(this, e);
		}

	}
}
