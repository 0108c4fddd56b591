/*
 * Binds a captioned number box with an optional unit to the SetupMessage field named by
 * CommunicationName, in the same way as the gear box. Setting the name takes the field's limits
 * and subscribes to configuration availability. User edits go to the device before ValueChange is
 * raised, and device values come back through updateValue on the UI thread. Caption and unit can
 * be set from XAML through ContentTop and ContentLeft. The tooltip shows the info text, default
 * and range with one decimal, each number followed by the unit, using whatever InputType the
 * caller sets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MSBExpert.communication;
using MSBExpert.util;


namespace MSBExpert.component
{

	public partial class InputFloatingNumberComponent : UserControl
	{
		/// <summary>
		/// WPF skips the callback for the "def" default, so the caption label keeps its XAML
		/// content until a value is set.
		/// </summary>
		public static readonly DependencyProperty InputNameProperty =
			DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputFloatingNumberComponent),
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
			InputFloatingNumberComponent ctrl = (InputFloatingNumberComponent)source;
			ctrl.InputName = (string)e.NewValue;
		}

		// Caption and unit set from XAML (ContentTop, ContentLeft; DynamicResources).
		public static readonly DependencyProperty ContentTopProperty =
			DependencyProperty.RegisterAttached("ContentTop", typeof(string), typeof(InputFloatingNumberComponent),
				new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnInputNameChanged)));

		/// <summary>
		/// Just an alias of InputName. ContentTopProperty reuses OnInputNameChanged, so a
		/// ContentTop set in XAML also lands in the caption label.
		/// </summary>
		public string ContentTop
		{
			get { return InputName; }
			set { InputName = value; }
		}

		public static readonly DependencyProperty ContentLeftProperty =
			DependencyProperty.RegisterAttached("ContentLeft", typeof(string), typeof(InputFloatingNumberComponent),
				new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnContentLeftChanged)));

		private static void OnContentLeftChanged(DependencyObject source,
			DependencyPropertyChangedEventArgs e)
		{
			((InputFloatingNumberComponent)source).ContentLeft = (string)e.NewValue;
		}

		public string ContentLeft
		{
			get { return Unit; }
			// Stores the unit for the tooltip and shows it in the unit label.
			set { Unit = value; unit.Content = value; }
		}

		// Width of the caption, i.e. the x position of the info image.
		public double HintX
		{
			get { return inputName.Width; }
			set { inputName.Width = value; }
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
				// A null or empty name leaves the limits unset and subscribes to nothing; edits
				// then only raise ValueChange.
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
				if (AlternameResourceName != "")
				{
					rn = AlternameResourceName;
				}
				string info = StringResource.getString(rn+".info");
				// Missing info text falls back to the generic missing-tooltip string.
				if (info == "")
					info = StringResource.getResourceString("TOOLTIP_MISSING");
				String tempUnit="";
				// The unit follows each number directly, with a trailing space: e.g. "12.0" and
				// unit "V" give "12.0V ".
				if (Unit!=null && Unit!="")
				{
					tempUnit = Unit+" ";
				}
				value.setToolTip(
					info,
					StringResource.getString(rn),
					StringResource.getResourceString("TOOLTIP_DEFAULT")
					+ " " + number2display(defaultValue)+tempUnit + "\r"
					+ StringResource.getResourceString("TOOLTIP_RANGE") + " " 
					+ number2display(minValue) + ".." +number2display(maxValue)+tempUnit
					); 
			}
		}

		/// <summary>
		/// Replaces the tooltip with plain text and clears its title and detail parts.
		/// </summary>
		public void setTooltip(string tt)
		{
			value.setToolTip(tt, "", "");
		}

		public string number2display(long value)    // (see http://msdn.microsoft.com/en-us/library/system.double.tostring)
		{
			// Uses one decimal, where the gear box uses two; the raw value is converted according
			// to InputType first.
			return FloatingNumberBox.convertToDisplay(value, InputType).ToString("0.0");
		}


		void OnInfoPressed(object sender, MouseButtonEventArgs e)
		{
			if (value.ToolTip == null || !(value.ToolTip is System.Windows.Controls.ToolTip))
				OnToolTipOpening(null, null);
			value.getToolTip().IsOpen = true;

			// Focusing the info image lets its LostFocus close the tooltip. The handler removes
			// itself, so repeated presses don't stack handlers.
			info.Focusable = true;
			info.Focus();
			info.LostFocus += OnInfoFocusLost;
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
			// Null means the device has no value yet, so the box keeps its current value.
			if (val != null)
				setValue(((int)(long)val));
		}

		public void updateValue()
		{
			// On the UI thread it updates at once; otherwise it queues the update there, so it can
			// be called from any thread.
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
				// Writes to the device first and notifies listeners second; the device write
				// happens only for boxes bound to a field.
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

		/// <summary>
		/// Plain storage: setting Unit directly changes only the tooltip suffix, while ContentLeft
		/// also updates the unit label.
		/// </summary>
		public String Unit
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

		public InputFloatingNumberComponent()
		{
			InitializeComponent();
			value.ValueChange += OnValueChange;
			// Unlike the gear box, InputType is not set here and is left to XAML or the caller.
			value.setToolTip(" ", "", "");
			AlternameResourceName = "";
			info.Visibility = Visibility.Hidden;
		}
	}
}
