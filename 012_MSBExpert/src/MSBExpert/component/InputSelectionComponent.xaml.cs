using MSBExpert.util;
using System;
using System.Windows;
using System.Windows.Controls;
using MSBExpert.communication;

namespace MSBExpert.component
{
	/// <summary>
	/// Interaction logic for InputSelectionComponent.xaml
	/// </summary>
	public partial class InputSelectionComponent : UserControl
	{
        /// <summary>
        /// A ComboBox selector with an optional link to one board configuration value: user choices
        /// are written to the device, and new configurations are shown without being written back.
        /// </summary>
        public InputSelectionComponent()
        {
            InitializeComponent();
        
			// Subscribe to the events offered by the ComboBox.
            selector.SelectionChanged += OnSelectionChange;
			// Only forwarded to subscribers of DropDownOpened; the control itself does nothing
			// when the list opens.
			selector.DropDownOpened += OnDropDownOpened;
		
			// Show something when the mouse pointer does not point at a
			// combobox item.
			selector.ToolTip = " ";
			// The tooltip logic compares against "", so the alternate name must not stay null.
			AlternameResourceName = "";
        }

        // The delegate for the DropDownOpened event.
		private EventHandler DropDownOpenedDelegate;

        // The delegate for the SelectionChanged event.
		private EventHandler SelectionChangedDelegate;

		// Implementation of the DropDownOpened event.
		public event EventHandler DropDownOpened {
			add { this.DropDownOpenedDelegate += value; }
			remove { this.DropDownOpenedDelegate -= value; }
		}

		// Implementation of the SelectionChanged event.
		public event EventHandler ValueChange {
			add { this.SelectionChangedDelegate += value; }
			remove { this.SelectionChangedDelegate -= value; }
		}

		// InputName property.
		public string InputName {
			get { return inputName.Content.ToString(); }
			set { inputName.Content = value; }
		}

		// Dependency property to enable binding to the InputName property.
		public static readonly DependencyProperty InputNameProperty =
			DependencyProperty.RegisterAttached("InputName", typeof(string),
			typeof(InputSelectionComponent), new FrameworkPropertyMetadata(
				"def", OnInputNameChanged));

		// Set the InputName from the property value when the
		// property was changed.
		private static void OnInputNameChanged(DependencyObject source,
			DependencyPropertyChangedEventArgs e) {
			InputSelectionComponent component =
				(InputSelectionComponent) source;
			component.InputName = ((string) e.NewValue);
		}

		// Caption set from XAML (ContentTop, a DynamicResource), shown as InputName.
		public static readonly DependencyProperty ContentTopProperty =
			DependencyProperty.RegisterAttached("ContentTop", typeof(string),
			typeof(InputSelectionComponent), new FrameworkPropertyMetadata(
				"", OnInputNameChanged));

		public string ContentTop {
			get { return InputName; }
			set { InputName = value; }
		}

		// Width of the caption, i.e. the x position of the selector.
		public double HintX {
			get { return inputName.Width; }
			set { inputName.Width = value; }
		}

		// The XAML name of the ValueChange event.
		public event EventHandler SelectionChanged {
			add { ValueChange += value; }
			remove { ValueChange -= value; }
		}

		// Identifier of the connected value of the board.
		private string communicationName;
	
		// Indicates whether the combobox's SelectionChanged event should
		// be ignored. This is set to true if the input shall be updated
		// from the board configuration.
		private bool noevent = false;

		// Name of the connected value of the board.
		public string CommunicationName {
			get { return this.communicationName; }
			set { // Remember the new value.
				// Every non-empty assignment adds another SystemConfigAvailable handler to the
				// device.
				this.communicationName = value;

				// If the new value is not empty, subscribe to the
				// SystemConfigAvailable event of the device to be
				// able to update the input from the board configuration.
				if (this.communicationName != null &&
				    this.communicationName != "")
					Device.getInstance().SystemConfigAvailable +=
						new EventHandler(OnSystemConfiguration);
			}
		}

        // Tooltip content.
		private object tooltip = null;

		// Implementation of the tooltip opening event.
		private void OnToolTipOpening(object sender, ToolTipEventArgs e) {
			// A tooltip set through setTooltip() takes precedence over the one built from the
			// board variable.
			if (this.tooltip != null) {
				// If an arbitrary tooltip content was set, use it.
				this.selector.ToolTip = this.tooltip;
				return;
			}
				
			if (this.communicationName != null &&
				this.communicationName != "") {
					// Get the default value of the connected board variable.
					long defaultValue =
						Device.getInstance().getConfigDefaultValue(
							CommunicationName).Value;

					// Find the active item of the combobox to get the
					// short primary input description for the tooltip.
					string textValue = "";
					// Every item Tag must be a boxed int, as set by addItem(); other content makes
					// this cast throw. If no item matches the default, textValue stays "".
					foreach (ComboBoxItem item in selector.Items)
						if ((int) item.Tag == defaultValue) {
							textValue = item.Content.ToString();
							break;
						}

                    string resourceName = this.communicationName;

                    // The description text may come from a different resource key, but the header
                    // always uses communicationName.
                    if (AlternameResourceName != "")
                    {
                        resourceName = AlternameResourceName;
                    }
				
					// Read long primary input description.
					string description =
						StringResource.getString(resourceName + ".info");
					
					// Add a note when the description was not set up.
					if (description == "")
						description = StringResource.getResourceString(
							"TOOLTIP_MISSING");

					// Create the tooltip.
					selector.ToolTip =
						UITool.createTooltip(description,
						StringResource.getString(this.communicationName),
						StringResource.getResourceString("TOOLTIP_DEFAULT") +
							" " + textValue);
			}
		}

		// Implementation of the UI event for opening the dropdown menu.
		private void OnDropDownOpened(object sender, EventArgs e) {
			// Call the delegate.
			if (this.DropDownOpenedDelegate != null)
				this.DropDownOpenedDelegate(this, EventArgs.Empty);
		}

		// Implementation of the UI event for changing the input selection.
		private void OnSelectionChange(object sender, EventArgs e) {
			// If a value name was specified and the sensor shall react to the
			// input change, update the device.
			if (this.CommunicationName != null &&
				this.CommunicationName != "" && !this.noevent) {
				// Only user changes reach the board; setValue() sets noevent to suppress the write
				// when the change comes from the board configuration.
				Device.getInstance().setConfigValue(
					this.CommunicationName, getValue());
			}

			// Call the delegate.
			if (this.SelectionChangedDelegate != null)
				this.SelectionChangedDelegate(this, EventArgs.Empty);
		}

		// Implementation of the event of a new system configuration
		// from the board.
		private void OnSystemConfiguration(object sender, EventArgs e) {
			// This may arrive on a non-UI thread, so it goes through the dispatcher wrapper.
			updateValue();
		}

		// Update the input from the board configuration.
		private void internal_updateValue() {
			// If a new system configuration variable is available,
			// update the input widgets.
			var value = Device.getInstance().getConfigValue(CommunicationName);
			// With no configuration value known, the current selection is kept.
			if (value.HasValue)
				setValue((int) value.Value);
		}

		// Wrapper for the method to update the input from the board
		// configuration that avoids cross-thread changes on the
		// UI widgets. If the calling thread does not match the UI thread,
		// the dispatcher is called to invoke the update.
		public void updateValue() {
			if (this.Dispatcher.CheckAccess()) {
				internal_updateValue();
				return;
			}

			// It is queued asynchronously, so the selection changes after this call returns.
			this.Dispatcher.BeginInvoke(
				(Action) (() => internal_updateValue()));
		}

        public int SelectorWidth
        {
            get { return (int) selector.Width; }
            set { selector.Width = value; }
        }
        /// <summary>
        /// If not empty, this replaces communicationName as the key for the ".info" description
        /// only.
        /// </summary>
        public string AlternameResourceName { get;set; }
        // Add an item to the selector combobox.
        public void addItem(int key, string text)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Tag = key;
            item.Content = text;
            
            selector.Items.Add(item);
        }

        // Get the number of entries in the selector combobox.
        public int itemCount()
        {
            return selector.Items.Count;
        }

        // Get a combobox entry by its index.
        public ComboBoxItem getItemByIndex(int index)
        {
            return (ComboBoxItem) selector.Items[index];
        }

        // Get a combobox entry by its ID (which has to be 'key' while
        // calling addItem()).
        public ComboBoxItem getItemByID(int id)
        {
            foreach (ComboBoxItem item in selector.Items)
                if ((int) item.Tag == id)
                    return item;
            // Null means no item has this key.
            return null;
        }

        // Get the ID (aka key aka primary input) of the active combobox
        // entry.
        public int getValue()
        {
            ComboBoxItem item = selector.SelectedItem as ComboBoxItem;
            if (item != null)
                return (int) item.Tag;
        
            // With nothing selected this returns 0, which cannot be told apart from an item keyed
            // 0.
            return 0;
        }

        /// <summary>
        /// The key selected when setValue() gets a key with no item. If this key also has no item,
        /// the recursion stops because value then equals notFoundDefault, and the selection is left
        /// unchanged.
        /// </summary>
        public int notFoundDefault; 
        // Sets the active combobox entry by the ID (aka key or primary input)
        // given to the function 'addItem()'.
        public void setValue(int value)
        {
            // Whenever this function is executed the 'noevent' variable
            // has to be set to true to avoid updating the board when the 
            // combobox entry is changed by this function call. [Due to the
            // graphical updating of the new item an event would be fired.]
            noevent = true;

            bool found = false;
            for (int i = 0; i < selector.Items.Count; ++i)
            {
                ComboBoxItem item = (ComboBoxItem) selector.Items[i];

                if ((int) item.Tag == value)
                {
                    selector.SelectedIndex = i;
                    found = true;
                    break;
                }
            }

            // The recursive call clears noevent before this frame does. Either way noevent is
            // false once the outer call returns.
            if (!found && value != notFoundDefault)
                setValue(notFoundDefault);

            noevent = false;
        }

        // Set an arbitrary tooltip content.
		public void setTooltip(object tooltip) {
			this.tooltip = tooltip;
		}
	}
}
