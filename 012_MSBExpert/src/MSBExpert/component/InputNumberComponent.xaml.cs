/*
 * Wraps a numeric entry box with a caption and a unit label, and binds it to one named board
 * configuration value. Setting CommunicationName reads that field's min and max from the
 * "SetupMessage" description and applies them to the box. It also subscribes to the device's
 * SystemConfigAvailable event, whose handler refills the box from the device configuration on the
 * UI thread. Each ValueChange of the box is written back to the device under the same name and
 * then raised again to listeners of this control. The tooltip is built when it opens, from string
 * resources, the configured default and the field's range, converted for display by the input
 * type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MSBExpert.util;
using MSBExpert.communication;

namespace MSBExpert.component
{
    /// <summary>
    /// Interaction logic for InputNumberComponent.xaml
    /// </summary>
    public partial class InputNumberComponent : UserControl
    {

        //constructor
        public InputNumberComponent()
        {
            InitializeComponent();

            // Routes every change of the inner number box through OnValueChange, which writes to
            // the device before notifying outside listeners.
            value.ValueChange += new EventHandler(OnValueChange);

            // Puts a one-space placeholder into the box's tooltip; the real text is built in
            // OnToolTipOpening.
            value.setToolTip(" ", "", "");
            // Empty means resource strings are looked up under CommunicationName; the tooltip code
            // compares against "", not null.
            AlternameResourceName = "";
        }

        public string InputName
        {
            get { return this.inputName.Content.ToString(); }
            set { this.inputName.Content = value; }
        }

        /// <summary>
        /// The "def" default is only metadata: the callback runs on a change, so the caption keeps
        /// its XAML content until a value is set.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputNumberComponent),
             new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberComponent obj = ((InputNumberComponent)source);

            obj.InputName = (string)e.NewValue;
        }

        // Caption and unit set from XAML (ContentTop, ContentLeft; DynamicResources).
        public static readonly DependencyProperty ContentTopProperty = DependencyProperty.RegisterAttached("ContentTop", typeof(string), typeof(InputNumberComponent),
             new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnInputNameChanged)));

        /// <summary>
        /// ContentTop has no storage of its own; it reads and writes the same caption label as
        /// InputName.
        /// </summary>
        public string ContentTop
        {
            get { return InputName; }
            set { InputName = value; }
        }

        public static readonly DependencyProperty ContentLeftProperty = DependencyProperty.RegisterAttached("ContentLeft", typeof(string), typeof(InputNumberComponent),
             new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnContentLeftChanged)));

        private static void OnContentLeftChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((InputNumberComponent)source).ContentLeft = (string)e.NewValue;
        }

        public string ContentLeft
        {
            get { return Unit; }
            // Unit is kept separately because the tooltip appends it, plus a space, to the default
            // and range numbers.
            set { Unit = value; unit.Content = value; }
        }

        // Width of the caption, i.e. the x position of the number box.
        public double HintX
        {
            get { return inputName.Width; }
            set { inputName.Width = value; }
        }

        // Column widths: caption, number box, unit, rest.
        public double Col0 { get { return grid.ColumnDefinitions[0].Width.Value; } set { grid.ColumnDefinitions[0].Width = new GridLength(value); } }
        /// <summary>
        /// These setters, like Col0's, replace the width with an absolute pixel GridLength; the
        /// getters return only the GridLength's number, which for a star or Auto column is not
        /// pixels. The grid needs at least four column definitions.
        /// </summary>
        public double Col1 { get { return grid.ColumnDefinitions[1].Width.Value; } set { grid.ColumnDefinitions[1].Width = new GridLength(value); } }
        public double Col2 { get { return grid.ColumnDefinitions[2].Width.Value; } set { grid.ColumnDefinitions[2].Width = new GridLength(value); } }
        public double Col3 { get { return grid.ColumnDefinitions[3].Width.Value; } set { grid.ColumnDefinitions[3].Width = new GridLength(value); } }

        // The XAML name of the ValueChange event.
        public event EventHandler SelectionChanged
        {
            // Forwards to the ValueChange field event, so SelectionChanged and ValueChange share
            // one list of handlers.
            add { ValueChange += value; }
            remove { ValueChange -= value; }
        }

        //communicationnname definer in xml
        string communicationName;
        public string CommunicationName
        {
            get { return communicationName; }
            set
            {
                communicationName = value;
                // Null or empty only stores the name: no range is read and no event is subscribed.
                if (!(communicationName == null || communicationName == ""))
                {
                    MessageFactory.Message setupMessage = MessageFactory.getInstance().getMessage("SetupMessage");
                    MessageFactory.Field field = setupMessage.getField(communicationName);
                    long min = field.getMinValue();
                    long max = field.getMaxValue();

                    // Narrowing casts: the field limits are long, the box takes int.
                    this.value.MinValue = (int)min;
                    this.value.MaxValue = (int)max;

                    // Each non-empty assignment adds another handler, so setting the name twice
                    // refreshes twice per event.
                    Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }

        }
        public static readonly DependencyProperty CommunicationNameProperty = DependencyProperty.RegisterAttached("CommunicationName", typeof(string), typeof(InputNumberComponent),
 new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnCommunicationNameChanged)));

        /// <summary>
        /// As with InputNameProperty, the "def" default never reaches this callback, so no field
        /// lookup happens until a name is set.
        /// </summary>
        private static void OnCommunicationNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputNumberComponent obj = ((InputNumberComponent)source);

            obj.CommunicationName = (string)e.NewValue;
        }


        /// <summary>
        /// Adds refreshes on later configuration changes, on top of first availability; each call
        /// adds one more handler.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }


        //Hent settings min, max, default fra communication
        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Min and max are read again on every opening and reapplied to the box.
            if (!(communicationName == null || communicationName == ""))
            {
                MessageFactory.Message setupMessage = MessageFactory.getInstance().getMessage("SetupMessage");
                MessageFactory.Field field = setupMessage.getField(communicationName);
                long min = field.getMinValue();
                long max = field.getMaxValue();
                value.MinValue = (int)min;
                value.MaxValue = (int)max;

                long defaultDefault = ConfigurationDefaultValues.getDefaults()[communicationName];

                // For servo inputs the raw min, max and default are halved with integer division
                // before display, e.g. max 2001 becomes 1000; the box's own limits set above stay
                // unhalved.
                if (InputType == "servo")
                {
                    min = min / 2;
                    max = max / 2;
                    defaultDefault = defaultDefault / 2;
                }

                string nameString = communicationName;
                if (AlternameResourceName != "")
                {
                    nameString = AlternameResourceName;
                }
                // An empty ".info" description falls back to the TOOLTIP_MISSING text.
                string infoToolTip = StringResource.getString(nameString + ".info");
                if (infoToolTip == "")
                {
                    infoToolTip = StringResource.getResourceString("TOOLTIP_MISSING");
                }

                string unit = "";
                if (!(Unit == null || Unit == ""))
                {
                    unit = Unit + " ";
                }

                // The third part gives the default, then a carriage return, then the range; e.g.
                // min 0, max 100, default 50 and Unit "ms" give "50ms " and "0..100ms " after the
                // resource labels.
                value.setToolTip(infoToolTip, StringResource.getString(nameString), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + number2display(defaultDefault) + unit + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + number2display(min) + ".." + number2display(max) + unit);
            }
        }
        private string number2display(long value)
        {
            // Casts back to int and converts by InputType, so the tooltip shows numbers in the
            // same form as the box.
            return NumberBox.convertToDisplay((int)value, this.InputType).ToString();
        }



        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            this.updateValue();
        }

        private void internal_updateValue()
        {
            // A null result means the device holds no value under this name, and the box is left
            // unchanged.
            long? value = Device.getInstance().getConfigValue(this.CommunicationName);
            if (value != null)
            {
                this.setValue((int)value);
            }
        }

        public void updateValue()
        {
            // Device events may arrive off the UI thread; BeginInvoke queues the update, so such
            // callers return before the box changes.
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
        /// <summary>
        /// Writes only when a non-empty name is bound, then raises ValueChange with this control,
        /// not the inner box, as sender.
        /// </summary>
        private void OnValueChange(object sender, EventArgs e)
        {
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

        public int getValue()
        {
            return value.getValue();
        }

        public void setValue(int value)
        {
            this.value.setValue(value);
        }



        /// <summary>
        /// Forwarded to the inner box; it also selects the display conversion in number2display and
        /// the servo halving in the tooltip.
        /// </summary>
        public string InputType
        {
            get { return value.InputType; }
            set { this.value.InputType = value; }
        }


        /// <summary>
        /// When not empty, replaces CommunicationName as the key for the tooltip's title and
        /// description strings; the default is still looked up under CommunicationName.
        /// </summary>
        public string AlternameResourceName
        {
            get;
            set;
        }

    }
}
