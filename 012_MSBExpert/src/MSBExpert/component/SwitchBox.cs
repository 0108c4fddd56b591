/*
 * A check box tied to one named setting of the device singleton: a click writes 1 when checked and
 * 0 when not, and the device's configuration events read the setting back into the box. Assigning
 * a non-empty CommunicationName builds the tooltip from string resources and subscribes to
 * SystemConfigAvailable, and registerValueChange adds a subscription to SystemConfigChanged.
 */
using System;
using System.Windows.Controls;
using MSBExpert.util;

namespace MSBExpert.component
{
    class SwitchBox : CheckBox
    {
        private String communicationName;

        public SwitchBox()
        {
            Click += OnChange;
        }

        private void OnChange(System.Object sender, System.EventArgs e)
        {
            // With no name set, a click only toggles the box locally and nothing is written.
            if (CommunicationName != null && (CommunicationName != ""))
            {
                communication.Device.getInstance().setConfigValue(CommunicationName, getValue() ? 1 : 0);
            }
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
                if (communicationName != null && (communicationName != ""))
                {
                    // The tooltip body is looked up under the name plus ".info", and its header
                    // under the name itself.
                    ToolTip = UITool.createTooltip(StringResource.getString(value + ".info"), StringResource.getString(value), "");
                    communication.Device.getInstance().SystemConfigAvailable += OnSystemConfiguration;
                }
            }
        }

        private void OnSystemConfiguration(System.Object sender, System.EventArgs e)
        {
            updateValue();
        }

        private void internal_updateValue()
        {
            Int64? configValue = communication.Device.getInstance().getConfigValue(CommunicationName);
            // A null result leaves the box as it is; any stored value other than 1 unchecks it.
            if (configValue != null)
            {
                setValue((Int32)configValue == 1);
            }
        }

        public void registerValueChange()
        {
            communication.Device.getInstance().SystemConfigChanged += OnSystemConfiguration;
        }

        public void updateValue()
        {
            // IsChecked may only be changed on the box's dispatcher thread; from another thread
            // the update is queued with BeginInvoke, so updateValue returns before the box
            // changes.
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

        public Boolean getValue()
        {
            // IsChecked must hold a value here; a null (indeterminate) state makes .Value throw.
            if (!IsChecked.Value)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void setValue(Boolean value)
        {
            IsChecked = value;
        }
    }
}
