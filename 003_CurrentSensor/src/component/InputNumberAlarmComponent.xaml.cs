/*
 * Shows a labelled numeric setting that can be switched off, and keeps it in step with the device
 * configuration entry named by CommunicationName. Setting CommunicationName copies that field's
 * min and max from the setup message into the inner number box. It also subscribes to the device's
 * SystemConfigAvailable event, whose handler loads the stored value through updateValue on the UI
 * thread. User edits and btnEnable toggles go through OnValueChange, which writes getValue back to
 * the device and raises ValueChange. The value -32768 stands for the off state: it unchecks
 * btnEnable and hides the box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CurrentSensor.util;
using CurrentSensor.communication;

namespace CurrentSensor.component
{
    /// <summary>
    /// Interaction logic for InputNumberAlarmComponent.xaml
    /// </summary>
    public partial class InputNumberAlarmComponent : UserControl
    {
        public InputNumberAlarmComponent()
        {
            // The shared dictionary is merged after InitializeComponent so its resources are
            // available to this control; the merge is skipped while the dictionary is null.
            InitializeComponent();
            if (CurrentSensorInterface.dict != null)
            {
                this.Resources.MergedDictionaries.Add(CurrentSensorInterface.dict);
            }

            value.ValueChange += new EventHandler(OnValueChange);
            // Placeholder tooltips give the controls a tooltip to open; OnToolTipOpening later
            // replaces them with text built from the setup message and string resources.
            value.setToolTip(" ", "", "");
            btnEnable.ToolTip = " ";
            // An empty alternate name makes resource lookups use communicationName, and a null
            // DefaultValueString makes the tooltip take its default from
            // ConfigurationDefaultValues.
            AlternameResourceName = "";
            DefaultValueString = null;
        }

        public string InputName
        {
            get { return this.inputName.Content.ToString(); }
            set { this.inputName.Content = value; }
        }

        /// <summary>
        /// The metadata default is "def"; the change callback copies each new value into the
        /// InputName label, which is how a XAML setting reaches the label.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputNumberAlarmComponent),
             new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberAlarmComponent obj = ((InputNumberAlarmComponent)source);

            obj.InputName = (string)e.NewValue;
        }

        public string CommunicationName
        {
            get { return communicationName; }
            set
            {
                communicationName = value;
                if (!(communicationName == null || communicationName == ""))
                {
                    // The field of SetupMessage with this name supplies the allowed range; its
                    // long limits are cast to int for the inner box.
                    MessageFactory.Message setupMessage = MessageFactory.getInstance().getMessage("SetupMessage");
                    MessageFactory.Field field = setupMessage.getField(communicationName);
                    long min = field.getMinValue();
                    long max = field.getMaxValue();
                    this.value.MinValue = (int)min;
                    this.value.MaxValue = (int)max;
                    // Only the availability event is subscribed here; later configuration changes
                    // reach this control only after registerValueChange is called.
                    Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }
        public static readonly DependencyProperty CommunicationNameProperty = DependencyProperty.RegisterAttached("CommunicationName", typeof(string), typeof(InputNumberAlarmComponent),
 new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnCommunicationNameChanged)));

        private static void OnCommunicationNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberAlarmComponent obj = ((InputNumberAlarmComponent)source);

            obj.CommunicationName = (string)e.NewValue;
        }

        public string DefaultValueString
        {
            get;
            set;
        }


        public static readonly DependencyProperty DefaultValueStringProperty = DependencyProperty.RegisterAttached("DefaultValueString", typeof(string), typeof(InputNumberAlarmComponent),
             new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnDefaultValueStringChanged)));

        private static void OnDefaultValueStringChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberAlarmComponent obj = ((InputNumberAlarmComponent)source);

            obj.DefaultValueString = (string)e.NewValue;
        }


        /// <summary>
        /// Opts in to SystemConfigChanged so the control reloads whenever the device configuration
        /// changes, not only when it first becomes available.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }


        //Hent settings min, max, default fra communication
        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Recomputes the range on every opening. The description comes from nameString.info,
            // or TOOLTIP_MISSING when that is empty, and the title comes from nameString; a
            // default line and a range line follow.
            if (!(communicationName == null || communicationName == ""))
            {
                string unit = "";
                if (!(Unit == null || Unit == ""))
                {
                    unit = Unit + " ";
                }

                MessageFactory.Message setupMessage = MessageFactory.getInstance().getMessage("SetupMessage");
                MessageFactory.Field field = setupMessage.getField(communicationName);
                long min = field.getMinValue();
                long max = field.getMaxValue();
                value.MinValue = (int)min;
                value.MaxValue = (int)max;

                string displayDefault = "";
                // Without DefaultValueString the default comes from ConfigurationDefaultValues and
                // gets the unit; a given DefaultValueString is shown as is and also clears unit,
                // so the range line then carries no unit either.
                if (DefaultValueString == null)
                {
                    long defaultDefault = ConfigurationDefaultValues.getDefaults()[communicationName];
                    if (InputType == "servo")
                        defaultDefault = defaultDefault / 2;
                    displayDefault = (defaultDefault).ToString() + unit;
                }
                else
                {
                    displayDefault = DefaultValueString;
                    unit = "";
                }

                // For servo inputs the limits are halved before display; for example, a field
                // range of 0..400 is shown as number2display(0)..number2display(200).
                if (InputType == "servo")
                {
                    min = min / 2;
                    max = max / 2;
                }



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

                value.setToolTip(infoToolTip, StringResource.getString(nameString), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + displayDefault + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(min) + ".." + number2display(max) + unit);
                btnEnable.ToolTip = UITool.createTooltip(infoToolTip, StringResource.getString(nameString), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + displayDefault + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(min) + ".." + number2display(max) + unit);
            }
        }
        /// <summary>
        /// Converts through NumberBox.convertToDisplay with this control's InputType, so the
        /// tooltip uses the same representation as the box.
        /// </summary>
        private string number2display(long value)
        {
            return NumberBox.convertToDisplay((int)value, this.InputType).ToString();
        }


        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            this.updateValue();
        }

        private void internal_updateValue()
        {
            // A null result means the device holds no value for this name, and the control is left
            // unchanged.
            long? value = Device.getInstance().getConfigValue(this.CommunicationName);
            if (value != null)
            {
                this.setValue((int)value);
            }
        }

        public void updateValue()
        {
            // When called off the dispatcher thread, the reload is queued with BeginInvoke,
            // because WPF elements may only be changed by their owning thread.
            if (this.Dispatcher.CheckAccess())
            {
                this.internal_updateValue();
            }
            else
            {
                this.Dispatcher.BeginInvoke((Action)(() => this.internal_updateValue()));
            }
        }


        public string Unit
        {
            get;
            set;
        }

        public event EventHandler ValueChange;
        private void OnValueChange(object sender, EventArgs e)
        {
            // The value is written to the device only when a non-empty communication name is set;
            // ValueChange is raised in either case.
            if (this.CommunicationName != null)
            {
                if (this.CommunicationName != "")
                {
                    Device.getInstance().setConfigValue(this.CommunicationName, this.getValue());
                }

            }
            if (this.ValueChange != null)
                this.ValueChange(this, EventArgs.Empty);
        }

        private void btnEnableClicked(object sender, RoutedEventArgs e)
        {
            // Unchecking stores the -32768 off value; checking restores the configured default for
            // this name.
            if (this.btnEnable.IsChecked == false)
                this.setValue(-32768);
            else
            {
                try
                {
                    // If the default lookup throws, the exception is swallowed and setValue is not
                    // called, so the box keeps its previous value and visibility; OnValueChange
                    // still runs afterwards.
                    this.setValue((int)ConfigurationDefaultValues.getDefaults()[this.communicationName]);
                }
                catch
                {
                }
            }
            this.OnValueChange(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reports -32768 while btnEnable is unchecked, whatever number the hidden box still holds.
        /// </summary>
        public int getValue()
        {
            if (this.btnEnable.IsChecked == false)
                return -32768;
            return this.value.getValue();
        }

        public void setValue(int value)
        {
            // setValue(-32768) unchecks the button and collapses the box without touching its
            // number; any other value, for example 150, checks the button, shows the box and
            // passes 150 on.
            if (value == -32768)
            {
                this.btnEnable.IsChecked = false;
                this.value.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.btnEnable.IsChecked = true;
                this.value.Visibility = System.Windows.Visibility.Visible;
                this.value.setValue(value);
            }
        }

        public string InputType
        {
            get { return value.InputType; }
            set { this.value.InputType = value; }
        }


        string communicationName;
        public string AlternameResourceName
        {
            get;
            set;
        }

    }
}
