/*
 * Shows one setup-message field as a labelled integer number box that has an enable toggle, and
 * keeps it in step with the Device configuration. The field name can come from XAML through
 * CommunicationNameProperty or be set directly. Setting it copies the field's limits from the
 * SetupMessage definition and subscribes to SystemConfigAvailable. Device values enter through
 * updateValue and setValue. User edits and toggle clicks go out through OnValueChange to
 * Device.setConfigValue and then to ValueChange. A raw value of 0 means inactive: the toggle is
 * unchecked and the box is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Speedsensor.util;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Speedsensor.communication;

namespace Speedsensor.component
{
    /// <summary>
    /// Interaction logic for InputNumberActivateComponent.xaml
    /// </summary>
    public partial class InputNumberActivateComponent : UserControl
    {
        /// <summary>
        /// Registered as an attached property with the default "def". Its change callback copies
        /// each new string into the inputName label.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputNumberActivateComponent), new FrameworkPropertyMetadata("def", OnInputNameChanged));
        public string InputName
        {
            get { return inputName.Content.ToString(); }
            set { inputName.Content = value; }
        }


        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberActivateComponent i = source as InputNumberActivateComponent;
            i.InputName = (String) e.NewValue;
        }

        /// <summary>
        /// The default "def" does not run the callback. Only a value set in XAML or by a binding
        /// reaches the CommunicationName setter through OnCommunicationNameChanged.
        /// </summary>
        public static readonly DependencyProperty CommunicationNameProperty = DependencyProperty.RegisterAttached("CommunicationName", typeof(string), typeof(InputNumberActivateComponent), new FrameworkPropertyMetadata("def", OnCommunicationNameChanged));
        string communicationName;
        /// <summary>
        /// A non-empty name narrows the field's long limits to int for the box and adds a
        /// SystemConfigAvailable handler, one per assignment. Null or "" only stores the name.
        /// </summary>
        public string CommunicationName
        {
            get { return communicationName;  }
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

        private static void OnCommunicationNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberActivateComponent i = source as InputNumberActivateComponent;
            i.CommunicationName = (String) e.NewValue;
        }

        /// <summary>
        /// After this call the control also reloads its value on every SystemConfigChanged.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }
        public InputNumberActivateComponent()
        {
            InitializeComponent();
            if (SpeedsensorInterface.dict != null)
                Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);
            value.ValueChange += OnValueChange;
            // These single-space placeholders make the box, toggle and label tooltips non-null,
            // which WPF needs before it raises ToolTipOpening.
            value.setToolTip(" ", "", "");
            btnEnable.ToolTip = " ";
            lblActivate.ToolTip = " ";
            AlternameResourceName = "";
        }

        /// <summary>
        /// Rebuilds the tooltip on every opening. It reloads the limits, picks a resource key
        /// (AlternameResourceName when set), reads "&lt;key&gt;.info" with TOOLTIP_MISSING as the
        /// fallback, and shares one ToolTip object between the toggle and its label. Nothing
        /// happens without a name.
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
                // For "servo" the displayed limits are halved with integer division before
                // conversion. Limits of 0 and 201 become 0 and 100. The box's own MinValue and
                // MaxValue, set above, stay unhalved.
                if (InputType == "servo")
                {
                    min /= 2;
                    max /= 2;
                    defaultValue /= 2;
                }

                string resourceID = communicationName;
                if (AlternameResourceName != "") resourceID = AlternameResourceName;

                string info = StringResource.getString(resourceID + ".info");
                if (info == "") info = StringResource.getResourceString("TOOLTIP_MISSING");
                string unit = "";
                if ((Unit != null) && (Unit != ""))
                {
                    unit = Unit + " ";
                }

                // The default line shows the TOOLTIP_DEFAULT_ACTION text rather than a number,
                // followed by the range line and the unit.
                value.setToolTip(info, StringResource.getString(resourceID), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + StringResource.getResourceString("TOOLTIP_DEFAULT_ACTION") + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(min) + ".." + number2display(max) + unit);
                ToolTip tt = UITool.createTooltip(info, StringResource.getString(resourceID), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + StringResource.getResourceString("TOOLTIP_DEFAULT_ACTION") + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(min) + ".." + number2display(max) + unit);
    
                btnEnable.ToolTip = tt;
                lblActivate.ToolTip = tt;
            }
        }

        private string number2display(long value)
        {
            // The long is narrowed to int, converted by NumberBox for InputType, and printed
            // without a fixed number of decimals.
            return NumberBox.convertToDisplay((int)value, InputType).ToString();
        }

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        /// <summary>
        /// A null result leaves the control unchanged. A device value of 0 switches the toggle off.
        /// </summary>
        private void internal_updateValue()
        {
            long? value = Device.getInstance().getConfigValue(CommunicationName);
            if (value.HasValue)
            {
                setValue((int)value.Value);
            }

        }
        public void updateValue()
        {
            // From another thread the read is queued with BeginInvoke, so the controls are touched
            // only on their own dispatcher thread.
            if (this.Dispatcher.CheckAccess())
                internal_updateValue();
            else

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                internal_updateValue();
            }));
        }

        public event EventHandler ValueChange;

        /// <summary>
        /// The device is written before listeners are notified. When the toggle is off, 0 is
        /// written.
        /// </summary>
        private void OnValueChange(object sender, EventArgs e)
        {
            if ((CommunicationName != null) && (CommunicationName != ""))
                Device.getInstance().setConfigValue(CommunicationName, getValue());

            if (ValueChange != null)
                ValueChange(this, EventArgs.Empty);
        }

        /// <summary>
        /// The toggle's new state is already applied when this runs. Off stores 0 and hides the
        /// box; on loads the field's configured default. The result is then sent to the device.
        /// </summary>
        private void btnEnableClicked(object sender, RoutedEventArgs e)
        {
            if (!btnEnable.IsChecked.Value)
            {
                setValue(0);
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

        /// <summary>
        /// The toggle, not the box content, decides: when it is off this returns 0.
        /// </summary>
        public int getValue()
        {
            if (!btnEnable.IsChecked.Value)
            {
                return 0;
            }
            else
            {
                return value.getValue();
            }
        }

        public void setValue(int value)
        {

            // Because 0 is the inactive marker, a real value of 0 cannot be shown as active.
            // setValue(0) unchecks the toggle and hides the box without clearing its number. Any
            // other value, for example 40, checks the toggle, shows the box and loads the value.
            if (value == 0)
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

        public String Unit
        {
            get { return value.Unit; }
            set { this.value.Unit = value; }
        }

        /// <summary>
        /// InputType also selects the conversion in number2display and the servo halving in the
        /// tooltip.
        /// </summary>
        public String InputType
        {
            get { return value.InputType; }
            set { this.value.InputType = value; }
        }

        /// <summary>
        /// The step increments here are whole numbers, matching the integer box.
        /// </summary>
        public int SingleStepIncrement
        {
            get { return value.SingleStepIncrement; }
            set { this.value.SingleStepIncrement = value; }
        }

        public int AutoStepIncrement
        {
            get { return value.AutoStepIncrement; }
            set { this.value.AutoStepIncrement = value; }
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
