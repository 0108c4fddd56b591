/*
 * Maps one receiver function to an input channel, with an optional reverse checkbox. The channel's
 * index in the selector is written to the device under CommunicationName, and the checkbox state
 * is written as 1 or 0 under CommunicationNameReverse. Once a non-empty CommunicationName is set,
 * both SystemConfigAvailable and SystemConfigChanged queue updateValues, which reads both values
 * back into the controls on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.pages.receiver;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.component
{
    /// <summary>
    /// Interaktionslogik für ReceiverInputMapping.xaml
    /// </summary>
    public partial class ReceiverInputMapping : UserControl
    {
        public static readonly DependencyProperty FunctionNameProperty =
            DependencyProperty.RegisterAttached("FunctionName", typeof(String), typeof(ReceiverInputMapping), new FrameworkPropertyMetadata("def", OnFunctionNameChanged));

        public ReceiverInputMapping()
        {                                   
            InitializeComponent();

            if (IxridorInterface.dict != null)
            {
                // The merged dictionary provides the tooltip strings that the FunctionName setter
                // looks up with FindResource.
                Resources.MergedDictionaries.Add(IxridorInterface.dict);
            }

            functionReverse.Click += new RoutedEventHandler(OnCheckBoxChanged);
            functionSelection.SelectionChanged += new EventHandler(OnSelectionChanged);
        }

        private string communicationName;
        private string communicationNameReverse;

        public void OnSelectionChanged(object sender, EventArgs args)
        {
            if (communicationName != null && communicationName != "")
            {
                // The selected position itself is stored, so the channel value matches the
                // selector's order.
                IxridorDevice.getInstance().setConfigValue(communicationName, functionSelection.SelectedIndex);
            }
        }

        public void OnCheckBoxChanged(object sender, EventArgs args)
        {
            if(communicationNameReverse != null && communicationNameReverse != "")
            {
                // IsChecked is read as a plain bool here, so the checkbox must not be left in the
                // undetermined state.
                IxridorDevice.getInstance().setConfigValue(communicationNameReverse, functionReverse.IsChecked.Value ? 1 : 0);
            }
        }

        public string FunctionName
        {
            set
            {
                functionName.Content = value;
                // FindResource throws when a key is missing, so these keys must be present in the
                // loaded resources.
                functionReverse.ToolTip = UITool.createTooltip((string)FindResource("RECEIVER_REVERSE_TOOLTIP") + " " + value, "", "");
                functionSelection.ToolTip = UITool.createTooltip((string)FindResource("RECEIVER_SELECTION_TOOLTIP") + " " + value, "", "");
                functionSelection.ChannelName = value;
            }
            get
            {
                return functionName.Content.ToString();
            }
        }

        static void OnFunctionNameChanged(System.Windows.DependencyObject source, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((ReceiverInputMapping)source).FunctionName = (string)e.NewValue;
        }
        
        public int FunctionChannel
        {
            set
            {
                functionSelection.SelectedIndex = value;
            }
            get
            {
                return functionSelection.SelectedIndex;
            }
        }

        public string CommunicationName
        {
            set
            {
                communicationName = value;
                if (communicationName != null && communicationName != "")
                {
                    // Both the first arrival of the configuration and later changes refresh this
                    // mapping.
                    IxridorDevice.getInstance().SystemConfigAvailable += new EventHandler(OnSystemConfiguration);
                    IxridorDevice.getInstance().SystemConfigChanged += new EventHandler(OnSystemConfiguration);
                }
            }
            get
            {
                return communicationName;
            }
        }

        public string CommunicationNameReverse
        {
            set
            {
                communicationNameReverse = value;
                if (communicationNameReverse != null && communicationNameReverse != "")
                {
                    // The checkbox is only shown here, and an empty name leaves it as the markup
                    // sets it.
                    functionReverse.Visibility = Visibility.Visible;
                }
            }
            get
            {
                return communicationNameReverse;
            }
        }

        #region event handling
        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValues();
        }

        public void updateValues()
        {
            // The read is always queued through BeginInvoke, even on the UI thread, so the
            // controls change after the current work is done.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                long? value = IxridorDevice.getInstance().getConfigValue(CommunicationName);
                if (value != null)
                {
                    // A missing value leaves the current selection as it is.
                    functionSelection.SelectedIndex = (int)value;
                }
                
                if (communicationNameReverse != null && communicationNameReverse != "")
                {
                    value = IxridorDevice.getInstance().getConfigValue(communicationNameReverse);
                    if(value != null)
                    {
                        // Only a stored 1 checks the box; 0 or any other value clears it.
                        functionReverse.IsChecked = value==1 ? true : false;
                    }
                }
            }));
        }
        #endregion
    }
}
