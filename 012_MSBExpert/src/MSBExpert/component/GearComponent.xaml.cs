/*
 * Binds a labelled number box to the SetupMessage field named by CommunicationName. Setting that
 * name copies the field's limits onto the box and subscribes to the device's
 * configuration-available event, whose handler loads the device's value. A user edit writes the
 * value back through Device.setConfigValue and then raises ValueChange. The tooltip is built when
 * it opens or when the info image is pressed. It combines the field's info text, its default and
 * its range, all shown through the gear display conversion with two decimals.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MSBExpert.communication;
using MSBExpert.util;

namespace MSBExpert.component
{
	public partial class GearComponent : UserControl
	{
		/// <summary>
		/// Lets XAML set the caption. The callback copies each new value onto the inputName label,
		/// but WPF does not call it for the "def" default.
		/// </summary>
		public static readonly DependencyProperty InputNameProperty =
		DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(GearComponent),
			new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));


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
			GearComponent ctrl = (GearComponent)source;
			ctrl.InputName = (string)e.NewValue;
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
				// A null or empty name leaves the limits unset and subscribes to nothing. Edits
				// then skip the device and only raise ValueChange.
				if (communicationName != null && communicationName != "")
				{
					MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
					MessageFactory.Field field = msg.getField(communicationName);
					long minValue = field.getMinValue();
					long maxValue = field.getMaxValue();
					this.value.MinValue = (int) minValue;
					this.value.MaxValue = (int) maxValue;

					Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
				}
			}
		}

		public void registerValueChange()
		{
			// Opt-in for later changes as well; the CommunicationName setter subscribes only to
			// the availability event.
			Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
		}

		void OnToolTipOpening(object sender, ToolTipEventArgs e)
		{
			if (communicationName!=null && communicationName!="")
			{
				MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
				MessageFactory.Field field = msg.getField(communicationName);
				long minValue = field.getMinValue();
				long maxValue = field.getMaxValue();
				value.MinValue = (int) minValue;
				value.MaxValue = (int) maxValue;

				// Throws KeyNotFoundException if the field has no factory default.
				long defaultValue = ConfigurationDefaultValues.getDefaults()[communicationName];
				String rn = communicationName;
				// A non-empty alternative name replaces the field name for the title and .info
				// lookups.
				if (AlternameResourceName != "")
				{
					rn = AlternameResourceName;
				}
				string info = StringResource.getString(rn + ".info");
				// An empty info string falls back to the generic missing-tooltip text.
				if (info == "")
					info = StringResource.getResourceString("TOOLTIP_MISSING");
				value.setToolTip(
					info,
					StringResource.getString(rn),
					StringResource.getResourceString("TOOLTIP_DEFAULT")
					+ " " + number2display(defaultValue) + "\r"
					+ StringResource.getResourceString("TOOLTIP_RANGE") + " " 
					+ number2display(minValue) + ".." +number2display(maxValue)
					); 
			}
		}
		private string number2display(long voltage)
		{
			return FloatingNumberBox.convertToDisplay(voltage, 
				InputType).ToString("0.00");
		}

		void OnInfoPressed(object sender, MouseButtonEventArgs e)
		{
			// Builds the tooltip first when the box has no ToolTip object yet.
			if (value.ToolTip == null || !(value.ToolTip is System.Windows.Controls.ToolTip))
				OnToolTipOpening(null, null);
			value.getToolTip().IsOpen = true;

			// Focus moves to the info image so that the tooltip closes when focus leaves it. The
			// handler removes itself, so each press adds exactly one.
			info.Focusable = true;
			info.Focus();
			info.LostFocus+= OnInfoFocusLost;
		}
		void OnInfoFocusLost(object sender, EventArgs e)
		{
			value.getToolTip().IsOpen = false;
			info.LostFocus -= OnInfoFocusLost;
		}

		// Some did in the device change the sensor configuration
		// Update the control
		void OnSystemConfiguration(object sender, EventArgs e)
		{
			updateValue();
		}

		void internal_updateValue()
		{
			long? val = Device.getInstance().getConfigValue(CommunicationName);
			// Null means the device holds no value for this field yet, and the box keeps its
			// current value.
			if (val != null)
				setValue(((int)(long)val));
		}

		public void updateValue()
		{
			// Can be called from any thread: on the UI thread it updates at once, and off it the
			// update is queued with BeginInvoke.
			if (this.Dispatcher.CheckAccess())
				internal_updateValue();
			else
				this.Dispatcher.BeginInvoke(new Action(delegate()
					{
						internal_updateValue();
					}));
		}

		public event EventHandler ValueChange;

		void OnValueChange(object sender, EventArgs e)
		{
			if (CommunicationName != null && CommunicationName != "")
			{
				// The device is updated before listeners hear of the change.
				Device.getInstance().setConfigValue(CommunicationName, getValue());
			}
			if (ValueChange != null)
				ValueChange(this, EventArgs.Empty);

		}
		public int getValue()
		{
			return value.getValue();
		}
		public void setValue(int value)
		{
			this.value.setValue(value);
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
		/// resource name of the alternative
		/// </summary>
		public string AlternameResourceName { get; set; }

		public GearComponent()
		{
			InitializeComponent();
			value.ValueChange += OnValueChange;
			// Fixed here, so every gear box and its tooltip use the gear display conversion.
			value.InputType = "gear";
			value.setToolTip(" ", "", "");
			AlternameResourceName = "";
			info.Visibility = Visibility.Hidden;
		}
	}
}
