/*
 * Edits one device setup value as a number with an on/off switch. When the switch is off, the
 * value is the sentinel -32768 and the number box is hidden; when it is on, the box's number is
 * used. Setting CommunicationName reads the field's range from the "SetupMessage" definition and
 * subscribes to device configuration events, which call updateValue to load the stored value
 * through setValue. User edits, from the box or the switch, go through OnValueChange, which writes
 * getValue() to the device and then raises ValueChange.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Speedsensor.communication;
using Speedsensor.util;

namespace Speedsensor.component
{
    /// <summary>
    /// Interaction logic for InputNumberComponent.xaml
    /// </summary>
    public partial class InputNumberAlarmComponent : UserControl
    {
        // forwards
        public event EventHandler ValueChange = null;

        public InputNumberAlarmComponent()
        {
            InitializeComponent();

            // The shared dictionary is merged only when SpeedsensorInterface holds one; otherwise
            // the control keeps just its own XAML resources.
            if (SpeedsensorInterface.dict != null)
            {
                Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);
            }

            value.ValueChange += OnValueChange;
            // These are placeholder tooltips; the real text is built in OnToolTipOpening each time
            // a tooltip opens.
            value.setToolTip(" ", "", "");

            btnEnable.ToolTip = " ";
            lblActivate.ToolTip = " ";
        }


        /// <summary>
        /// Registered with default "def"; the callback copies each new value into the CLR
        /// InputName, which writes the label. Assigning InputName in code updates only the label,
        /// not this property.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty =

        DependencyProperty.RegisterAttached(

        "InputName", typeof(string), typeof(InputNumberAlarmComponent),

        new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        public string InputName
        {
            get { return inputName.Content.ToString(); }
            set { inputName.Content = value; }
        }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberAlarmComponent component = (InputNumberAlarmComponent)source;

            component.InputName = (string)e.NewValue;
        }

        /// <summary>
        /// Setting this in XAML runs OnCommunicationNameChanged, which goes through the CLR setter
        /// below with its range and event setup.
        /// </summary>
        public static readonly DependencyProperty CommunicationNameProperty =

        DependencyProperty.RegisterAttached(

        "CommunicationName", typeof(string), typeof(InputNumberAlarmComponent),

        new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnCommunicationNameChanged)));

        private string communicationName = null;

        public string CommunicationName
        {
            set
            {
                communicationName = value;

                // A null or empty name leaves the range and subscriptions untouched; each
                // non-empty assignment sets the box range and adds one more SystemConfigAvailable
                // handler.
                if (communicationName != null && communicationName != "")
                {
					MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
					MessageFactory.Field fld = msg.getField(communicationName);

					long minValue = fld.getMinValue();
					long maxValue = fld.getMaxValue();

					this.value.MinValue = (int)minValue;
					this.value.MaxValue = (int)maxValue;

					Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
				}
			}
			get
			{
				return communicationName;
			}
        }

        private static void OnCommunicationNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberAlarmComponent component = (InputNumberAlarmComponent)source;
            component.CommunicationName = (string)e.NewValue;
        }

        /// <summary>
        /// Opt-in: once called, the control also refreshes on later configuration changes, not just
        /// when the configuration first becomes available.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // The range is read again on each opening, so the box limits follow the current
            // message definition.
            if (communicationName != null && communicationName != "")
            {
				MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
				MessageFactory.Field fld = msg.getField(communicationName);

				long minValue = fld.getMinValue();
				long maxValue = fld.getMaxValue();
				value.MinValue = (int)minValue;
				value.MaxValue = (int)maxValue;

                // A name missing from the defaults table falls back to 0 here.
                var defaults = ConfigurationDefaultValues.getDefaults();
                var dv = defaults.ContainsKey(communicationName) ? defaults[communicationName] : 0;

				// Servo inputs show halved limits using long division that truncates toward zero,
				// e.g. a range of -101..255 is shown as -50..127 before number2display formats it.
				if(InputType == "servo")
                {
					minValue = minValue / 2;
					maxValue = maxValue / 2;
                    dv = dv / 2;
				}

				// When AlternameResourceName is non-empty, it replaces the key for both the
				// description ("<name>.info") and the title lookups.
				string resourceName = communicationName;
				if (AlternameResourceName != "")
				{
					resourceName = AlternameResourceName;
				}
				string tooltip = StringResource.getString(resourceName + ".info" );
				if (tooltip == "")
				{
					tooltip = StringResource.getResourceString("TOOLTIP_MISSING");
				}

				string unitstr = "";
				if(Unit != null && Unit != "")
				{
					unitstr = Unit + " ";
				}

				// The same text (info, title, default line, range line) goes to the number box
				// and, as one ToolTip object, to both the switch and its label.
				value.setToolTip(tooltip, StringResource.getString(resourceName), 
					StringResource.getResourceString("TOOLTIP_DEFAULT")+" "+StringResource.getResourceString("TOOLTIP_DEFAULT_ALARM")+"\r"+
					StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(minValue) + ".." + number2display(maxValue) + unitstr);

                    ToolTip tt = UITool.createTooltip(tooltip, StringResource.getString(resourceName),
						StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + StringResource.getResourceString("TOOLTIP_DEFAULT_ALARM") + "\r" +
						StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(minValue) + ".." + number2display(maxValue) + unitstr);
                    btnEnable.ToolTip = tt;

					lblActivate.ToolTip = tt;
			}

           }
        /// <summary>
        /// Narrows to int and formats through NumberBox.convertToDisplay for the current InputType.
        /// </summary>
        private string number2display(long value)
		{
			return NumberBox.convertToDisplay((int)value, InputType).ToString();
		}

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

		public void updateValue()
		{
			// On the UI thread the update runs at once; from other threads it is queued with
			// BeginInvoke, so the caller returns before the control changes.
			if (Dispatcher.CheckAccess())
			{
				internal_updateValue();
			}
			else
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					internal_updateValue();

				}));
			}
		}

        private void internal_updateValue()
        {
            // A null from the device leaves the control as it is; otherwise the long is narrowed
            // to int, and -32768 switches the control off.
            long? rawValue = Device.getInstance().getConfigValue(CommunicationName);
            if (rawValue.HasValue)
            {
                int value = (int)rawValue.Value;
                setValue(value);
            }
        }
        private void OnValueChange(object sender, EventArgs e)
        {

            // The device write comes first, then ValueChange listeners are told; with no name,
            // only the event is raised.
            if (CommunicationName != null && CommunicationName != "")
            {

                Device.getInstance().setConfigValue(CommunicationName, getValue());
            }

            if (ValueChange != null)
                ValueChange(this, EventArgs.Empty);
        }

        private void btnEnableClicked(object sender, RoutedEventArgs e)
        {
            // IsChecked has already toggled when this runs. Unchecked stores the sentinel; checked
            // restores the table default for this name, and any exception from that lookup is
            // swallowed, leaving the box's old number.
            if (!btnEnable.IsChecked.Value)
            {
                setValue(-32768);
            }
            else
            {
                try
                {
                    setValue((int)ConfigurationDefaultValues.getDefaults()[communicationName]);
                }
                catch
                { 
                }
            }

            // Called directly so a switch change reaches the device and ValueChange listeners the
            // same way a typed edit does.
            OnValueChange(this, EventArgs.Empty);
        }

        public int getValue()
        {
            // An unchecked switch takes priority over whatever number the hidden box still holds.
            if (!btnEnable.IsChecked.Value)
            {
                return -32768;
            }

            return value.getValue();
        }

        public void setValue(int value)
        {
            // The sentinel only turns the switch off and hides the box; the box's own number is
            // left as it was.
            if (value == -32768)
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

        public string Unit { 
			set { this.value.Unit = value; } 
			get { return this.value.Unit; } 
		}
        public string InputType 
		{ 
			get { return value.InputType; }
			set { this.value.InputType = value; } 
		}

		public int SingleStepIncrement
		{
			set { this.value.SingleStepIncrement = value; }
			get { return this.value.SingleStepIncrement; }
		}
		public int AutoStepIncrement
		{
			set { this.value.AutoStepIncrement = value; }
			get { return this.value.AutoStepIncrement; }
		}
		// 이름 대치하기
		public string AlternameResourceName { get; set; } = "";
	}
}
