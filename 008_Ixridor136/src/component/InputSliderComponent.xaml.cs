/*
 * Pairs a labelled slider with a numeric input for one device configuration entry. Changing either
 * one copies the number to the other and writes it to the device unless updating is set. Every
 * programmatic change sets updating (construction, range setup, setValue), so updates that come
 * from the device are not echoed back. Setting CommunicationName takes min and max from the
 * "Configuration" message field and subscribes to configuration availability; setValue clamps to
 * that range. Tooltips with default and range text are built on demand, with the figures halved
 * for the "servo" input type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;
using Launcher;
using Ixridor_1_3_6.communication;
using System.Windows.Input;

namespace Ixridor_1_3_6.component
{
    public partial class InputSliderComponent : UserControl
    {
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputSliderComponent), new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        private String communicationName;

        /// <summary>
        /// This range is mirrored into the slider and the text input; setValue clamps against it.
        /// </summary>
        private Int32 minValue = 0;
        private Int32 maxValue = Int32.MaxValue;

        private Boolean updating;

        public InputSliderComponent()
        {
            // Keeps the change handlers from writing to the device while InitializeComponent sets
            // up the controls.
            updating = true;
            InitializeComponent();
            updating = false;
            // The range is 0..100 until a CommunicationName supplies the real one.
            CommunicationMinValue = 0;
            CommunicationMaxValue = 100;
            // Placeholders; OnToolTipOpening replaces them with real tooltips.
            value.setToolTip(" ", "", "");
            this.slider.ToolTip = " ";
            if (!IxridorInterface.touchInput)
            {
                info.Visibility = Visibility.Collapsed;
            }
        }

        void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Fractions are truncated when mirrored, e.g. 42.7 becomes 42.
            value.setValue((int)slider.Value);
            if (CommunicationName != null && (CommunicationName != "") && !updating)
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName, getValue());
            }
        }

        void OnTextBoxValueChange(object sender, EventArgs e)
        {
            // Setting slider.Value raises OnSliderValueChanged when the value actually changes,
            // which mirrors it back and also writes to the device.
            slider.Value = value.getValue();
            if (CommunicationName != null && (CommunicationName != "") && !updating)
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName, getValue());
            }
        }

        public string InputName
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

        public String Unit
        {
            get;
            set;
        }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((InputSliderComponent)source).InputName = (String)e.NewValue;
        }

        public String CommunicationName
        {
            get
            {
                return communicationName;
            }
            set
            {
                // A WPF slider coerces its Value into a new Minimum/Maximum, so updating is held
                // to keep that coercion from being written to the device.
                updating = true;
                communicationName = value;
                if (communicationName != null && (communicationName != ""))
                {
                    // The field's limits are cast to int; each non-empty assignment adds another
                    // SystemConfigAvailable subscription.
                    MessageFactory.Field cfgField = MessageFactory.getInstance().getMessage("Configuration").getField(value);
                    int min = (int)cfgField.getMinValue();
                    int max = (int)cfgField.getMaxValue();
                    minValue = min;
                    maxValue = max;
                    this.value.MinValue = min;
                    this.value.MaxValue = max;
                    slider.Minimum = min;
                    slider.Maximum = max;
                    IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
                updating = false;
            }
        }

        public void registerValueChange()
        {
            IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (communicationName != null && (communicationName != ""))
            {
                try
                {
                    // The range is read again each time the tooltip opens; a missing field or
                    // default throws and falls to the catch block.
                    MessageFactory.Field cfgField = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);
                    int min = (int)cfgField.getMinValue();
                    int max = (int)cfgField.getMaxValue();
                    minValue = min;
                    maxValue = max;
                    value.MinValue = min;
                    value.MaxValue = max;
                    slider.Minimum = min;
                    slider.Maximum = max;

                    Dictionary<string, long> values = ConfigurationDefaultValues.getDefaults();

                    long deflt = values[communicationName];

                    // Only the tooltip figures are halved, with integer division: min 1000, max
                    // 4001 and default 3000 show as 500..2000, default 1500, while the stored
                    // range stays 1000..4001.
                    if(InputType == "servo"){
                        min /= 2;
                        max /= 2;

                        deflt /= 2;
                    }

                    String suffix = "";

                    if (Unit != null && Unit != "")
                    {
                        suffix = Unit + " ";
                    }

                    String info = StringResource.getString(communicationName + ".info");
                    String infoTitle = StringResource.getString(communicationName);
                    // The suffix follows the number with no space, e.g. Unit "ms" gives "250ms ";
                    // "\r" splits the default and range lines.
                    String infoAddi = StringResource.getResourceString("TOOLTIP_DEFAULT") + " " +
                        deflt + suffix + "\r" +
                        StringResource.getResourceString("TOOLTIP_RANGE") + " " +
                        min + ".." + max + suffix;
                    if(info == ""){
                        info = StringResource.getResourceString("TOOLTIP_MISSING");
                    }

                    value.setToolTip(info, infoTitle, infoAddi);
                    slider.ToolTip = UITool.createTooltip(info, infoTitle, infoAddi);
                }
                catch (Exception)
                {
                    // Fallback tooltip with description and title only, without default or range.
                    String info = StringResource.getString(communicationName + ".info");
                    if(info == ""){
                        info = StringResource.getResourceString("TOOLTIP_MISSING");
                    }
                    value.setToolTip(info, StringResource.getString(communicationName), "");
                    slider.ToolTip = UITool.createTooltip(info, StringResource.getString(communicationName), "");
                }                
            }
        }

        private void OnInfoPressed(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Builds the tooltip when the input still holds the placeholder.
            if (value.ToolTip == null || ! (value.ToolTip is ToolTip))
            {
                OnToolTipOpening(null, null);
            }
            value.getToolTip().IsOpen = true;
            info.Focusable = true;
            info.Focus();
            // The tooltip stays open until the info element loses focus; that handler then
            // unsubscribes itself.
            info.LostFocus += OnInfoFocusLost;
        }

        private void OnInfoFocusLost(object sender, EventArgs e)
        {
            value.getToolTip().IsOpen = false;
            info.LostFocus -= OnInfoFocusLost;
        }

        private void OnSystemConfiguration(System.Object sender, System.EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            Int64? configValue = IxridorDevice.getInstance().getConfigValue(CommunicationName);
            // A null result leaves the value unchanged; a non-null value is narrowed to Int32.
            if (configValue != null)
            {
                setValue((Int32)configValue);
            }
        }

        public void updateValue()
        {
            // Calls from another thread are queued on the control's dispatcher, because the
            // controls may only be touched from its own thread.
            if (Dispatcher.CheckAccess())
            {
                internal_updateValue();
            }
            else
            {
                Action actionUpdate = delegate() { internal_updateValue(); };
                Dispatcher.BeginInvoke(actionUpdate);
            }
        }

        public Int32 CommunicationValue
        {
            get
            {
                return getValue();
            }
            set
            {
                setValue(value);
            }
        }

        public Int32 CommunicationMinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                // Changing the slider limit can coerce slider.Value, so updating is held to keep
                // that from writing to the device.
                updating = true;
                minValue = value;
                slider.Minimum = value;
                this.value.MinValue = value;
                updating = false;
            }
        }

        public Int32 CommunicationMaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                updating = true;
                maxValue = value;
                slider.Maximum = value;
                this.value.MaxValue = value;
                updating = false;
            }
        }

        public Int32 getValue()
        {
            // Truncates the slider's double to an int.
            return (int)slider.Value;
        }

        public void setValue(Int32 value)
        {
            // Clamps first, e.g. with range 0..100, setValue(150) shows 100 and setValue(-5) shows
            // 0.
            if (value < minValue)
            {
                value = minValue;
            }
            if (value > maxValue)
            {
                value = maxValue;
            }
            // The handlers still run to mirror the value, but updating stops them from writing to
            // the device.
            updating = true;
            this.value.setValue(value);
            slider.Value = value;
            updating = false;
        }

        public String InputType
        {
            get
            {
                // The type is forwarded to the numeric input; "servo" also halves the tooltip
                // figures.
                return value.InputType;
            }
            set
            {
                this.value.InputType = value;
            }
        }
    }
}
