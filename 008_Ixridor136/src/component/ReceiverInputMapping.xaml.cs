/*
 * Maps one receiver function to an input channel and an optional reverse flag, and keeps both in
 * step with IxridorDevice. User changes go straight to the device: the selected index under
 * CommunicationName, and 1 or 0 under CommunicationNameReverse. A non-empty CommunicationName
 * subscribes to both configuration events, which refresh the selection and the checkbox through
 * updateValues on the dispatcher. FunctionName drives the label, both tooltips and the selector's
 * channel name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.communication;
namespace Ixridor_1_3_6.component {
	public partial class ReceiverInputMapping : UserControl {

        public static readonly DependencyProperty FunctionNameProperty = DependencyProperty.RegisterAttached("FunctionName", typeof(string), typeof(ReceiverInputMapping), new FrameworkPropertyMetadata("def", OnFunctionNameChanged ));

        private string communicationName;
        private string communicationNameReverse;


        public ReceiverInputMapping()
        {
			this.InitializeComponent();

			if (IxridorInterface.dict != null) {
				this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
			}
            functionReverse.Click += new RoutedEventHandler(this.OnCheckBoxChanged);

            functionSelection.SelectionChanged += new EventHandler(this.OnSelectionChanged);
        }

        /// <summary>
        /// Sends the selected index as the raw configuration value. Nothing is sent while the
        /// control has no field name.
        /// </summary>
        public void OnSelectionChanged( object sender, EventArgs args) {

            if (communicationName != null && communicationName != "")
            {
                IxridorDevice.getInstance().setConfigValue(communicationName, functionSelection.SelectedIndex);
            }
        }

        public void OnCheckBoxChanged( object sender, EventArgs args) {

            if (communicationNameReverse != null && communicationNameReverse != "")
            {
                // Stores 1 when the box is checked and 0 otherwise.
                IxridorDevice.getInstance().setConfigValue(communicationNameReverse, functionReverse.IsChecked.Value ? 1 : 0);
            }
        }

        public String FunctionName {
            get { return functionName.Content.ToString(); }
            set {
                functionName.Content = value;
                // Tooltip texts come from resources found through this control's lookup chain,
                // which includes the merged shared dictionary, followed by the function name.
                functionReverse.ToolTip = UITool.createTooltip(  (string) FindResource("RECEIVER_REVERSE_TOOLTIP") + " " + value, "","");
                functionSelection.ToolTip = UITool.createTooltip(  (string) FindResource("RECEIVER_SELECTION_TOOLTIP") + " " + value, "","");
                functionSelection.ChannelName = value;
            }
        }


        private static void OnFunctionNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            ((ReceiverInputMapping)source).FunctionName = (string)e.NewValue;
        }

        public int FunctionChannel
        {
            get { return functionSelection.SelectedIndex; }
            set { functionSelection.SelectedIndex = value; }
        }

        public string CommunicationName
        {
            get { return communicationName; }
            set { 
                 communicationName = value;

                 // Each non-empty assignment adds one handler to each of the two events.
                 if (communicationName != null && communicationName != "")
                 {
                        IxridorDevice.getInstance().SystemConfigAvailable += new EventHandler(OnSystemConfiguration);
                        IxridorDevice.getInstance().SystemConfigChanged += new EventHandler(OnSystemConfiguration);
                 }
            }
        }

        public string CommunicationNameReverse
        {
            get { return communicationNameReverse; }
            set { 
                 communicationNameReverse = value;
                 // Only a non-empty reverse name makes the checkbox visible.
                 if (communicationNameReverse != null && communicationNameReverse != "")
                 {
                        functionReverse.Visibility = Visibility.Visible;
                 }
            }
        }

        
        private void OnSystemConfiguration(object sender, EventArgs e) {
                updateValues();
        }

        public void updateValues() {
                // Always queued with BeginInvoke, even on the UI thread, so the refresh runs
                // asynchronously after the caller returns.
                this.Dispatcher.BeginInvoke(new System.Action(() => { 
                    Nullable<long> value;
                    value = IxridorDevice.getInstance().getConfigValue(CommunicationName);
                    if ( value != null) {

                        functionSelection.SelectedIndex = (int)value;
                    }
                    if ( communicationNameReverse != null && communicationNameReverse != "") {
                        value = IxridorDevice.getInstance().getConfigValue(communicationNameReverse);
                    
                        if ( value != null) {
                            // Only a stored value of exactly 1 checks the box. Any other value
                            // unchecks it, and null leaves it as it is.
                            functionReverse.IsChecked = (((Int64)value == 1) ? true: false);
                        }
                    }
                }));
        }
    }
}
