/*
 * Binds a combo box of integer-tagged items to one device setup value. Items come from addItem,
 * and getValue and setValue map between the selected item's Tag and the stored number, falling
 * back to notFoundDefault when no tag matches. Device configuration events call updateValue, which
 * selects the stored value on the UI thread, while the noevent flag stops that programmatic
 * selection from being written back to the device. Tooltips are either a preset object from
 * setTooltip or are built from string resources and the item that matches the device default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Speedsensor.communication;
using Speedsensor.util;

namespace Speedsensor.component
{
    /// <summary>
    /// Interaction logic for InputSelectionComponent.xaml
    /// </summary>
    public partial class InputSelectionComponent : UserControl
    {
        /// <summary>
        /// The tag that setValue selects when the requested value matches no item.
        /// </summary>
        public int notFoundDefault = 0;

        public InputSelectionComponent()
        {
            InitializeComponent();

            selector.SelectionChanged += OnSelectionChange;
            selector.DropDownOpened += OnDropDownOpened;

            // This is a placeholder tooltip, replaced in OnToolTipOpening.
            selector.ToolTip = " ";
        }


        public static readonly DependencyProperty InputNameProperty =

        DependencyProperty.RegisterAttached(

        "InputName", typeof(string), typeof(InputSelectionComponent),

        new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        public string InputName
        {
            get { return inputName.Content.ToString(); }
            set { inputName.Content = value; }
        }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            InputSelectionComponent component = (InputSelectionComponent)source;

            component.InputName = (string)e.NewValue;
        }

        private string communicationName = null;

        public string CommunicationName
        {
            set
            {
                communicationName = value;

                if (communicationName != null && communicationName != "")
                {
                    Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
            get
            {
                return communicationName;
            }
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // A tooltip given through setTooltip takes precedence over the generated one.
            if (tooltip != null)
            {
                selector.ToolTip = tooltip;
                return;
            }

            if (communicationName != null && communicationName != "")
            {
                // The default's text is the Content of the first item whose Tag equals the device
                // default; with no match, the default line ends empty.
                long defaultKey = Device.getInstance().getConfigDefaultValue(communicationName).Value;

                string def = "";
                foreach (ComboBoxItem item in selector.Items)
                {
                    if ((int)item.Tag == defaultKey)
                    {
                        def = item.Content.ToString();
                        break;
                    }
                }

                string tooltip = StringResource.getString(communicationName + ".info");
				if (tooltip == "")
				{
					tooltip = StringResource.getResourceString("TOOLTIP_MISSING");
				}

				selector.ToolTip = UITool.createTooltip(tooltip, StringResource.getString(communicationName),
					StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + def);
                
			}
		}

		private void OnDropDownOpened(object sender, EventArgs e)
        {
            if (DropDownOpened != null)
                DropDownOpened(this, EventArgs.Empty);
        }
        public event EventHandler DropDownOpened;

        private void OnSelectionChange(object sender, EventArgs e)
        {
            // noevent is true while setValue changes the selection, so values set that way, such
            // as those loaded from the device, are not written back; ValueChange is raised either
            // way.
            if (CommunicationName != null && CommunicationName != "" && !noevent)
            {
                Device.getInstance().setConfigValue(CommunicationName, getValue());
            }

            if (ValueChange != null)
                ValueChange(this, EventArgs.Empty);
        }

        public event EventHandler ValueChange;

        /// <summary>
        /// True only while setValue runs.
        /// </summary>
        bool noevent = false;

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

		public void updateValue()
		{
			if (Dispatcher.CheckAccess())
			{
				internal_updateValue();
			}
			else
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					internal_updateValue();

				}));
			}
		}

		private void internal_updateValue()
        {
            // A null from the device leaves the selection unchanged; otherwise the long is
            // narrowed to int.
            long? rawValue = Device.getInstance().getConfigValue(CommunicationName);
            if (rawValue.HasValue)
            {
                int value = (int)rawValue.Value;
                setValue(value);

            }
        }

        public int SelectorWidth
        {
            get { return (int)selector.Width; }
            set { selector.Width = value; }
        }
        /// <summary>
        /// The Tag is boxed as an int; the (int) Tag casts elsewhere rely on every item coming from
        /// here.
        /// </summary>
        public void addItem(int key, string text)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Tag = key;
            item.Content = text;

            selector.Items.Add(item);
        }

        public int itemCount()
        {
            return selector.Items.Count;
        }

        public ComboBoxItem getItemByIndex(int index)
        {
            return (ComboBoxItem)selector.Items[index];
        }

        public ComboBoxItem getItemByID(int id)
        {
            foreach (ComboBoxItem item in selector.Items)
            {
                if ((int)item.Tag == id)
                {
                    return item;
                }
            }
            return null;
        }

        public int getValue()
        {
            // With nothing selected this returns 0, the same value as an item tagged 0.
            if (selector.SelectedItem is ComboBoxItem)
            {
                ComboBoxItem item = (ComboBoxItem)selector.SelectedItem;
                return (int)item.Tag;
            }

            return 0;
        }

        public void setValue(int value)
        {
            // WPF raises SelectionChanged inside the SelectedIndex assignment, so the flag must be
            // set before the loop.
            noevent = true;

            bool setOk = false;
            for (int i = 0; i < selector.Items.Count; i++)
            {
                ComboBoxItem item = (ComboBoxItem)selector.Items[i];

                if ((int)item.Tag == value)
                {
                    selector.SelectedIndex = i;
                    setOk = true;
                    break;
                }
            }

            // Example: with tags 0, 1, 2 and notFoundDefault 0, setValue(5) finds no match and
            // calls setValue(0), which selects the first item.
            if (!setOk && value != notFoundDefault)
            {
                // Recursion with the fallback tag, once: a fallback that is no item tag selects
                // nothing.
                setValue(notFoundDefault);
            }

            noevent = false;
        }

        /// <summary>
        /// Preset tooltip content; null means the tooltip is built from resources on opening.
        /// </summary>
        object tooltip = null;

        public void setTooltip(object tooltip)
        {
            this.tooltip = tooltip;
        }
    }
}
