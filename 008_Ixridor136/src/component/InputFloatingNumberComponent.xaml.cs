/*
 * Binds a numeric entry control to one device configuration entry, taking its range and tooltip
 * from the "Configuration" message definition. Setting CommunicationName copies that field's
 * limits into the inner control and subscribes to the config-available event. registerValueChange
 * adds the config-changed event, and both refresh the control through updateValue on the UI
 * thread. Edits in the inner control are written to the device and then raised again as
 * ValueChange. InputType lives on the inner control and also chooses how the tooltip scales the
 * default and range.
 */
using Ixridor_1_3_6.communication;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixridor_1_3_6.communication.messages;
using System.Windows.Input;
using Ixridor_1_3_6.util;




namespace Ixridor_1_3_6.component
{
    /// <summary>
    /// Interaction logic for InputFloatingNumberComponent.xaml
    /// </summary>
    public partial class InputFloatingNumberComponent : UserControl
    {
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(String), typeof(InputFloatingNumberComponent), new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        private string communicationName;

        public InputFloatingNumberComponent()
        {
            InitializeComponent();
            this.value.ValueChange += new EventHandler(OnValueChange);
            this.value.setToolTip(" ", "", "");
            AlternameResourceName = "";

            if (!IxridorInterface.touchInput)
            {
                info.Visibility = Visibility.Hidden;
            }
        }

        public String InputName
        {
            get
            {
                return this.inputName.Content.ToString();
            }
            set
            {
                this.inputName.Content = value;
            }
        }


        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((InputFloatingNumberComponent)source).InputName = (string)e.NewValue;
        }

        public string CommunicationName
        {
            get
            {
                return communicationName;
            }
            set
            {
                this.communicationName = value;
                if ((this.communicationName != null) && (this.communicationName != ""))
                {
                    // Field limits are longs cast to int for the inner control; each non-empty
                    // assignment also adds another subscription to the device event.
                    MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);
                    long minValue = field.getMinValue();
                    long maxValue = field.getMaxValue();
                    this.value.MinValue = (int)minValue;
                    this.value.MaxValue = (int)maxValue;
                    IxridorDevice.getInstance().SystemConfigAvailable += new EventHandler(OnSystemConfiguration);
                }
            }
        }

        public void registerValueChange()
        {
            IxridorDevice.getInstance().SystemConfigChanged += new EventHandler(OnSystemConfiguration);
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if ((this.communicationName != null) && (this.communicationName != ""))
            {
                MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);
                long minValue = field.getMinValue();
                long maxValue = field.getMaxValue();
                // The inner control's limits are reset from the field before any display scaling,
                // so the halving below changes only the text.
                value.MinValue = (int)minValue;
                value.MaxValue = (int)maxValue;
                Dictionary<string, long> defaults = ConfigurationDefaultValues.getDefaults();
                // The entry must be a key in the defaults dictionary, or the indexer throws.
                long defaultVal = defaults[this.communicationName];

                // Servo entries are shown at half their stored value; a stored range 0..200 with
                // default 100 reads 0..100 with default 50.
                if (this.InputType == "servo")
                {
                    minValue /= 2;
                    maxValue /= 2;
                    defaultVal /= 2;
                }

                string name = this.communicationName;
                if (this.AlternameResourceName != "")
                {
                    name = this.AlternameResourceName;
                }
                String info_text = StringResource.getString(name + ".info");
                if (info_text == "")
                {
                    info_text = StringResource.getResourceString("TOOLTIP_MISSING");
                }
                string unit_text = "";
                if ((this.Unit != null) && (this.Unit != ""))
                {
                    // The unit follows each number with no space before it and one after it.
                    unit_text = this.Unit + " ";
                }
                // Voltage values are divided by 20 and shown with one decimal: a stored default of
                // 240 reads 12.0, and a range of 0..300 reads 0.0..15.0.
                if (this.InputType == "voltage")
                {
                    value.setToolTip(info_text, StringResource.getString(name),
                    StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + (defaultVal / 20d).ToString("0.0") + unit_text + "\r" +
                    StringResource.getResourceString("TOOLTIP_RANGE") + " " + (minValue / 20d).ToString("0.0") + ".." + (maxValue / 20d).ToString("0.0") + unit_text);
                }
                else
                {
                    value.setToolTip(info_text, StringResource.getString(name),
                        StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + defaultVal + unit_text + "\r" +
                    StringResource.getResourceString("TOOLTIP_RANGE") + " " + minValue + ".." + maxValue + unit_text);
                }
            }
        }

        private void OnInfoPressed(object sender, MouseButtonEventArgs e)
        {
            // Builds the tooltip when the control does not yet hold a ToolTip object, then opens
            // it and keeps it open until the info icon loses focus.
            if (value.ToolTip == null || !(value.ToolTip is System.Windows.Controls.ToolTip))
            {
                OnToolTipOpening(null, null);
            }
            value.getToolTip().IsOpen = true;
            info.Focusable = true;
            info.Focus();
            info.LostFocus += OnInfoFocusLost;
        }

        private void OnInfoFocusLost(object sender, EventArgs e)
        {
            // Closes the tooltip and removes this handler, so the next press starts again with a
            // single subscription.
            value.getToolTip().IsOpen = false;
            info.LostFocus -= OnInfoFocusLost;
        }

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            long? value = IxridorDevice.getInstance().getConfigValue(CommunicationName);
            // While the device has no value, the control is left as it is; otherwise the long is
            // cast to int.
            if (value != null)
            {
                setValue((int)value);
            }
        }

        public void updateValue()
        {
            // Config events may come from another thread; off the UI thread the refresh is queued
            // with BeginInvoke instead of run directly.
            if (this.Dispatcher.CheckAccess())
            {
                internal_updateValue();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => internal_updateValue()));
            }
        }

        private void OnValueChange(object sender, EventArgs e)
        {
            if ((this.communicationName != null) && (this.communicationName != ""))
            {
                // The device is updated before ValueChange is raised, so listeners run after the
                // device already holds the new value.
                IxridorDevice.getInstance().setConfigValue(CommunicationName, this.value.getValue());
            }
            if (this.ValueChange != null)
            {
                ValueChange(this, EventArgs.Empty);
            }
        }

        public int getValue()
        {
            return this.value.getValue();
        }

        public void setValue(int value)
        {
            this.value.setValue(value);
        }

        /// <summary>
        /// Stored on the inner control; the tooltip checks it for "servo" and "voltage", and any
        /// other value shows the raw numbers.
        /// </summary>
        public string InputType
        {
            get
            {
                return this.value.InputType;
            }
            set
            {
                this.value.InputType = value;
            }
        }

        public String Unit
        {
            get;
            set;
        }

        /// <summary>
        /// Sets and reads the inner control's Background brush.
        /// </summary>
        public Brush NumberBorder
        {
            set
            {
                this.value.Background = value;
            }
            get
            {
                return this.value.Background;
            }
        }

        public Brush NumberBackground
        {
            set
            {
                this.value.NumberBackground = value;
            }
            get
            {
                return this.value.NumberBackground;
            }
        }

        public string AlternameResourceName
        {
            get;
            set;
        }

        public event System.EventHandler ValueChange;
    }
}
