/*
 * Edits one named device configuration field that can also be switched off: an enable toggle
 * chooses between a number box and the value -32768, which getValue and setValue treat as the off
 * state. Setting CommunicationName reads the field's range from "SetupMessage" and subscribes to
 * the device's configuration-available event, and registerValueChange adds later changes. Both
 * events reach setValue through updateValue, and setValue hides the box and unchecks the toggle
 * for the off value. Toggle clicks and box edits both go through OnValueChange, which writes
 * getValue to the device and raises ValueChange. Tooltip text with default, range and Unit is
 * built for both the box and the toggle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CurrentSensor.communication;
using CurrentSensor.util;

namespace CurrentSensor.component
{

	public partial class InputFloatingNumberAlarmComponent : UserControl
	{
		/// <summary>
		/// Change callbacks run only when a value is set, so the "def" defaults never reach the
		/// label or DefaultValueString.
		/// </summary>
		public static readonly DependencyProperty InputNameProperty =
			DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputFloatingNumberAlarmComponent),
				new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));
		public static readonly DependencyProperty DefaultValueStringProperty =
			DependencyProperty.RegisterAttached("DefaultValueString", typeof(string), typeof(InputFloatingNumberAlarmComponent),
				new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnDefaultValueStringChanged)));

		public string InputName
		{
			get { return inputName.Content.ToString(); }
			set { 
				inputName.Content = value; 
			}
		}

		private static void OnInputNameChanged(DependencyObject source,
			DependencyPropertyChangedEventArgs e)
		{
			InputFloatingNumberAlarmComponent ctrl = (InputFloatingNumberAlarmComponent)source;
			ctrl.InputName = (string)e.NewValue;
		}

		/// <summary>
		/// Passes a markup DefaultValueString into the CLR property that OnToolTipOpening reads.
		/// </summary>
		private static void OnDefaultValueStringChanged(DependencyObject source,
			DependencyPropertyChangedEventArgs e)
		{
			InputFloatingNumberAlarmComponent ctrl = (InputFloatingNumberAlarmComponent)source;
			ctrl.DefaultValueString = (string)e.NewValue;
		}

		string communicationName;
		public string CommunicationName
		{
			get
			{ 
				return communicationName; 
			}
			set
			{
				communicationName = value;
				// A null or empty name leaves the control unbound, with no range and no device
				// subscription.
				if (communicationName != null && communicationName != "")
				{
					MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
					MessageFactory.Field field = msg.getField(communicationName);
					long minValue = field.getMinValue();
					long maxValue = field.getMaxValue();
					this.value.MinValue = (int) minValue;
					this.value.MaxValue = (int) maxValue;

					// Later device changes are followed only after registerValueChange is called.
					Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
				}
			}
		}

		public void registerValueChange()
		{
			Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
		}

		void OnToolTipOpening(object sender, ToolTipEventArgs e)
		{
			if (communicationName!=null && communicationName!="")
			{
				// Unit gets a trailing space and is appended directly after the numbers, e.g. Unit
				// "A" and a converted default of 2.5 give "2.5A ".
				String tempUnit = "";
				if (Unit != null && Unit != "")
				{
					tempUnit = Unit+" ";
				}

				MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
				MessageFactory.Field field = msg.getField(communicationName);
				long minValue = field.getMinValue();
				long maxValue = field.getMaxValue();
				value.MinValue = (int) minValue;
				value.MaxValue = (int) maxValue;
				String def = "";
				// A non-null DefaultValueString is shown exactly as given, without conversion or
				// unit; otherwise the default comes from ConfigurationDefaultValues and is
				// formatted like the range.
				if (this.DefaultValueString == null)
				{
					long defaultValue = ConfigurationDefaultValues.getDefaults()[communicationName];
					def = number2display(defaultValue)+tempUnit;
				}
				else
					def = this.DefaultValueString;
				// A non-empty AlternameResourceName replaces the resource key for the text and
				// title only; range and default still use communicationName.
				String rn = communicationName;
				if (AlternameResourceName != "")
				{
					rn = AlternameResourceName;
				}
				string info = StringResource.getString(rn+".info");
				if (info == "")
					info = StringResource.getResourceString("TOOLTIP_MISSING");
				value.setToolTip(
					info,
					StringResource.getString(rn),
					StringResource.getResourceString("TOOLTIP_DEFAULT")
					+ " " + def + "\r"
					+ StringResource.getResourceString("TOOLTIP_RANGE") + " " 
					+ number2display(minValue) + ".." +number2display(maxValue)
					+tempUnit
					); 
				// The same text is placed on the enable toggle, so it can still be read while
				// setValue keeps the number box hidden.
				btnEnable.ToolTip=UITool.createTooltip(
					info,
					StringResource.getString(rn),
					StringResource.getResourceString("TOOLTIP_DEFAULT")
					+ " " + def + "\r"
					+ StringResource.getResourceString("TOOLTIP_RANGE") + " " 
					+ number2display(minValue) + ".." +number2display(maxValue)
					+tempUnit
					);
			}
		}

		/// <summary>
		/// Only the "voltage" input type keeps two decimals and all others get one, so a converted
		/// 3.14159 shows as "3.14" for voltage and "3.1" otherwise.
		/// </summary>
		private string number2display(long value)    // (see http://msdn.microsoft.com/en-us/library/system.double.tostring)
		{
			if (InputType=="voltage")
			{
				double val = FloatingNumberBox.convertToDisplay(value, InputType);
				string text = val.ToString("0.00");
				return text;
			}
			return FloatingNumberBox.convertToDisplay(value, InputType).ToString("0.0");
		}


		void OnInfoPressed(object sender, MouseButtonEventArgs e)
		{
			// Builds the tooltip first if none has been created as a ToolTip object, so getToolTip
			// has one to open.
			if (value.ToolTip == null || !(value.ToolTip is System.Windows.Controls.ToolTip))
				OnToolTipOpening(null, null);
			value.getToolTip().IsOpen = true;

			// Focusing the info control lets its LostFocus close the tooltip; the handler then
			// unhooks itself so repeated presses don't pile up subscriptions.
			info.Focusable = true;
			info.Focus();
			info.LostFocus+= OnInfoFocusLost;
		}
		void OnInfoFocusLost(object sender, EventArgs e)
		{
			value.getToolTip().IsOpen=false;
			info.LostFocus -= OnInfoFocusLost;
		}

		// Some did in the device change the sensor configuration
		// Update the control
		void OnSystemConfiguration(object sender, EventArgs e)
		{
			updateValue();
		}

		/// <summary>
		/// A null value means the device has nothing for this name, so the control is unchanged; a
		/// -32768 from the device switches the control off through setValue.
		/// </summary>
		void internal_updateValue()
		{
			long? val = Device.getInstance().getConfigValue(CommunicationName);
			if (val != null)
				setValue(((int)(long)val));
		}

		public void updateValue()
		{
			// When called from another thread, the update is queued onto the UI thread with
			// BeginInvoke and runs after this method returns.
			if (this.Dispatcher.CheckAccess())
				internal_updateValue();
			else
				this.Dispatcher.BeginInvoke(new Action(delegate()
					{
						internal_updateValue();
					}));
		}

		public event EventHandler ValueChange;

		/// <summary>
		/// The value sent is getValue, so an unchecked toggle sends -32768 whatever the box holds.
		/// </summary>
		void OnValueChange(object sender, EventArgs e)
		{
			if (CommunicationName != null && CommunicationName != "")
			{
				Device.getInstance().setConfigValue(CommunicationName, getValue());
			}
			if (ValueChange != null)
				ValueChange(this, EventArgs.Empty);

		}

		/// <summary>
		/// The click has already flipped IsChecked. Turning off stores the off value. Turning on
		/// restores the field's default, and any exception from that lookup is swallowed. Either
		/// way the result is then pushed to the device through OnValueChange.
		/// </summary>
		void btnEnableClicked(object sender, RoutedEventArgs e)
		{
			if (!btnEnable.IsChecked.Value)
			{
				setValue(-32768);
			}
			else
			{
				try
				{
					setValue((int) ConfigurationDefaultValues.getDefaults()[communicationName]);
				}
				catch { } // do nothing
			}
			OnValueChange(this, EventArgs.Empty);
		}

		public int getValue()
		{
			// The toggle state takes priority over the box's content.
			if (!btnEnable.IsChecked.Value)
				return (-32768); // return -32768 means unsused
			return value.getValue();
		}
		public void setValue(int value)
		{
			// Only the exact off value hides the box; every other value is shown and passed to the
			// box.
			if (value == (-32768)) // set to -32768 means unused
			{
				btnEnable.IsChecked = false;
				this.value.Visibility = Visibility.Hidden;
			}					
			else
			{
				btnEnable.IsChecked = true;
				this.value.Visibility = Visibility.Visible;
				this.value.setValue(value);
			}
		}

		public String InputType
		{
			get
			{
				return value.InputType;
			}
			set
			{
				this.value.InputType = value;
			}
		}

		/// <summary>
		/// Used only in tooltip text, not in the box itself.
		/// </summary>
		public String Unit // unit text which will be attached behind the number
		{
			get;
			set;
		}

		public double SingleStepIncrement
		{
			get
			{
				return value.SingleStepIncrement;
			}
			set
			{
				this.value.SingleStepIncrement = value;
			}
		}
		public double AutoStepIncrement
		{
			get
			{
				return value.AutoStepIncrement;
			}
			set
			{
				this.value.AutoStepIncrement = value;
			}
		}
		/// <summary>
		/// Maps to the number box's Background brush.
		/// </summary>
		public System.Windows.Media.Brush NumberBorder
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
		public System.Windows.Media.Brush NumberBackground
		{
			get
			{
				return value.NumberBackground;
			}
			set
			{
				this.value.NumberBackground = value;
			}
		}

		/// <summary>
		/// Replaces the text of the default field in the tooltip
		/// </summary>
		public string DefaultValueString { get; set; }

		/// <summary>
		/// resource name of the alternative
		/// </summary>
		public string AlternameResourceName { get; set; }

		public InputFloatingNumberAlarmComponent()
		{
			InitializeComponent();
			// Merges the shared resource dictionary only when one has been loaded.
			if (CurrentSensorInterface.dict != null)
				this.Resources.MergedDictionaries.Add(CurrentSensorInterface.dict);
			value.ValueChange += OnValueChange;
			// Placeholder tooltips on the box and the toggle until OnToolTipOpening fills in the
			// real text.
			value.setToolTip(" ", "", "");
			btnEnable.ToolTip=" ";
			AlternameResourceName = "";
			// Null selects the computed default in the tooltip.
			DefaultValueString = null;
			info.Visibility = Visibility.Hidden;
		}
	}
}
