/*
 * Edits one device setup value through a labelled number box. Setting CommunicationName, usually
 * from XAML through the dependency property callback, loads the field's range from the
 * "SetupMessage" definition and subscribes to configuration availability. Those events call
 * updateValue, which loads the stored value on the UI thread. Edits in the box go through
 * OnValueChange to the device and then to ValueChange listeners, and each tooltip opening rebuilds
 * the text with the default value and range.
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
    public partial class InputNumberComponent : UserControl
    {
        // forwards
        public event EventHandler ValueChange = null;

        public InputNumberComponent()
        {
            InitializeComponent();

            value.ValueChange += OnValueChange;
            // This is a placeholder tooltip; OnToolTipOpening fills in the real one.
            value.setToolTip(" ", "", "");
        }


        /// <summary>
        /// Default "def"; the callback copies new values into the CLR InputName, which writes the
        /// label content.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty =

        DependencyProperty.RegisterAttached(

        "InputName", typeof(string), typeof(InputNumberComponent),

        new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        public string InputName
        {
            get { return inputName.Content.ToString(); }
            set { inputName.Content = value; }
        }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberComponent inputnumbercomponent = (InputNumberComponent)source;

            inputnumbercomponent.InputName = (string)e.NewValue;
        }

        public static readonly DependencyProperty CommunicationNameProperty =

        DependencyProperty.RegisterAttached(

        "CommunicationName", typeof(string), typeof(InputNumberComponent),

        new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnCommunicationNameChanged)));

        private string communicationName = null;

        public string CommunicationName
        {
            set
            {
                communicationName = value;

                // A null or empty name changes nothing; every non-empty assignment sets the range
                // and adds a SystemConfigAvailable handler.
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
            InputNumberComponent inputnumbercomponent = (InputNumberComponent)source;
            inputnumbercomponent.CommunicationName = (string)e.NewValue;
        }

        /// <summary>
        /// Opt-in subscription so that later configuration changes also refresh the box.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (communicationName != null && communicationName != "")
            {
				MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
				MessageFactory.Field fld = msg.getField(communicationName);

				long minValue = fld.getMinValue();
				long maxValue = fld.getMaxValue();
				value.MinValue = (int)minValue;
				value.MaxValue = (int)maxValue;
            
                long dv = ConfigurationDefaultValues.getDefaults()[communicationName];

				// Servo inputs halve the limits and the default with truncating long division,
				// e.g. a default of 301 and a range of 0..255 display as 150 and 0..127.
				if(InputType == "servo")
                {
					minValue = minValue / 2;
					maxValue = maxValue / 2;
                    dv = dv / 2;
				}

				// When AlternameResourceName is set, it replaces the key for the info and title
				// strings; the range and default still come from communicationName.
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
                // The tooltip reads: info text, title, then "default <dv><unit>" and "range
                // <min>..<max><unit>", with each number passed through number2display for
                // InputType.
                value.setToolTip(tooltip, StringResource.getString(resourceName),
                    StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + number2display(dv) + unitstr + "\r" +
                    StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(minValue) + ".." + number2display(maxValue) + unitstr);

            }
        }

        private string number2display(long value)
		{
            // Narrows to int and formats via NumberBox.convertToDisplay for the current InputType.
            return NumberBox.convertToDisplay((int)value, InputType).ToString();
        }

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

		/// <summary>
		/// Runs immediately on the UI thread; from other threads it is queued, so the update lands
		/// after the caller returns.
		/// </summary>
		public void updateValue()
		{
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
            // A null from the device leaves the box unchanged; otherwise the long is narrowed to
            // int.
            long? rawValue = Device.getInstance().getConfigValue(CommunicationName);
            if (rawValue.HasValue)
            {
                int value = (int)rawValue.Value;
                setValue(value);

            }
        }

        private void OnValueChange(object sender, EventArgs e)
        {
            // The device is written first, then ValueChange is raised; without a name, only the
            // event is raised.
            if (CommunicationName != null && CommunicationName != "")
            {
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

        public string Unit
        {
            set { this.value.Unit = value; }
            get { return this.value.Unit; }
        }

        public string InputType
		{
			get { return value.InputType; }
			set { this.value.InputType = value; }
		}

        // 이름 대치하기
        public string AlternameResourceName { get; set; } = "";

    }
}
