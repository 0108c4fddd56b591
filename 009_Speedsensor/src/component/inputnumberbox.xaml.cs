/*
 * Wraps a number box bound to one device setup value by CommunicationName. Device configuration
 * events call updateValue, which moves to the UI thread and loads the stored value; box edits are
 * written back to the device through OnValueChange. Unlike InputNumberComponent, it sets no range
 * from the message definition and raises no event of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Speedsensor.communication;
using Speedsensor.util;

namespace Speedsensor.component
{
    /// <summary>
    /// Interaction logic for inputnumberbox.xaml
    /// </summary>
    public partial class InputNumberBox : UserControl
    {
        private string communicationName = null;
        public InputNumberBox()
        {
            InitializeComponent();

            value.ValueChange += OnValueChange;
            value.setToolTip(" ", "", "");
        }

        public string CommunicationName
        {
            set
            {
                communicationName = value;

                // Each non-empty name adds one SystemConfigAvailable handler; a null or empty name
                // adds none.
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

        /// <summary>
        /// Once called, every later configuration change also refreshes the box.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (communicationName != null)
            {
                if (communicationName != "")
                {

                }
            }
        }

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            // A null from the device leaves the box unchanged; otherwise the long is narrowed to
            // int.
            long? rawValue = Device.getInstance().getConfigValue(CommunicationName);
            if (rawValue.HasValue)
            {
                int value = (int)rawValue.Value;
                setValue(value);

            }
        }

		public void updateValue()
		{
			// Runs at once on the UI thread; otherwise it is queued asynchronously with
			// BeginInvoke, so the caller returns first.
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

        private void OnValueChange(object sender, EventArgs e)
        {
            if (CommunicationName != null && CommunicationName != "")
            {
                // The inner box's value is written straight to the device, and no event is raised
                // to containers.
                Device.getInstance().setConfigValue(CommunicationName, value.getValue());
            }
        }

        public int getValue()
        {
            return value.getValue();
        }

        public void setValue(int value)
        {
            this.value.setValue(value);
        }

		public string InputType 
		{
			get { return value.InputType; }
			set { this.value.InputType = value;}
		}

		/// <summary>
		/// The 'new' modifier hides UserControl.IsEnabled: only the inner box is toggled, and code
		/// that uses this control as a UIElement still reaches the base property.
		/// </summary>
		public new bool IsEnabled
		{
			get { return value.IsEnabled; }
			set { this.value.IsEnabled = value; }
		}

    }
}
