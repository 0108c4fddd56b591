/*
 * Shows one numeric configuration setting as a label plus an inner number control, bound through
 * CommunicationName to a field of the "Configuration" message. Setting CommunicationName copies
 * that field's range into the control and subscribes to the device's configuration-available
 * event, which later pulls the stored value into the control through updateValue on the UI thread.
 * Edits flow the other way: OnValueChange writes the number to the device, then raises this
 * control's ValueChange. Tooltip text is assembled from string resources when the tooltip opens or
 * the info button is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Ixridor_1_1_1.util;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;

namespace Ixridor_1_1_1.component
{
    public partial class InputNumberComponent : UserControl
    {
        /// <summary>
        /// Registered as attached with a default of "def"; the change callback forwards each new
        /// value to InputName, which writes it into the label.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputNumberComponent), new FrameworkPropertyMetadata("def", OnInputNameChanged));

        private string communicationName;

        public event EventHandler ValueChange;

        public InputNumberComponent()
        {
            InitializeComponent();
            // Every edit in the inner control is routed through OnValueChange, so user input
            // reaches the device without any extra wiring.
            this.value.ValueChange += new EventHandler(this.OnValueChange);

            this.value.setToolTip(" ", "", "");
            // Starts as "" so the tooltip code keeps using communicationName until an alternate
            // name is assigned.
            AlternameResourceName = "";
            if (!IxridorInterface.touchInput)
                info.Visibility = Visibility.Collapsed;
        }


        public String InputName {
            get { return inputName.Content.ToString(); }
            set { inputName.Content = value; }
        }

        /// <summary>
        /// Appended after a space to both the default and the range in the tooltip; left null, no
        /// unit is shown.
        /// </summary>
        public String Unit { get; set; }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            ((InputNumberComponent)source).InputName = (string)e.NewValue;
        }

        public string CommunicationName
        {
            get { return communicationName; }
            set { 
                 communicationName = value;

                 if (communicationName != null && communicationName != "")
                 {
                      // Range comes from the "Configuration" message definition; the casts to int
                      // assume limits fit in an int.
                      MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);
                      // The same lookup runs again each time the tooltip is built, so the range
                      // stays in step with the message definition.
                      long min = field.getMinValue();
                      long max = field.getMaxValue();
   
                      this.value.MinValue = (int)min; 
                      this.value.MaxValue = (int)max; 

                      // Only the first-configuration event is wired here; later changes need
                      // registerValueChange.
                      IxridorDevice.getInstance().SystemConfigAvailable += new EventHandler(this.OnSystemConfiguration);

                 }
            }
        }
       /// <summary>
       /// Each call adds another handler, so calling it twice makes every configuration change
       /// refresh this control twice.
       /// </summary>
       public void registerValueChange() {
                 IxridorDevice.getInstance().SystemConfigChanged += new EventHandler(this.OnSystemConfiguration);
       }
       /// <summary>
       /// Also called directly from OnInfoPressed with null arguments, which is why neither
       /// argument is read.
       /// </summary>
       private void OnToolTipOpening(object sender, ToolTipEventArgs e) {

                 if (communicationName != null && communicationName != "")
                 {
                      MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);
                      long min = field.getMinValue();
                      long max = field.getMaxValue();

                      this.value.MinValue = (int)min; 
                      this.value.MaxValue = (int)max; 

                      // The indexer throws if the key has no default entry.
                      long defaultValue = ConfigurationDefaultValues.getDefaults()[communicationName];

                      // Servo values are shown halved, e.g. a range 0..2000 with default 1000
                      // appears as 0..1000 with default 500.
                      if (InputType == "servo")
                      {
                                  min /= 2;
                                  max /= 2;
                                  defaultValue /= 2;
                      }

                      string resourceName = communicationName;
                      // An alternate name replaces the key only for the info text and label
                      // lookup, not for device communication.
                      if (AlternameResourceName != "")
                      {
                           resourceName = AlternameResourceName;
                      }

                      string infoText = StringResource.getString(resourceName + ".info");
                      // An empty lookup result counts as missing, and the shared missing-tooltip
                      // text is shown instead.
                      if ( infoText == "")
                      {
                           infoText = StringResource.getResourceString("TOOLTIP_MISSING");
                      }
                      string infoUnit = "";
                      if (Unit != null && Unit != "")
                      {
                           infoUnit = Unit + " ";
                      }

                      // "\r" splits the default line from the range line in the tooltip.
                      this.value.setToolTip( infoText, StringResource.getString(resourceName), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + defaultValue + infoUnit + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + min + ".." + max + infoUnit);
                 }
        }

       private void OnInfoPressed(object sender, MouseButtonEventArgs e)
       {
      		// The constructor's placeholder tooltip is not a ToolTip instance, so the full tooltip
      		// is built on first press.
      		if (this.value.ToolTip == null || !(this.value.ToolTip is ToolTip)) {
				    OnToolTipOpening(null, null);
			  }
              // At this point the tooltip has been built either earlier or just above, so
              // getToolTip is expected to return it.
              this.value.getToolTip().IsOpen = true;
              this.info.Focusable = true;
              this.info.Focus();

              // The handler is removed on focus loss, so each press adds one and at most one stays
              // attached.
              this.info.LostFocus += new RoutedEventHandler(OnInfoFocusLost);
       }

       private void OnInfoFocusLost(object sender, EventArgs e) { 
              this.value.getToolTip().IsOpen = false;
              // Removing a fresh delegate with the same target and method detaches the one added
              // in OnInfoPressed.
              this.info.LostFocus -= new RoutedEventHandler(OnInfoFocusLost);
       }

        /// <summary>
        /// Serves both SystemConfigAvailable and, after registerValueChange, SystemConfigChanged.
        /// </summary>
        private void OnSystemConfiguration(object sender, EventArgs e) {
                updateValue();
        }
        private void internal_updateValue() {
                    Nullable<long> value;
                    // A null result means the device holds no value for this key, and the control
                    // keeps whatever it showed before.
                    value = IxridorDevice.getInstance().getConfigValue(CommunicationName);
                    if ( value != null) {
                        // The device value is a long and is narrowed to int for the control,
                        // matching the int casts applied to the range.
                        setValue( (int)((Int64)value) );
                    } 
        }
        public void updateValue() {
                // Runs inline when already on the UI thread, otherwise posts to it.
                if (this.Dispatcher.CheckAccess() == true)  {
                    internal_updateValue();
                }
                else {
                    this.Dispatcher.BeginInvoke(new System.Action(() => { 
                         internal_updateValue();
                    }));
                }
        }






        /// <summary>
        /// The device is updated before listeners are told, so a ValueChange handler that reads the
        /// device sees the new value.
        /// </summary>
        private void OnValueChange(object sender, EventArgs e) {
            if (CommunicationName != null && CommunicationName != "")
            {
                // The device receives the raw number; the servo halving applies only to the
                // tooltip text.
                IxridorDevice.getInstance().setConfigValue(CommunicationName, getValue() );
            }

            if (ValueChange != null)
            {
                ValueChange.Invoke(this, EventArgs.Empty);
            }
                

        }

        public int getValue()
        {
            return value.getValue();
        }

        public void setValue( int value )
        {
            this.value.setValue( value );
        }

        /// <summary>
        /// Stored on the inner control; the value "servo" switches on the halving used in the
        /// tooltip text.
        /// </summary>
        public string InputType
        {
            set {
                this.value.InputType = value;
            }
            get { return this.value.InputType; }
        }

       /// <summary>
       /// Despite the name, this sets the inner control's Background, while NumberBackground below
       /// sets its own number background.
       /// </summary>
       public Brush NumberBorder
        {
            set {
                this.value.Background = value;
            }
            get { return this.value.Background; }
        }

       public Brush NumberBackground
        {
            set {
                this.value.NumberBackground = value;
            }
            get { return this.value.NumberBackground; }
        }
        /// <summary>
        /// Used only to pick string resource keys; the device is always addressed through
        /// CommunicationName.
        /// </summary>
        public string AlternameResourceName { get; set; }
    }

}
