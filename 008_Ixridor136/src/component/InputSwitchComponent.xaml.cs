/*
 * Binds an on/off control to one device configuration entry treated as 0 or 1. Setting
 * CommunicationName subscribes to the device's config-available event, and registerValueChange
 * adds the config-changed event. Both route to updateValue, which runs on the UI thread and
 * switches the control on for any non-zero value. A click writes 1 or 0 to the device and then
 * raises ValueChange. The touch-only info icon opens the tooltip built from the entry's default
 * and string resources.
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
    /// Interaction logic for InputSwitchComponent.xaml
    /// </summary>
    public partial class InputSwitchComponent : UserControl
    {
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(String), typeof(InputSwitchComponent), new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        private string communicationName;

        public InputSwitchComponent()
        {
            InitializeComponent();
            this.value.Click += new RoutedEventHandler(OnValueChange);
            // A string placeholder; OnInfoPressed treats anything that is not a ToolTip as not yet
            // built.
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
            ((InputSwitchComponent)source).InputName = (string)e.NewValue;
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
                    // Each non-empty assignment adds one more subscription.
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
                // The name must be a key in the defaults dictionary, or the indexer throws.
                long defaultVal = defaults[this.communicationName];

                string name = this.communicationName;
                // The alternate name changes only which strings are read; the default still comes
                // from the communication name.
                if (this.AlternameResourceName != "")
                {
                    name = this.AlternameResourceName;
                }
                String info_text = StringResource.getString(name + ".info");
                if (info_text == "")
                {
                    info_text = StringResource.getResourceString("TOOLTIP_MISSING");
                }
                // Looks up display text for the default, for example name_1 for a default of 1,
                // and falls back to the plain number when the lookup gives null or empty.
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
            if (value.ToolTip == null || !(value.ToolTip is System.Windows.Controls.ToolTip))
            {
                OnToolTipOpening(null, null);
            }
            // Still no ToolTip, for example when no communication name is set, so there is nothing
            // to open.
            System.Windows.Controls.ToolTip tip = value.ToolTip as System.Windows.Controls.ToolTip;
            if (tip == null)
            {
                return;
            }
            tip.IsOpen = true;
            info.Focusable = true;
            info.Focus();
            // Removed again in OnInfoFocusLost, so each press leaves one subscription at a time.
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
            // Nothing is done while the device has no value for the entry.
            if (value != null)
            {
                setValue((int)value);
            }
        }

        public void updateValue()
        {
            // Config events may arrive on another thread; the refresh is then queued on the
            // dispatcher rather than run at once.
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
                // The device gets the new 0 or 1 before ValueChange listeners are notified.
                IxridorDevice.getInstance().setConfigValue(CommunicationName, this.getValue());
            }
            if (this.ValueChange != null)
            {
                ValueChange(this, EventArgs.Empty);
            }
        }

        public int getValue()
        {
            if (value.getValue())
            {
                return 1;
            }
            return 0;
        }

        public void setValue(int value)
        {
            // Any non-zero value turns the control on, so 2 checks it just as 1 does.
            this.value.setValue(value != 0);
        }

        public string AlternameResourceName
        {
            get;
            set;
        }

        public event System.EventHandler ValueChange;
    }
}
