/*
 * Binds a checkbox-style control to one bit of a numeric device configuration entry named by
 * CommunicationName. Setting that name subscribes to the device's config-available event, and
 * registerValueChange adds the config-changed event; both end in updateValue, which moves onto the
 * UI thread and copies the chosen bit into the control. A click merges the control's state into
 * the device's current value for that entry, writes it back, then raises ValueChange. The info
 * icon, visible only for touch input, opens the tooltip that OnToolTipOpening builds from the
 * entry's default and string resources.
 */
using Ixridor_1_3_6.communication;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication.messages;
using System.Windows.Input;
using Ixridor_1_3_6.util;



namespace Ixridor_1_3_6.component
{
    /// <summary>
    /// Interaction logic for InputBitSwitchComponent.xaml
    /// </summary>
    public partial class InputBitSwitchComponent : UserControl
    {
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(String), typeof(InputBitSwitchComponent), new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        private string communicationName;

        public InputBitSwitchComponent()
        {
            InitializeComponent();
            this.value.Click += new RoutedEventHandler(OnValueChange);
            // A string placeholder rather than a ToolTip; OnInfoPressed tests for a real ToolTip
            // to decide whether one still has to be built.
            this.value.ToolTip = "";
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
            ((InputBitSwitchComponent)source).InputName = (string)e.NewValue;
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
                    // Each non-empty assignment adds another subscription to the device event.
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
                Dictionary<string, long> defaults = ConfigurationDefaultValues.getDefaults();
                // The entry must be a key in the defaults, or the indexer throws. The full default
                // is reduced to the tested bit: default 6 gives 1 with Bit 1 and 0 with Bit 0, so
                // the lookup below reads name_0 or name_1.
                long defaultVal = defaults[this.communicationName];
                if ((defaultVal & (1 << this.Bit)) != 0)
                {
                    defaultVal = 1;
                }
                else
                {
                    defaultVal = 0;
                }

                string name = this.communicationName;
                // An alternate resource name changes only the string lookups; the default value
                // still comes from the communication name.
                if (this.AlternameResourceName != "")
                {
                    name = this.AlternameResourceName;
                }
                String info_text = StringResource.getString(name + ".info");
                if (info_text == "")
                {
                    info_text = StringResource.getResourceString("TOOLTIP_MISSING");
                }
                string default_text = StringResource.getString(name + "_" + defaultVal);
                if (default_text == null || default_text == "")
                {
                    default_text = defaultVal.ToString();
                }
                value.ToolTip = UITool.createTooltip(info_text, StringResource.getString(name),
                        StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + default_text + "\r");
            }
        }

        private void OnInfoPressed(object sender, MouseButtonEventArgs e)
        {
            // Builds the tooltip on first press, since the constructor left a string placeholder;
            // with an empty name nothing is built and the press returns early.
            if (value.ToolTip == null || !(value.ToolTip is System.Windows.Controls.ToolTip))
            {
                OnToolTipOpening(null, null);
            }
            if (!(value.ToolTip is System.Windows.Controls.ToolTip))
            {
                return;
            }
            ((System.Windows.Controls.ToolTip)value.ToolTip).IsOpen = true;
            info.Focusable = true;
            info.Focus();
            // The handler removes itself when focus is lost, so each press adds one subscription
            // at a time.
            info.LostFocus += OnInfoFocusLost;
        }

        private void OnInfoFocusLost(object sender, EventArgs e)
        {
            ((System.Windows.Controls.ToolTip)value.ToolTip).IsOpen = false;
            info.LostFocus -= OnInfoFocusLost;
        }

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            long? value = IxridorDevice.getInstance().getConfigValue(CommunicationName);
            // While the device has no value for the entry, the control stays unchanged.
            if (value != null)
            {
                setValue((int)value);
            }
        }

        public void updateValue()
        {
            // Config events may arrive off the UI thread; BeginInvoke then queues the update there
            // without waiting for it.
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
                // The device receives the merged value before ValueChange listeners are notified.
                IxridorDevice.getInstance().setConfigValue(CommunicationName, this.getValue());
            }
            if (this.ValueChange != null)
            {
                ValueChange(this, EventArgs.Empty);
            }
        }

        public int getValue()
        {
            // Starts from the device's whole current value so the other bits are kept: with value
            // 10 and Bit 0 a checked box gives 11, and with Bit 1 unchecked it gives 8.
            int result = (int)IxridorDevice.getInstance().getConfigValue(CommunicationName);
            result &= (~(1 << this.Bit));
            if (value.getValue())
            {
                result |= (1 << this.Bit);
            }
            return result;
        }

        public void setValue(int value)
        {
            // Only the chosen bit is read; value 4 checks the control when Bit is 2 and clears it
            // when Bit is 0.
            this.value.setValue((value & (1 << this.Bit)) != 0);
        }

        public string AlternameResourceName
        {
            get;
            set;
        }

        public int Bit
        {
            get;
            set;
        }

        public event System.EventHandler ValueChange;
    }
}
