/*
 * Shows one setup-message field as a labelled floating-point number box that has an on/off toggle,
 * and keeps it in step with the Device configuration. Setting CommunicationName loads the field's
 * limits from the SetupMessage definition and subscribes to SystemConfigAvailable. Device values
 * then come in through updateValue and setValue. User edits go out through OnValueChange to
 * Device.setConfigValue and then to the ValueChange event. A raw value of -32768 means the alarm
 * is off: the toggle is unchecked and the box is hidden. Tooltip text is built only when a tooltip
 * opens or the info element is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Speedsensor.util;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Speedsensor.communication;


namespace Speedsensor.component
{
    /// <summary>
    /// Interaction logic for InputFloatingNumberAlarmComponent.xaml
    /// </summary>
    public partial class InputFloatingNumberAlarmComponent : UserControl
    {
        /// <summary>
        /// Registered as an attached property whose default is "def". Its change callback copies
        /// each new string into the inputName label, so XAML settings and bindings reach the label
        /// through OnInputNameChanged.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputFloatingNumberAlarmComponent), new FrameworkPropertyMetadata("def", OnInputNameChanged));
        /// <summary>
        /// The wrapper reads and writes the label content directly, not the dependency property, so
        /// setting it in code leaves InputNameProperty unchanged.
        /// </summary>
        public string InputName
        {
            get { return inputName.Content.ToString(); }
            set { inputName.Content = value; }
        }


        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputFloatingNumberAlarmComponent i = source as InputFloatingNumberAlarmComponent;
            i.InputName = (String) e.NewValue;
        }

        string communicationName;
        /// <summary>
        /// A non-empty name narrows the field's long limits to int, copies them into the number
        /// box, and adds a SystemConfigAvailable handler. Each such assignment adds one more
        /// handler. Null or "" only stores the name.
        /// </summary>
        public string CommunicationName
        {
            get { return communicationName; }
            set {
                communicationName = value;
                if ((communicationName != null) && (communicationName != ""))
                {
                    MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
                    MessageFactory.Field field = msg.getField(communicationName);
                    long min = field.getMinValue();
                    long max = field.getMaxValue();

                    this.value.MinValue = (int)min;
                    this.value.MaxValue = (int)max;

                    Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }

        /// <summary>
        /// After this call the control also reloads its value on every SystemConfigChanged, not
        /// only when configuration becomes available.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }
        public InputFloatingNumberAlarmComponent()
        {
            InitializeComponent();
            if (SpeedsensorInterface.dict != null)
                Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);
            value.ValueChange += OnValueChange;
            // These single-space placeholders give the box, toggle and label a non-null tooltip,
            // which WPF needs before it raises ToolTipOpening, where the real text is put in.
            value.setToolTip(" ", "", "");
            btnEnable.ToolTip = " ";
            lblActivate.ToolTip = " ";
            // While this is empty, resource keys are taken from CommunicationName.
            AlternameResourceName = "";
            info.Visibility = Visibility.Hidden;
            
        }

        /// <summary>
        /// Rebuilds the tooltip on every opening. It reloads the limits, uses AlternameResourceName
        /// as the resource key when set and the communication name otherwise, and reads the
        /// "&lt;key&gt;.info" text, falling back to TOOLTIP_MISSING. The same text goes to the
        /// number box and, as one shared ToolTip object, to the toggle and its label. Nothing
        /// happens until a name is set.
        /// </summary>
        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if ((communicationName != null) && (communicationName != ""))
            {
                MessageFactory.Message msg = MessageFactory.getInstance().getMessage("SetupMessage");
                MessageFactory.Field field = msg.getField(communicationName);
                long min = field.getMinValue();
                long max = field.getMaxValue();

                value.MinValue = (int)min;
                value.MaxValue = (int)max;
                // A name missing from the defaults table falls back to 0 here.
                var defaults = ConfigurationDefaultValues.getDefaults();
                long defaultValue = defaults.ContainsKey(communicationName) ? defaults[communicationName] : 0;
                string resourceID = communicationName;
                if (AlternameResourceName != "") resourceID = AlternameResourceName;

                string info = StringResource.getString(resourceID + ".info");
                if (info == "") info = StringResource.getResourceString("TOOLTIP_MISSING");

                string unit = "";
                if ((Unit != null) && (Unit != ""))
                {
                    unit = Unit + " ";
                }

                // The default line shows the TOOLTIP_DEFAULT_ALARM text, not a number. If the
                // limits convert to 0 and 25, the range reads "0.0..25.0", followed by the unit
                // and a space.
                value.setToolTip(info, StringResource.getString(resourceID), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + StringResource.getResourceString("TOOLTIP_DEFAULT_ALARM") + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(min) + ".." + number2display(max) + unit);

                ToolTip tt = UITool.createTooltip(info, StringResource.getString(resourceID),
                    StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + StringResource.getResourceString("TOOLTIP_DEFAULT_ALARM") + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(min) + ".." + number2display(max) + unit);
                btnEnable.ToolTip = tt;
                lblActivate.ToolTip = tt;
            }
        }

        /// <summary>
        /// Converts a raw value to display units for InputType with FloatingNumberBox and keeps one
        /// decimal, so a converted 2 prints as "2.0" and 12.34 prints as "12.3".
        /// </summary>
        private string number2display(long value)
        {
            return FloatingNumberBox.convertToDisplay(value, InputType).ToString("0.0");
        }

        /// <summary>
        /// If the box has no ToolTip object yet, the text is built first. The tooltip is then
        /// opened, and focus moves to the info element so that losing focus closes it again.
        /// </summary>
        private void OnInfoPressed(object sender, MouseButtonEventArgs e)
        {
            if (value.ToolTip == null || !(value.ToolTip is ToolTip))
                OnToolTipOpening(null, null);

            value.getToolTip().IsOpen = true;
            info.Focusable = true;
            info.Focus();
            info.LostFocus += OnInfoFocusLost;
        }

        private void OnInfoFocusLost(object sender, EventArgs e)
        {
            value.getToolTip().IsOpen = false;
           // The handler removes itself, so each press-and-blur cycle adds and removes exactly one
           // subscription.
           info.LostFocus -= OnInfoFocusLost;
        }



        public event EventHandler ValueChange;

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
             updateValue();
        }

        private void internal_updateValue()
        {
            // A null result leaves the control unchanged. The long is narrowed to int, so -32768
            // from the device switches the alarm off.
            long? value = Device.getInstance().getConfigValue(CommunicationName);
            if (value.HasValue)
            {
                setValue((int)value.Value);
            }

        }
        public void updateValue()
        {
            // Controls are touched only on their own dispatcher thread. From any other thread the
            // read is queued with BeginInvoke, so the value may not yet be updated when this
            // returns.
            if (this.Dispatcher.CheckAccess())
                internal_updateValue();
            else
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    internal_updateValue();
                }));
        }



        /// <summary>
        /// The value is written to the device before listeners are told. With no communication
        /// name, only the event fires.
        /// </summary>
        private void OnValueChange(object sender, EventArgs e)
        {
            if ((CommunicationName != null) && (CommunicationName != ""))
                Device.getInstance().setConfigValue(CommunicationName, getValue());

            if (ValueChange != null)
                ValueChange(this, EventArgs.Empty);
        }

        /// <summary>
        /// The toggle's new state has already been applied when this runs. Off stores -32768; on
        /// loads the field's configured default. The result is then sent to the device.
        /// </summary>
        private void btnEnableClicked(object sender, RoutedEventArgs e)
        {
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
            OnValueChange(this, EventArgs.Empty);
        }

        public int getValue()
        {
            // The toggle, not the box, decides: when it is off this returns -32768, whatever
            // number the box holds.
            if (!btnEnable.IsChecked.Value)
            {
                return -32768;
            }
            else
            {
                return value.getValue();
            }
        }

        public void setValue(int value)
        {

            // The -32768 marker unchecks the toggle and only hides the box, so the box keeps its
            // last number. Any other value, for example 120, checks the toggle, shows the box and
            // loads 120 as the raw value.
            if (value == -32768)
            {
                btnEnable.IsChecked = false;
                this.value.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                btnEnable.IsChecked = true;
                this.value.Visibility = System.Windows.Visibility.Visible;
                this.value.setValue(value);
            }
        }


        /// <summary>
        /// These properties pass straight through to the inner box. InputType also selects the
        /// conversion that number2display uses.
        /// </summary>
        public String InputType
        {
            get { return this.value.InputType; }
            set { this.value.InputType = value; }
        }

        public String Unit
        {
            get { return value.Unit; }
            set { this.value.Unit = value; }
        }

        public double SingleStepIncrement
        {
            get { return value.SingleStepIncrement; }
            set { this.value.SingleStepIncrement = value; }
        }

        public double AutoStepIncrement
        {
            get { return value.AutoStepIncrement; }
            set { this.value.AutoStepIncrement = value; }
        }

        public Brush NumberBorder
        {
            // NumberBorder is stored as the box's Background brush.
            get { return value.Background; }
            set { this.value.Background = value; }
        }

        public Brush NumberBackground
        {
            get { return value.NumberBackground; }
            set { this.value.NumberBackground = value; }
        }

        /// <summary>
        /// When non-empty, this key replaces CommunicationName when tooltip resource strings are
        /// looked up.
        /// </summary>
        public string AlternameResourceName
        {
            get;
            set;
        }
    }
}
