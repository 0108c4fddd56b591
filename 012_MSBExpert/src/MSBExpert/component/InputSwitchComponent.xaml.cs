/*
 * Binds a two-state switch with a caption to one named board configuration value, stored as 0 or
 * 1. Setting CommunicationName subscribes to the device's SystemConfigAvailable event, whose
 * handler reads the configuration value and sets the switch on the UI thread. registerValueChange
 * adds SystemConfigChanged as well. Each click writes the switch state to the device and raises
 * ValueChange, and the tooltip is assembled when it opens from string resources and the configured
 * default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MSBExpert.util;
using MSBExpert.communication;

namespace MSBExpert.component
{
    /// <summary>
    /// Interaction logic for InputSwitchComponent.xaml
    /// </summary>
    public partial class InputSwitchComponent : UserControl
    {
        //constructor
        public InputSwitchComponent()
        {
            InitializeComponent();
            // Each click runs OnValueChange, which writes the new state to the device.
            value.Click += new RoutedEventHandler(OnValueChange);
            // A non-null placeholder lets WPF raise ToolTipOpening, where the real tooltip
            // replaces it.
            value.ToolTip = " ";
            // Empty means resource strings are looked up under CommunicationName.
            AlternameResourceName = "";
        }

        public string InputName
        {
            get { return this.inputName.Content.ToString(); }
            set { this.inputName.Content = value; }
        }

        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputSwitchComponent),
             new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputSwitchComponent obj = ((InputSwitchComponent)source);

            obj.InputName = (string)e.NewValue;
        }

        // Caption set from XAML (ContentTop, a DynamicResource).
        public static readonly DependencyProperty ContentTopProperty = DependencyProperty.RegisterAttached("ContentTop", typeof(string), typeof(InputSwitchComponent),
             new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnInputNameChanged)));

        /// <summary>
        /// ContentTop has no storage of its own; it shares the caption label with InputName.
        /// </summary>
        public string ContentTop
        {
            get { return InputName; }
            set { InputName = value; }
        }

        // Width of the caption, i.e. the x position of the switch.
        public double HintX
        {
            get { return inputName.Width; }
            set { inputName.Width = value; }
        }

        private string communicationName;
        public string CommunicationName
        {
            get { return communicationName; }
            set
            {
                communicationName = value;
                // Null or empty only stores the name; each non-empty assignment adds one more
                // handler, so repeated assignments refresh repeatedly per event.
                if (!(communicationName == null || communicationName == ""))
                {
                    Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }

        public void registerValueChange()
        {
            // Adds refreshes on later configuration changes; each call adds another handler.
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }


        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (!(communicationName == null || communicationName == ""))
            {
                // The configured default is indexed by communicationName even when an alternate
                // resource name is set.
                long defaultDefault = ConfigurationDefaultValues.getDefaults()[communicationName];

                string nameString = communicationName;
                if (AlternameResourceName != "")
                {
                    nameString = AlternameResourceName;
                }
                string infoToolTip = StringResource.getString(nameString + ".info");
                if (infoToolTip == "")
                {
                    infoToolTip = StringResource.getResourceString("TOOLTIP_MISSING");
                }

                // The default is shown through its own text resource, e.g. default 1 under the
                // name "X" looks up "X_1"; a null or empty result falls back to the plain number.
                string defaultInfo = StringResource.getString(nameString + "_" + defaultDefault);

                if (defaultInfo == null || defaultInfo == "")
                {
                    defaultInfo = defaultDefault.ToString();
                }

                value.ToolTip = UITool.createTooltip(infoToolTip, StringResource.getString(nameString), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + defaultInfo);
            }
        }



        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            this.updateValue();
        }

        private void internal_updateValue()
        {
            // A null result means the device holds no value under this name, and the switch is
            // left unchanged.
            long? value = Device.getInstance().getConfigValue(this.CommunicationName);
            if (value != null)
            {
                this.setValue((int)value);
            }
        }

        public void updateValue()
        {
            // Device events may arrive off the UI thread; BeginInvoke queues the update, so such
            // callers return before the switch changes.
            if (this.Dispatcher.CheckAccess())
            {
                this.internal_updateValue();
            }
            else
            {
                this.Dispatcher.BeginInvoke((Action)(() => this.internal_updateValue()));
            }
        }


        public string AlternameResourceName
        {
            get;
            set;
        }

        public event EventHandler ValueChange;
        private void OnValueChange(object sender, EventArgs e)
        {
            if (this.CommunicationName != null)
            {
                if (this.CommunicationName != "")
                {
                    // The state is stored as 0 or 1 through getValue.
                    Device.getInstance().setConfigValue(this.CommunicationName, this.getValue());
                }

            }
            if (this.ValueChange != null)
                this.ValueChange(this, EventArgs.Empty);
        }

        public int getValue()
        {
            // Maps false to 0 and true to 1.
            if (value.getValue() == false)
                return 0;
            else
                return 1;
        }

        public void setValue(int value)
        {
            // Only 0 clears the switch; any other number, e.g. 2, sets it, and getValue then
            // reports 1.
            if (value == 0)
                this.value.setValue(false);
            else
                this.value.setValue(true);
        }
    }
}
