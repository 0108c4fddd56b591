/*
 * Shows a labelled combo box bound to one named device configuration entry. Each item carries an
 * integer key in its Tag. Picking an item writes that key to the device under CommunicationName
 * and raises ValueChange. Device notifications select the item whose key matches the stored value,
 * and the noevent flag keeps that selection from being written back. A value that matches no item
 * is reported through UnknownValue. The tooltip, which shows the entry's description and the text
 * of its default item, is built on demand and can also be opened through the touch-only info
 * element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.communication;

namespace Ixridor_1_3_6.component
{
    public partial class InputSelectionComponent : UserControl
    {
        /// <summary>
        /// Setting InputName in XAML reaches the visible label through OnInputNameChanged.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached("InputName", typeof(string), typeof(InputSelectionComponent), new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnInputNameChanged)));

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances")]
        public class UnknownValueEvent : EventArgs
        {
            /// <summary>
            /// value is the configuration value that matched no item key; handeled is false when
            /// the event is raised.
            /// </summary>
            public InputSelectionComponent source;
            public Int64 value;
            public bool handeled;
        }

        /// <summary>
        /// Reads and writes the label's Content directly, not the dependency property value.
        /// </summary>
        public string InputName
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
        private String communicationName;

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((InputSelectionComponent)source).InputName = (String)e.NewValue;
        }

        public String CommunicationName
        {
            get
            {
                return communicationName;
            }
            set
            {
                communicationName = value;
                // Each non-empty assignment adds another subscription; a null or empty name leaves
                // any earlier subscription in place.
                if (communicationName != null && (communicationName != ""))
                {
                    IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }

        /// <summary>
        /// Also refreshes on every configuration change, not only when the configuration first
        /// becomes available.
        /// </summary>
        public void registerValueChange()
        {
            IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        public event EventHandler ValueChange;

        public event EventHandler<UnknownValueEvent> UnknownValue;

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (communicationName != null && (communicationName != ""))
            {
                Dictionary<string, long> values = ConfigurationDefaultValues.getDefaults();

                // The dictionary indexer throws KeyNotFoundException if the name has no default;
                // the default key is then matched to an item so its text can be shown, or left
                // blank if no item matches.
                long deflt = values[communicationName];

                String deflt_value = "";
                foreach (ComboBoxItem item in selector.Items)
                {
                    // The Tag is unboxed as int and widened to compare with the long default.
                    if ((int)item.Tag == deflt)
                    {
                        deflt_value = item.Content.ToString();
                        break;
                    }
                }

                String info = StringResource.getString(communicationName + ".info");
                // An empty description falls back to the generic missing-tooltip text.
                if (info == "")
                {
                    info = StringResource.getResourceString("TOOLTIP_MISSING");
                }

                selector.ToolTip = UITool.createTooltip(info, StringResource.getString(communicationName), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + deflt_value);
            }
        }

        public event EventHandler DropDownOpened;
        private void OnDropDownOpened(object sender, EventArgs e)
        {
            if (DropDownOpened != null)
            {
                DropDownOpened(this, EventArgs.Empty);
            }
        }

        private void OnSelectionChange(object sender, EventArgs e)
        {
            // noevent blocks the device write while setValue or removeAllItems changes the
            // selection, so updates that come from the device are not echoed back; ValueChange is
            // raised in either case.
            if (CommunicationName != null && (CommunicationName != "") && !noevent)
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName, getValue());
            }
            if (ValueChange != null)
            {
                ValueChange(this, EventArgs.Empty);
            }
        }

        private bool noevent;

        private void OnSystemConfiguration(System.Object sender, System.EventArgs e)
        {
            updateValue();
        }

        private void OnInfoPressed(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The constructor sets a placeholder string, so any non-ToolTip value means the
            // tooltip is not built yet.
            if (selector.ToolTip == null || !(selector.ToolTip is ToolTip))
            {
                OnToolTipOpening(null, null);
            }
            // With an empty CommunicationName nothing was built, so there is nothing to open.
            if (!(selector.ToolTip is ToolTip))
            {
                return;
            }
            ((ToolTip)selector.ToolTip).IsOpen = true;
            info.Focusable = true;
            info.Focus();
            // The tooltip stays open until the info element loses focus; that handler then
            // unsubscribes itself.
            info.LostFocus += OnInfoFocusLost;
        }

        private void OnInfoFocusLost(object sender, EventArgs e)
        {
            ((ToolTip)selector.ToolTip).IsOpen = false;
            info.LostFocus -= OnInfoFocusLost;
        }

        public InputSelectionComponent()
        {
            InitializeComponent();
            selector.SelectionChanged += OnSelectionChange;
            selector.DropDownOpened += OnDropDownOpened;
            selector.ToolTip = " ";
            // The info element appears only for touch input.
            if (!IxridorInterface.touchInput)
            {
                info.Visibility = Visibility.Collapsed;
            }
        }

        private void internal_updateValue()
        {
            Int64? configValue = IxridorDevice.getInstance().getConfigValue(CommunicationName);
            // A null result leaves the current selection unchanged; a non-null value is narrowed
            // to Int32.
            if (configValue != null)
            {
                setValue((Int32)configValue);
            }
        }
        public void updateValue()
        {
            // Calls from another thread are queued on the control's dispatcher, because the
            // selector may only be touched from its own thread.
            if (Dispatcher.CheckAccess())
            {
                internal_updateValue();
            }
            else
            {
                Action actionUpdate = delegate() { internal_updateValue(); };
                Dispatcher.BeginInvoke(actionUpdate);
            }
        }

        public Int32 SelectorWidth
        {
            get
            {
                return (Int32)selector.Width;
            }
            set
            {
                selector.Width = value;
                // The right margin is the width plus 5, e.g. 125 for a selector 120 wide.
                info.Margin = new Thickness(0, info.Margin.Top, value + 5, 0);
            }
        }

        public void removeAllItems()
        {
            // Clearing the items can change the selection and raise SelectionChanged; noevent
            // stops that from writing to the device.
            noevent = true;
            selector.Items.Clear();
            noevent = false;
        }
        public void addItem(Int32 key, String text)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Tag = key;
            item.Content = text;
            selector.Items.Add(item);
        }

        public Int32 itemCount()
        {
            return selector.Items.Count;
        }

        public ComboBoxItem getItemByIndex(Int32 index)
        {
            // The cast throws if the item at that index is not a ComboBoxItem.
            return (ComboBoxItem)selector.Items.GetItemAt(index);
        }

        public ComboBoxItem getItemByID(Int32 id)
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

        public Int32 getValue()
        {

            if (selector.SelectedItem is ComboBoxItem)
            {
                return (int)((ComboBoxItem)selector.SelectedItem).Tag;
            }

            // With no selection this returns 0, the same as an item keyed 0.
            return 0;
        }

        public void setValue(Int32 value)
        {
            noevent = true;
            bool known = false;
            for (int i = 0; i < selector.Items.Count; i++)
            {
                // The first match wins, so with duplicate keys the earliest item is selected.
                if ((int)((ComboBoxItem)selector.Items[i]).Tag == value)
                {
                    selector.SelectedIndex = i;
                    known = true;
                    break;
                }
            }
            noevent = false;
            // An unknown value leaves the selection unchanged and raises the event only if there
            // is a subscriber.
            if (!known && UnknownValue != null)
            {
                UnknownValueEvent unknownEvent = new UnknownValueEvent();
                unknownEvent.source = this;
                unknownEvent.value = value;
                unknownEvent.handeled = false;
                UnknownValue(this, unknownEvent);
            }
        }
    }
}
