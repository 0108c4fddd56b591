/*
 * Builds a labelled drop-down that is bound to one named device configuration value. Callers fill
 * it with addItem key/text pairs and then assign CommunicationName. After that, a user's choice is
 * written to IxridorDevice as the selected key, and a SystemConfigAvailable event reads the stored
 * value back and selects the item with the matching key. The noevent flag marks selections made by
 * code, so that reading a value back does not write it to the device again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.component
{
    /// <summary>
    /// Interaktionslogik für InputSelectionComponent.xaml
    /// </summary>
    public partial class InputSelectionComponent : UserControl
    {
        /// <summary>
        /// The default "def" is handed to OnInputNameChanged, which copies each new value into the
        /// visible label.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty =
            System.Windows.DependencyProperty.RegisterAttached("InputName", typeof(String), typeof(InputSelectionComponent), new FrameworkPropertyMetadata("def", OnInputNameChanged));

        public InputSelectionComponent()
        {
            InitializeComponent();
            // The change handler is attached after InitializeComponent, so selections made while
            // the markup loads are not seen.
            selector.SelectionChanged += new SelectionChangedEventHandler(OnSelectionChange);

            // A non-empty placeholder lets the tooltip open at all, so OnToolTipOpening can
            // replace it with the built content.
            selector.ToolTip = " ";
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
            ((InputSelectionComponent)source).InputName = (string)e.NewValue;
        }

        private string communicationName;
        public string CommunicationName
        {
            set
            {
                communicationName = value;
                if(communicationName!=null && communicationName!="") 
                {
                    // From this point, each SystemConfigAvailable event refreshes the selection
                    // from the device.
                    IxridorDevice.getInstance().SystemConfigAvailable += new EventHandler(OnSystemConfiguration);                    
                }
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
                // The default is stored as a key, and the loop below turns it into that item's
                // display text, which stays empty when no item has the key.
                long value = ConfigurationDefaultValues.getDefaults()[communicationName];

                string defaultString = "";
                foreach (SelectionItem si in selector.Items)
                {
                    if (si.key == value)
                    {
                        defaultString = si.text;
                        break;
                    }
                }
                string htmlinfo = StringResource.getString(communicationName + ".info");
                // An empty info string counts as missing and is replaced by the generic resource
                // text.
                if (htmlinfo == "")
                {
                    htmlinfo = StringResource.getResourceString("TOOLTIP_MISSING");
                }
                selector.ToolTip = UITool.createTooltip(htmlinfo,
                          StringResource.getString(communicationName),
                          StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + defaultString);
            }
        }

        #region reactions on value change
        private void OnSelectionChange(Object sender, EventArgs e)
        {
            // A write is skipped while setValue is changing the selection, but ValueChange below
            // is still raised in that case.
            if (CommunicationName != null && CommunicationName != "" && !noevent)
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName, getValue());
            }

            if (ValueChange != null)
            {
                ValueChange(this, EventArgs.Empty);
            }
        }

        public event EventHandler ValueChange;
        #endregion

        #region value management

        void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            // A null result means the device has no value for this name yet, so the current
            // selection is kept.
            long? value = IxridorDevice.getInstance().getConfigValue(CommunicationName);

            if (value != null)
            {
                setValue((int)value);
            }
        }

        public void updateValue()
        {
            // On the UI thread the refresh runs at once; from any other thread it is queued to the
            // dispatcher, because the selector may only be touched there.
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

        /// <summary>
        /// This is true only inside setValue, for the span of the SelectedIndex change it makes.
        /// </summary>
        private bool noevent = false;

        public int SelectorWidth
        {
            set
            {
                selector.Width = value;
            }
            get
            {
                return (int)selector.Width;
            }
        }

        public void addItem(long key, string text)
        {
            SelectionItem si = new SelectionItem();
            si.key = key;
            si.text = text;
            selector.Items.Add(si);
        }

        public int getValue()
        {
            if (selector.SelectedItem is SelectionItem)
            {
                // The key is narrowed from long to int for setConfigValue, so keys outside the int
                // range do not survive.
                return (int)((SelectionItem)selector.SelectedItem).key;
            }
            else
            {
                // 0 is returned when nothing is selected, so an empty selection cannot be told
                // apart from an item whose key is 0.
                return 0;
            }
        }

        /// <summary>
        /// This selects the first item whose key equals value; for example, after addItem(3, "x") a
        /// call to setValue(3) selects that item, and a value that no item has leaves the selection
        /// unchanged.
        /// </summary>
        public void setValue(int value)
        {
            // SelectedIndex raises SelectionChanged synchronously, so the flag must be set before
            // the loop and cleared after it.
            noevent = true;
            for (int i = 0; i < selector.Items.Count; i++)
            {
                if (((SelectionItem)selector.Items[i]).key == value)
                {
                    selector.SelectedIndex = i;
                    break;
                }
            }
            noevent = false;
        }

        #endregion

        /// <summary>
        /// ToString returns the text, so the combo box shows the text while the key holds the value
        /// sent to the device.
        /// </summary>
        class SelectionItem
        {
            public long key;
            public string text;

            public override string ToString()
            {
                return text;
            }
        }
    }
}
