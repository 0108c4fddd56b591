/*
 * Shows one setup-message field as a labelled floating-point number box that is always active, and
 * keeps it in step with the Device configuration. Setting CommunicationName copies the field's
 * limits from the SetupMessage definition and subscribes to SystemConfigAvailable. Device values
 * reach the box through updateValue. User edits are written back through OnValueChange and then
 * re-raised as ValueChange. The tooltip lists the field's configured default and range, and it is
 * built only when it opens or when the info element is pressed.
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
    /// Interaction logic for InputFloatingNumberComponent.xaml
    /// </summary>
    public partial class InputFloatingNumberComponent : UserControl
    {
        // Using a DependencyProperty as the backing store for InputName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputFloatingNumberComponent), new FrameworkPropertyMetadata("def", OnInputNameChanged));
        /// <summary>
        /// The wrapper reads and writes the label content directly, so setting it in code does not
        /// change InputNameProperty.
        /// </summary>
        public string InputName
        {
            get { return inputName.Content.ToString(); }
            set { inputName.Content = value; }
        }


        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputFloatingNumberComponent i = source as InputFloatingNumberComponent;
            i.InputName = (String)e.NewValue;
        }

        string communicationName;
        /// <summary>
        /// A non-empty name narrows the field's long limits to int for the box and adds a
        /// SystemConfigAvailable handler, one per assignment. Null or "" only stores the name.
        /// </summary>
        public string CommunicationName
        {
            get 
            { 
                return communicationName; 
            }
            set
            {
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
        /// After this call, every SystemConfigChanged also reloads the value.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        public InputFloatingNumberComponent()
        {
            InitializeComponent();
            value.ValueChange += OnValueChange;
            // The single-space placeholder makes the tooltip non-null, which WPF needs before it
            // raises ToolTipOpening.
            value.setToolTip(" ", "", "");
            AlternameResourceName = "";
            info.Visibility = Visibility.Hidden;
            
        }

        /// <summary>
        /// The resource key is AlternameResourceName when non-empty and the communication name
        /// otherwise. The info text comes from "&lt;key&gt;.info", with TOOLTIP_MISSING as the
        /// fallback. The limits are reloaded each time.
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
                // Unlike the alarm and activate variants, this line indexes the defaults table
                // directly, with no ContainsKey check.
                long defaultValue = ConfigurationDefaultValues.getDefaults()[communicationName];
                string resourceID = communicationName;
                if (AlternameResourceName != "") resourceID = AlternameResourceName;

                string info = StringResource.getString(resourceID + ".info");
                if (info == "") info = StringResource.getResourceString("TOOLTIP_MISSING");

                string unit = "";
                if ((Unit != null) && (Unit != ""))
                {
                    unit = Unit + " ";
                }

                // The default and range are both converted with number2display. For example, a
                // default that converts to 5 and limits that convert to 0 and 25 read "5.0" and
                // "0.0..25.0", each followed by the unit and a space.
                value.setToolTip(info, StringResource.getString(resourceID), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + number2display(defaultValue) + unit + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(min) + ".." + number2display(max) + unit);
            }
        }

        private string number2display(long value)
        {
            // Converts a raw value to display units for InputType and keeps one decimal.
            return FloatingNumberBox.convertToDisplay(value, InputType).ToString("0.0");
        }

        /// <summary>
        /// If the box has no ToolTip object yet, its text is built first. The tooltip is then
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
            // The handler removes itself, so each press-and-blur cycle adds and removes exactly
            // one subscription.
            info.LostFocus -= OnInfoFocusLost;
        }

        public event EventHandler ValueChange;

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            // A null result means the device holds no value for this name, and the box is left as
            // it is. Otherwise the long is narrowed to int.
            long? value = Device.getInstance().getConfigValue(CommunicationName);
            if (value.HasValue)
            {
                setValue((int)value.Value);
            }

        }
        public void updateValue()
        {
            // From a thread other than the control's, the read is queued with BeginInvoke and runs
            // later on the dispatcher thread.
            if (this.Dispatcher.CheckAccess())
                internal_updateValue();
            else

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                internal_updateValue();
            }));
        }


        
        /// <summary>
        /// The device is updated before ValueChange subscribers run, so they see the stored value.
        /// Without a communication name only the event fires.
        /// </summary>
        private void OnValueChange(object sender, EventArgs e)
        {
            if ((CommunicationName != null) && (CommunicationName != ""))
                Device.getInstance().setConfigValue(CommunicationName, getValue());

            if (ValueChange != null)
                ValueChange(this, EventArgs.Empty);
        }

        /// <summary>
        /// There is no off state here, so values pass straight through in raw units.
        /// </summary>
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
            get { return value.InputType; }
            set { this.value.InputType = value; }
        }

        public String Unit
        {
            get { return value.Unit; }
            set { this.value.Unit = value; }
        }

        /// <summary>
        /// EditWidth sets the width of the inner box only, not of the whole control.
        /// </summary>
        public double EditWidth
        {
            get { return value.Width; }
            set { this.value.Width = value; }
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
            get { return value.Background; }
            set { this.value.Background = value; }
        }

        public Brush NumberBackground
        {
            get { return value.NumberBackground; }
            set { this.value.NumberBackground = value; }
        }

        public string AlternameResourceName
        {
            get;
            set;
        }
    }
}
