/*
 * A single number box bound to one field of the device's Configuration message. Setting
 * CommunicationName applies that field's range and subscribes to SystemConfigAvailable;
 * registerValueChange adds SystemConfigChanged, and both events read the device value into the box
 * on the UI thread. Each edit of the box is written back to the device. The ToolTipSetup event
 * from the base NumberBox drives OnToolTipOpening, which rebuilds the tooltip with description,
 * default and range.
 */
using System;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.component
{
    public class InputNumberBox : NumberBox
    {
        public InputNumberBox()
        {
            ValueChange += OnValueChange;
            // Tooltip text is built in OnToolTipOpening whenever NumberBox raises ToolTipSetup.
            ToolTipSetup += OnToolTipOpening;
            setToolTip(" ","","");
        }

        public string CommunicationName
        {
            get { return communicationName; }
            set
            {
                communicationName = value;
                if (communicationName != null && communicationName!= "")
                {
                    MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);
                    long min = field.getMinValue();
                    long max = field.getMaxValue();
                    MinValue = (int)min;
                    MaxValue = (int)max;
                    IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }

        public void registerValueChange()
        {
            IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (communicationName != null && communicationName != "")
            {
                MessageFactory.Field field = MessageFactory.getInstance().getMessage("Configuration").getField(communicationName);
                long min = field.getMinValue();
                long max = field.getMaxValue();
                MinValue = (int)min;
                MaxValue = (int)max;

                long def = ConfigurationDefaultValues.getDefaults()[communicationName];

                // Servo values display halved with truncation, e.g. default 1001 shows as 500; the
                // box range set above stays full scale.
                if (InputType == "servo")
                {
                    min /= 2;
                    max /= 2;
                    def /= 2;
                }
                
                string description = StringResource.getString(communicationName + ".info");
                if (description == "")
                {
                    description = StringResource.getResourceString("TOOLTIP_MISSING");
                }
                // Unlike the dual component, no unit or alternate resource name is applied here.
                setToolTip(description, StringResource.getString(communicationName), StringResource.getResourceString("TOOLTIP_DEFAULT") + " " + def + "\r" + StringResource.getResourceString("TOOLTIP_RANGE") + " " + min + ".." + max);
            }
        }

        private void OnSystemConfiguration(object sender, EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            // Null means the device has no value for this name, and the box keeps its content.
            long? config = IxridorDevice.getInstance().getConfigValue(CommunicationName);
            if (config != null)
            {
                setValue((int)config);
            }
        }
        
        public void updateValue()
        {
            // The refresh runs immediately on the control's own thread; otherwise it is queued on
            // the dispatcher.
            if (Dispatcher.CheckAccess())
            {
                internal_updateValue();
                return;
            }
            Dispatcher.BeginInvoke(new Action(() => internal_updateValue()));
        }

        private void OnValueChange(object sender, EventArgs e)
        {
            if (CommunicationName != null && CommunicationName != "")
            {
                IxridorDevice.getInstance().setConfigValue(CommunicationName, getValue());
            }
        }

        /// <summary>
        /// Null until set; the setter and the handlers check for null or empty before touching the
        /// device.
        /// </summary>
        private string communicationName = null;
    }
}
