/*
 * Pairs two number boxes under one label and binds each to a named field of the device's
 * Configuration message. Setting CommunicationName1 or CommunicationName2 copies that field's min
 * and max into its box and subscribes to SystemConfigAvailable; registerValueChange also
 * subscribes to SystemConfigChanged. Either event pulls both current values from the device and
 * applies them on the UI thread. Edits flow the other way: a change in either box writes that
 * box's value to the device, then the component raises its own ValueChange. Tooltip text with
 * description, default and range is built from string resources, and with touch input the info
 * icons open it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.component
{
    public partial class DualInputNumberComponent
    {
        /// <summary>
        /// Key of the Configuration field bound to value1; null or empty skips range setup, device
        /// writes and tooltip building for that box.
        /// </summary>
        private string communicationName1;
        private string communicationName2;

        public DualInputNumberComponent()
        {
            InitializeComponent();
            // Error icon starts hidden; callers show it through ErrorIconVisible and give it text
            // with setErrorIconTooltip.
            ErrorIconVisible = Visibility.Hidden;
            value1.ValueChange += OnValueChange1;
            value2.ValueChange += OnValueChange2;
            // Placeholder tooltips; the real text is built by OnToolTipOpening1 and
            // OnToolTipOpening2.
            value1.setToolTip(" ", "", "");
            value2.setToolTip(" ", "", "");
            // Empty means each box uses its own communication name as the resource key for its
            // tooltip text.
            AlternameResourceName = "";
            // Without touch input the info icons are collapsed; with it, pressing them opens the
            // tooltips through OnInfoPressed1 and OnInfoPressed2.
            if (!IxridorInterface.touchInput)
            {
                info1.Visibility = Visibility.Collapsed;
                info2.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Default is "def"; the change callback copies each new value into the label, so values
        /// set in XAML reach InputName.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty =
            DependencyProperty.RegisterAttached("InputName", typeof (string), typeof (DualInputNumberComponent),
                new FrameworkPropertyMetadata("def", OnInputNameChanged));

        public string InputName
        {
            set { inputName.Content        = value; }
            get { return inputName.Content.ToString(); }
        }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((DualInputNumberComponent)source).InputName = (string) e.NewValue;
        }

        public string CommunicationName1
        {
            get { return communicationName1; }
            set
            {
                communicationName1 = value;
                // The Configuration field definition supplies the range, and its long limits are
                // cast to int for the box. Subscribing here fills the box as soon as the device
                // reports its configuration.
                if (communicationName1 != null && communicationName1 != "")
                {
                    MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName1);
                    long min = field.getMinValue();
                    long max = field.getMaxValue();
                    value1.MinValue = (int)min;
                    value1.MaxValue = (int)max;
                    IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }

        public string CommunicationName2
        {
            get { return communicationName2; }
            set
            {
                communicationName2 = value;
                if (communicationName2 != null && communicationName2 != "")
                {
                    MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName2);
                    long min = field.getMinValue();
                    long max = field.getMaxValue();
                    value2.MinValue = (int)min;
                    value2.MaxValue = (int)max;
                    IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }

        /// <summary>
        /// Adds a refresh on later configuration changes, on top of the SystemConfigAvailable
        /// subscription made by the name setters.
        /// </summary>
        public void registerValueChange()
        {
            IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        private void OnToolTipOpening1(object sender, ToolTipEventArgs e)
        {
            if (communicationName1 != null && communicationName1 != "")
            {
                MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName1);
                long min = field.getMinValue();
                long max = field.getMaxValue();
                // The range is reapplied to the box at full scale; only the numbers shown in the
                // tooltip are halved below.
                value1.MinValue = (int)min;
                value1.MaxValue = (int)max;

                long def = ConfigurationDefaultValues.getDefaults()[communicationName1];

                // Servo inputs display half the stored values with truncating long division, e.g.
                // min 0, max 2001 and default 1001 display as 0..1000 with default 500.
                if (InputType1 == "servo")
                {
                    min /= 2;
                    max /= 2;
                    def /= 2;
                }
                string name = communicationName1;
                // A non-empty alternate resource name replaces the communication name as the key
                // for both the title and the .info description.
                if (AlternameResourceName != "")
                {
                    name = AlternameResourceName;
                }
                string description = StringResource.getString(name + ".info");
                // An empty lookup falls back to the generic missing-tooltip text.
                if (description == "")
                {
                    description = StringResource.getResourceString("TOOLTIP_MISSING");
                }
                // The unit gets a trailing space, so default 500 with unit ms reads "500ms ", and
                // the range line ends the same way.
                string unit = "";
                if (Unit1 != null && Unit1 !="")
                {
                    unit = Unit1 + " ";
                }
                // Arguments are the description, the title and a two-line block: the default
                // value, a carriage return, then the range as min..max.
                value1.setToolTip(description, 
                    StringResource.getString(name),
                    StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + def + unit + "\r" + 
                    StringResource.getResourceString("TOOLTIP_RANGE") + " " + min + ".." + max + unit);
            }
        }

        private void OnInfoPressed1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Builds the tooltip first if there is none yet; OnToolTipOpening1 ignores its
            // arguments, so a null sender and null args are fine.
            if (value1.ToolTip == null || !(value1.ToolTip is ToolTip))
            {
                OnToolTipOpening1(null, null);
            }
            value1.getToolTip().IsOpen = true;
            // The info icon takes focus so that losing it later closes the tooltip.
            info1.Focusable            = true;
            info1.Focus();
            // The handler is added on each press and removes itself in OnInfoFocusLost1, so each
            // open is paired with one close.
            info1.LostFocus           += OnInfoFocusLost1;
        }

        private void OnInfoFocusLost1(object sender, EventArgs e)
        {
            value1.getToolTip().IsOpen = false;
            info1.LostFocus           -= OnInfoFocusLost1;
        }

        /// <summary>
        /// Same steps as OnToolTipOpening1 for the second box, using InputType2 and Unit2 but the
        /// shared AlternameResourceName.
        /// </summary>
        private void OnToolTipOpening2(object sender, ToolTipEventArgs e)
        {
            if (communicationName2 != null && communicationName2 != "")
            {
                MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName2);
                long min = field.getMinValue();
                long max = field.getMaxValue();
                value2.MinValue = (int)min;
                value2.MaxValue = (int)max;

                long def = ConfigurationDefaultValues.getDefaults()[communicationName2];

                if (InputType2 == "servo")
                {
                    min /= 2;
                    max /= 2;
                    def /= 2;
                }

                string name = communicationName2;
                if (AlternameResourceName != "")
                {
                    name = AlternameResourceName;
                }
                string description = StringResource.getString(name + ".info");
                if (description == "")
                {
                    description = StringResource.getResourceString("TOOLTIP_MISSING");
                }
                string unit = "";
                if (Unit2 != null && Unit2 != "")
                {
                    unit = Unit2 + " ";
                }
                value2.setToolTip(description, 
                    StringResource.getString(name),
                    StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + def + unit + "\r" + 
                    StringResource.getResourceString("TOOLTIP_RANGE") + " " + min + ".." + max + unit);
            }
        }

        /// <summary>
        /// Mirrors OnInfoPressed1 for the second box and its info2 icon.
        /// </summary>
        private void OnInfoPressed2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (value2.ToolTip == null || !(value2.ToolTip is ToolTip))
            {
                OnToolTipOpening2(null, null);
            }
            value2.getToolTip().IsOpen = true;
            info2.Focusable            = true;
            info2.Focus();
            info2.LostFocus           += OnInfoFocusLost2;
        }

        private void OnInfoFocusLost2(object sender, EventArgs e)
        {
            value2.getToolTip().IsOpen = false;
            info2.LostFocus           -= OnInfoFocusLost2;
        }

        /// <summary>
        /// Shared by both name setters and registerValueChange, so any of these configuration
        /// events refreshes both boxes.
        /// </summary>
        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            // A null result means the device has no value for this name, and the box keeps its
            // current content; values arrive as long and are cast to int.
            long? config1 = IxridorDevice.getInstance().getConfigValue(CommunicationName1);
            if (config1 != null)
            {
                setValue1((int)config1);
            }
            long? config2 = IxridorDevice.getInstance().getConfigValue(CommunicationName2);
            if (config2 != null)
            {
                setValue2((int)config2);
            }
        }
        
        public void updateValue()
        {
            // WPF controls may only be touched on their dispatcher thread. On that thread the
            // refresh runs at once; otherwise it is queued asynchronously and this returns without
            // waiting.
            if (Dispatcher.CheckAccess())
            {
                internal_updateValue();
                return;
            }
            Dispatcher.BeginInvoke(new Action(() => internal_updateValue()));
        }

        private void OnValueChange1(object sender, EventArgs e)
        {
            // An unbound box skips the device write but still raises the component's ValueChange,
            // so listeners hear every edit of either box.
            if (CommunicationName1 != null && CommunicationName1 != "")
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName1, getValue1());
            }
            if (ValueChange != null) ValueChange(this, EventArgs.Empty);
        }

        private void OnValueChange2(object sender, EventArgs e)
        {
            if (CommunicationName2 != null && CommunicationName2 != "")
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName2, getValue2());
            }
            if (ValueChange != null) ValueChange(this, EventArgs.Empty);
        }

        public int getValue1()
        {
            return value1.getValue();
        }

        public int getValue2()
        {
            return value2.getValue();
        }

        public void setValue1(int value)
        {
            value1.setValue(value);
        }

        public void setValue2(int value)
        {
            value2.setValue(value);
        }

        public string InputType1
        {
            get { return value1.InputType; }
            set { value1.InputType = value; }
        }

        public string InputType2
        {
            get { return value2.InputType; }
            set { value2.InputType = value; }
        }

        /// <summary>
        /// Horizontal gap to the right of the second box, stored as its right margin; the other
        /// three margin sides are kept.
        /// </summary>
        public double ValueOffset
        {
            get { return value2.Margin.Right; }
            set { value2.Margin = new Thickness(value2.Margin.Left, value2.Margin.Top, value, value2.Margin.Bottom); }
        }

        public Brush Background1
        {
            get { return value1.Background; }
            set { value1.Background = value; }
        }

        public Brush Background2
        {
            get { return value2.Background; }
            set { value2.Background = value; }
        }

        public Brush NumberBackground1
        {
            get { return value1.NumberBackground; }
            set { value1.NumberBackground = value; }
        }

        public Brush NumberBackground2
        {
            get { return value2.NumberBackground; }
            set { value2.NumberBackground = value; }
        }

        public Visibility ErrorIconVisible
        {
            get { return errorIcon.Visibility; }
            set { errorIcon.Visibility = value; }
        }

        /// <summary>
        /// Unit text shown after the default and range in the first box's tooltip; null or empty
        /// shows no unit.
        /// </summary>
        public string Unit1
        {
            set; get;
        }

        public string Unit2
        {
            set; get;
        }

        public void setErrorIconTooltip(ToolTip tt)
        {
            errorIcon.ToolTip           = tt;
        }

        /// <summary>
        /// When non-empty, this replaces both communication names as the string resource key for
        /// tooltip text.
        /// </summary>
        public string AlternameResourceName
        {
            set; get;
        }

        /// <summary>
        /// Raised after either box changes, following the device write when that box is bound.
        /// </summary>
        public event EventHandler ValueChange;
    }
}
