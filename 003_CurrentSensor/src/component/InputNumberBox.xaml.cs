/*
 * Wraps a bare numeric box bound to one device configuration entry through CommunicationName.
 * Setting a non-empty name subscribes to SystemConfigAvailable, whose handler reloads the stored
 * value through updateValue on the UI thread. Every change from the inner box is written back to
 * the device. Unlike the other input components here, it sets no range or tooltip text and raises
 * no event of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CurrentSensor.util;
using CurrentSensor.communication;

namespace CurrentSensor.component
{
    /// <summary>
    /// Interaction logic for InputNumberBox.xaml
    /// </summary>
    public partial class InputNumberBox : UserControl
    {
        //constructor
        public InputNumberBox()
        {
            InitializeComponent();

            value.ValueChange += new EventHandler(OnValueChange);
            // A placeholder tooltip, so that there is a tooltip to open.
            value.setToolTip(" ", "", "");
        }

        //communicationnname definer in xml
        string communicationName;
        public string CommunicationName
        {
            get { return communicationName; }
            set
            {
                communicationName = value;
                if (!(communicationName == null || communicationName == ""))
                {
                    Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }


        /// <summary>
        /// Call this to also reload on SystemConfigChanged; without it, only the availability event
        /// updates the box.
        /// </summary>
        public void registerValueChange()
        {
            Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }


        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (!(CommunicationName == null || CommunicationName == ""))
            {

            }
        }



        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            this.updateValue();
        }

        private void internal_updateValue()
        {
            // A null result leaves the box unchanged; otherwise the long is cast to int.
            long? value = Device.getInstance().getConfigValue(this.CommunicationName);
            if (value != null)
            {
                this.setValue((int)value);
            }
        }

        public void updateValue()
        {
            // Off the dispatcher thread the reload is queued with BeginInvoke, because WPF
            // elements must be changed on their own thread.
            if (this.Dispatcher.CheckAccess())
            {
                this.internal_updateValue();
            }
            else
            {
                this.Dispatcher.BeginInvoke((Action)(() => this.internal_updateValue()));
            }
        }

        private void OnValueChange(object sender, EventArgs e)
        {
            if (this.CommunicationName != null)
            {
                if (this.CommunicationName != "")
                {
                    Device.getInstance().setConfigValue(this.CommunicationName, this.getValue());
                }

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
            set { this.value.InputType = value; }
        }

        /// <summary>
        /// Forwards to the inner box only, hiding the UserControl's own IsEnabled member.
        /// </summary>
        public bool IsEnabled
        {
            get { return value.IsEnabled; }
            set { this.value.IsEnabled = value; }
        }
    }
}
