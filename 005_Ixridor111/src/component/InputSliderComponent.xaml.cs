/*
 * Pairs a slider with a numeric value box and binds both to one device configuration value. Either
 * control mirrors the other when it changes, and a user change is written to IxridorDevice.
 * Assigning CommunicationName takes the range from the "Configuration" message field, applies it
 * to both controls, and subscribes to SystemConfigAvailable so that device values are read back
 * through setValue. The updating flag is raised around every change made by code, so that the
 * value-changed handlers do not write those changes back to the device. Unbound sliders instead
 * get their range and value through CommunicationMinValue, CommunicationMaxValue and
 * CommunicationValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.component
{
    /// <summary>
    /// Interaktionslogik für InputSliderComponent.xaml
    /// </summary>
    public partial class InputSliderComponent : UserControl
    {
        public static readonly DependencyProperty InputNameProperty =
            DependencyProperty.RegisterAttached("InputName", typeof(String), typeof(InputSliderComponent), new FrameworkPropertyMetadata("def", OnInputNameChanged));

        public InputSliderComponent()
        {
            // The flag is raised so that values set by the markup do not reach the handlers as
            // user edits.
            updating = true;
            InitializeComponent();
            updating = false;
            // The range starts at 0..100, which replaces the field default of Int32.MaxValue until
            // a configured name overrides it.
            CommunicationMinValue = 0;
            CommunicationMaxValue = 100;
            // Placeholder tooltips let both tooltips open, so OnToolTipOpening can fill them in.
            value.setToolTip(" ", "", "");
            slider.ToolTip = " ";
        }

        /// <summary>
        /// event handler for the slider
        /// </summary>
        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Setting the box may call back into OnTextBoxValueChange, which assigns the same
            // value to the slider, so the loop ends there.
            value.setValue((int)slider.Value);

            if (CommunicationName != null && CommunicationName != "" && !updating)
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName, getValue());
            }
      }

        private void OnTextBoxValueChange(object sender, EventArgs e)
        {
            // Changes typed into the box are passed to the slider, and the slider keeps the
            // authoritative value that getValue reads.
            slider.Value = value.getValue();

            if (CommunicationName != null && CommunicationName != "" && !updating)
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName, getValue());
            }
        }

        public string InputName
        {
            set
            {
                inputName.Content = value;
            }
            get
            {
                return inputName.Content.ToString();
            }
        }

        static void OnInputNameChanged(System.Windows.DependencyObject source, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((InputSliderComponent)source).InputName = (string)e.NewValue;
        }

        private string communicationName = null;
        private int minValue = 0;
        private int maxValue = Int32.MaxValue;

        public string CommunicationName
        {
            set
            {
                // Changing Minimum or Maximum can coerce the slider's current value and raise
                // ValueChanged, so the flag stops that coerced value from being sent to the
                // device.
                updating = true;
                communicationName = value;
                if (communicationName != null && communicationName != "")
                {
                    MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);
                    // The field limits are narrowed to int, and the same range is applied to the
                    // stored bounds, the box and the slider.
                    int iMin = (int)field.getMinValue();
                    int iMax = (int)field.getMaxValue();

                    minValue = iMin;
                    maxValue = iMax;

                    this.value.MinValue = iMin;
                    this.value.MaxValue = iMax;
                    slider.Minimum = iMin;
                    slider.Maximum = iMax;

                    IxridorDevice.getInstance().SystemConfigAvailable += new EventHandler(OnSystemConfiguration);
                }
                updating = false;
            }
            get
            {
                return communicationName;
            }
        }

        void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (communicationName != null && communicationName != "")
            {
                try
                {
                    // The limits are read again each time the tooltip opens, and the range is
                    // reapplied with them.
                    MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);

                    int iMin = (int)field.getMinValue();
                    int iMax = (int)field.getMaxValue();

                    minValue = iMin;
                    maxValue = iMax;

                    value.MinValue = iMin;
                    value.MaxValue = iMax;
                    slider.Minimum = iMin;
                    slider.Maximum = iMax;

                    long defaultValue = ConfigurationDefaultValues.getDefaults()[communicationName];

                    // For "servo" inputs, minimum, maximum and default are halved for display
                    // only, using integer division, so for example a maximum of 1001 is shown as
                    // 500; the applied range is not changed.
                    if (InputType == "servo")
                    {
                        iMin = iMin / 2;
                        iMax = iMax / 2;
                        defaultValue = defaultValue / 2;
                    }

                    string htmlinfo = StringResource.getString(communicationName + ".info");
                    string content1 = StringResource.getString(communicationName);
                    // The second line holds the default and the range, for example "0..100", after
                    // the localized labels.
                    string content2 = StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + defaultValue + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + iMin + ".." + iMax;

                    if (htmlinfo == "")
                    {
                        htmlinfo = StringResource.getResourceString("TOOLTIP_MISSING");
                    }

                    value.setToolTip(htmlinfo,
                                          content1,
                                          content2);
                    slider.ToolTip = UITool.createTooltip(htmlinfo,
                                                      content1,
                                                      content2);
                }
                catch (Exception)
                {
                    string htmlinfo = StringResource.getString(communicationName + ".info");
                    if (htmlinfo == "")
                    {
                        htmlinfo = StringResource.getResourceString("TOOLTIP_MISSING");
                    }

                    value.setToolTip(htmlinfo,
                                          StringResource.getString(communicationName),
                                          "");
                    slider.ToolTip = UITool.createTooltip(htmlinfo,
                                                      StringResource.getString(communicationName),
                                                      "");
                }
            }
        }


        #region reactions on value change
        /// <summary>
        /// The slider receives this event only after a non-empty CommunicationName has been set.
        /// </summary>
        void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            long? value = IxridorDevice.getInstance().getConfigValue(CommunicationName);

            // A null result means the device has no value yet, so the slider keeps its position.
            if (value != null)
            {
                setValue((int)value);
            }
        }

        public void updateValue()
        {
            // On the UI thread the refresh runs at once; from any other thread it is queued
            // through BeginInvoke, because the controls may only be changed there.
            if (this.Dispatcher.CheckAccess())
            {
                internal_updateValue();
            }
            else
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    internal_updateValue();
                }));
            }
        }

        // Muss nur extern gesetzt werden ( virtuelle Slider )
        // ansonsten Wertänderung über Communication-Value
        public int CommunicationValue
        {
            set
            {
                setValue(value);
            }
            get
            {
                return getValue();
            }
        }

        // Min-/Max-Wert für den Slider setzen
        // Muss nur von extern für nicht-konfigurierte Slider genutzt
        // werden
        public int CommunicationMinValue
        {
            set
            {
                // The guard stops a value coerced into the new minimum from being written to the
                // device.
                updating = true;

                this.minValue = value;
                this.slider.Minimum = value;
                this.value.MinValue = value;

                updating = false;
            }
            get
            {
                return minValue;
            }
        }

        // Min-/Max-Wert für den Slider setzen
        // Muss nur von extern für nicht-konfigurierte Slider genutzt
        // werden
        public int CommunicationMaxValue
        {
            set
            {
                // The guard stops a value coerced into the new maximum from being written to the
                // device.
                updating = true;

                this.maxValue = value;
                this.slider.Maximum = value;
                this.value.MaxValue = value;

                updating = false;
            }
            get
            {
                return maxValue;
            }
        }

        private bool updating = false;

        public int getValue()
        {
            // The value is truncated to int, because the slider holds a double.
            return (int)slider.Value;
        }

        /// <summary>
        /// The input is clamped to the stored bounds first, so with a range of 0..100,
        /// setValue(150) shows 100 and setValue(-5) shows 0.
        /// </summary>
        public void setValue(int value)
        {
            if (value < minValue)
            {
                value = minValue;
            }

            if (value > maxValue)
            {
                value = maxValue;
            }

            // The flag covers both assignments, so the box and the slider change without a device
            // write.
            updating = true;
            this.value.setValue(value);
            slider.Value = value;
            updating = false;
        }

        /// <summary>
        /// The type is stored on the value box, and OnToolTipOpening checks it to decide whether to
        /// halve the displayed figures.
        /// </summary>
        public string InputType
        {
            set
            {
                this.value.InputType = value;
            }
            get
            {
                return this.value.InputType;
            }
        }
        #endregion
    }
}
