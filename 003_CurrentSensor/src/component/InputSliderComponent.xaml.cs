using System.Windows;
using System.Windows.Controls;
using CurrentSensor.util;
using System;
using CurrentSensor.communication;

namespace CurrentSensor.component
{
    /// <summary>
    /// Interaction logic for InputSliderComponent.xaml
    /// </summary>
    public partial class InputSliderComponent : UserControl
    {
        /// <summary>
        /// A slider and a NumberBox showing the same value, optionally linked to one board
        /// variable.
        /// </summary>
        public InputSliderComponent()
        {
            // updating is raised while the XAML loads, so ValueChanged events fired during
            // InitializeComponent do not write to the board.
            updating = true;
			InitializeComponent();
            updating = false;

            // Default range 0..100 until CommunicationName supplies the board variable's limits.
            CommunicationMinValue = 0;
            CommunicationMaxValue = 100;

            value.setToolTip(" ", "", "");

			// Show something when the mouse pointer does not point at a slider.
            slider.ToolTip = " ";
		}

        // Implementation of the value change event of the slider.
        private void OnSliderValueChanged(object sender,
			RoutedPropertyChangedEventArgs<double> e) {
            // The NumberBox applies its own InputType conversion and clamping to this value.
            value.setValue((int) slider.Value);
            
			// If a board variable was set up and the sensor shall update the
			// board, do it.
			if (CommunicationName != null && CommunicationName != "" &&
				!updating) {
                // setValue() and the range setters raise updating, so only user moves are written
                // to the device.
                Device.getInstance().setConfigValue(CommunicationName,
                    getValue());
            }
		}

        // Implementation of the event when the textbox has been updated by
        // the user typing in values.
		private void OnTextBoxValueChange(object sender, EventArgs e) {
            // Setting slider.Value raises OnSliderValueChanged, which can also write to the
            // device.
            slider.Value = value.getValue();
            
			// If a board variable was set up and the sensor shall update the
			// board, do it.
			if (CommunicationName != null && CommunicationName != "" &&
				!updating) {
                Device.getInstance().setConfigValue(CommunicationName,
					getValue());
            }
		}

		// InputName property.
		public string InputName {
			get { return inputName.Content.ToString(); }
			set { inputName.Content = value; }
		}

		// Dependency property to enable binding to the InputName property.
		public static readonly DependencyProperty InputNameProperty =
			DependencyProperty.RegisterAttached("InputName", typeof(string),
			typeof(InputSliderComponent), new FrameworkPropertyMetadata("def",
			OnInputNameChanged));

		// Set the InputName from the property value when the
		// property was changed.
		private static void OnInputNameChanged(DependencyObject source,
			DependencyPropertyChangedEventArgs e) {
			InputSliderComponent component =
				(InputSliderComponent) source;
			component.InputName = ((string) e.NewValue);
		}

        // Identifier of the connected board variable.
		private string communicationName;

		// Minimum value of the slider and the connected board variable.
        private int minValue;
		
		// Global flag that is set while the widget is updated to prevent
		// infinite loops.
		private bool updating;

		// Name of the connected board variable.
        public string CommunicationName {
            get {
				return this.communicationName;
			}

            // updating stays raised while the range changes, because changing the slider's Minimum
            // or Maximum can clamp its value and fire ValueChanged.
            set {
				// Yes, we are updating.
				this.updating = true;
				
				// Remember the new board variable name.
                this.communicationName = value;
				
				// If the new name is not empty...
                if (this.communicationName != null &&
					this.communicationName != "") {
					// ...get the board message object...
                    MessageFactory.Message msg =
						MessageFactory.getInstance().getMessage(
							"SetupMessage");
					
					// ...get the connected board variable field...
                    MessageFactory.Field field =
						msg.getField(this.communicationName);
                    
					// ...get the variable's minimum and maximum values...
                    int min = (int) field.getMinValue();
                    // The field limits are cast to int, so the board variable must fit the int
                    // range.
                    int max = (int) field.getMaxValue();

                    // ...and set up the sensor's value ranges from them.
					this.minValue = min;
					this.maxValue = max;
		            this.value.MinValue = min;
		            this.value.MaxValue = max;
					this.slider.Minimum = min;
                    this.slider.Maximum = max;
					
					// Subscribe to the SystemConfigAvailable event of the
					// device to be able to update the input from the board
					// configuration.
					Device.getInstance().SystemConfigAvailable +=
						new EventHandler(OnSystemConfiguration);
                }

				// We are done updating.
				this.updating = false;
            }
        }

        /// <summary>
        /// Also refreshes on SystemConfigChanged, not only on SystemConfigAvailable. Each call adds
        /// another handler.
        /// </summary>
        public void registerValueChange() {
            Device.getInstance().SystemConfigChanged +=
					new EventHandler(OnSystemConfiguration);
        }

        // Implementation of the tooltip opening event.
		private void OnToolTipOpening(object sender, ToolTipEventArgs e) {
                // The range is read again from the message definition each time, so the tooltip
                // and the limits follow the current field definition.
                if (communicationName != null &&
					communicationName != "") {
					// So, we have a variable name.
					try {
                        // Get the board message and variable object.
                        MessageFactory.Message msg =
							MessageFactory.getInstance().getMessage(
								"SetupMessage");
                        MessageFactory.Field field =
							msg.getField(communicationName);
                        
						// Get the ranges from the variable.
						int min = (int) field.getMinValue();
                        int max = (int) field.getMaxValue();
                        minValue = min;
                        maxValue = max;
                        value.MinValue = min;
                        slider.Minimum = min;
                        value.MaxValue = max;
                        slider.Maximum = max;
                    
						// Get default value.
                        long defVal = ConfigurationDefaultValues.getDefaults()[
							this.communicationName];

						// For servo inputs the tooltip shows half of every stored value. For
						// example, a range of 0..1000 with default 300 is shown as 0..500 with
						// default 150.
						if (InputType == "servo") {
							min /= 2;
							max /= 2;
							defVal /= 2;
						}

						// Create unit text string.
                        string unit = "";
                        if (Unit != null && Unit != "")
                            unit = Unit + " ";

                        string desc = StringResource.getString(
							this.communicationName + ".info");
                        string name = StringResource.getString(
							this.communicationName);
                        string range = StringResource.getResourceString(
								"TOOLTIP_DEFAULT") + " " + defVal + unit +
								"\r" + StringResource.getResourceString(
								"TOOLTIP_RANGE") + " " + min +
								".." + max + unit;
                        // An empty description gets the TOOLTIP_MISSING note.
                        if (desc == "")
							desc = StringResource.getResourceString(
								"TOOLTIP_MISSING");

						// Create the tooltips for the NumberBox...
                        value.setToolTip(desc, name, range);

                        // ...and the slider.
						slider.ToolTip = UITool.createTooltip(desc, name,
							range);
                    } catch (Exception) {
						// If the variable or the minimum and maximum values
						// were not available, show a tooltip without this info.
                        string desc = StringResource.getString(
							this.communicationName + ".info");
                        // Any failure above, such as an unknown field or a missing default, leaves
                        // a tooltip with a name and description but no range.
                        if (desc == "")
							desc = StringResource.getResourceString(
								"TOOLTIP_MISSING");

                        value.setToolTip(desc,
							StringResource.getString(this.communicationName), "");
						slider.ToolTip = UITool.createTooltip(desc,
							StringResource.getString(this.communicationName), "");
                    }
				}
		}

		// Implementation of the event when a new board configuration is
		// available.
		private void OnSystemConfiguration(object sender, EventArgs e) {
			updateValue();
		}

		// Update the input from the board configuration.
		private void internal_updateValue() {
			// If a new board configuration is available, update the input.
			var value = Device.getInstance().getConfigValue(CommunicationName);
			// A missing configuration value leaves the input unchanged.
			if (value.HasValue)
				setValue((int) value.Value);
		}

		// Wrapper for the method to update the input from the board
		// configuration that avoids cross-thread changes on the
		// UI widgets. If the calling thread does not match the UI thread,
		// the dispatcher is called to invoke the update.
		public void updateValue()
		{
			if (this.Dispatcher.CheckAccess()) {
				internal_updateValue();
				return;
			}

			// The update is queued asynchronously when called from a non-UI thread.
			this.Dispatcher.BeginInvoke(
				(Action) (() => internal_updateValue()));
		}

		// Getter and setter for the up-to-date input value
        public int CommunicationValue {
            get { return getValue(); }
            set { setValue(value); }
        }

		// Getter for the minimum value
        public int CommunicationMinValue {
            get { return this.minValue; }
            set {
				updating = true;
                this.minValue = value;
                this.slider.Minimum = value;
                this.value.MinValue = value;
				updating = false;
			}
        }
        
        // The maximum value
        private int maxValue =  Int32.MaxValue;

		// Getter for the maximum value
        public int CommunicationMaxValue {
            get { return this.maxValue; }
            set {
				updating = true;
				this.maxValue = value;
                this.slider.Maximum = value;
                this.value.MaxValue = value;
				updating = false;
			}
        }

        // Get the slider input value
        public int getValue() {
            return (int) slider.Value;
        }

        // Set the slider input value
        public void setValue(int value) {
            // The value is clamped to [minValue, maxValue] before display, so the board value may
            // be shown clamped.
            if (value < minValue)
                value = minValue;
            if (value > maxValue)
                value = maxValue;

			// While updating is raised, the slider's ValueChanged handler does not write back to
			// the board.
			updating = true;
			this.value.setValue(value);
			this.slider.Value = value;
			updating = false;
        }

        // Input type property
        public string InputType {
            get { return value.InputType; }
            set { this.value.InputType = value; }
        }

		// Getter and setter for the unit suffix
        public string Unit { get; set; }
    }
}
