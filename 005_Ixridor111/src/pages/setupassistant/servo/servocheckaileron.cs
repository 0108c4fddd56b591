/*
 * Servo-direction check page for the aileron axis of the setup assistant. On activation it sets
 * the checkbox from the stored config and sends the config to the device. It then puts the device
 * in setup mode with the aileron axis selected at gain and dual rate 100, and starts copying the
 * processed aileron input to a slider on every status event. Toggling the checkbox rewrites the
 * reverse flags and resends the config. Deactivation sends an axis reset and stops the slider
 * updates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.util;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Ixridor_1_1_1.component;

namespace Ixridor_1_1_1.pages.setupassistant.servo
{
    /// <summary>
    /// Interaction logic for ServoCheckAileron.xaml
    /// </summary>
    public partial class ServoCheckAileron : UserControl, SetupAssistantPageInterface
	{
		private SetupAssistantFrame parentFrame          = null;

		public ServoCheckAileron(SetupAssistantFrame parentFrame)
		{
		    this.parentFrame = parentFrame;
		    
		    InitializeComponent();
			this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
		}

		public String getName()
		{
			return (String)this.FindResource("SETUP_PAGE_SERVOCHECK");
		}

		public bool canEnter()
		{
			return true;
		}

		public void activated()
		{
         	Configuration config = IxridorDevice.getInstance().systemConfig;
            if (config != null)
            {
                // For the aileron a checked box means output 0 is not reversed (reverse == 0), the
                // opposite sense from the elevator and rudder pages.
                cbServoDirection.IsChecked = (config.system.rcout[0].reverse == 0);
            }
               
			// write config to the device
            IxridorDevice.getInstance().sendConfiguration(true);
                
			// set bounds to default
			SetupModeMessage message = new SetupModeMessage();
			message.reset_all_axis = 1;
			message.axis_aileron   = 1;
			message.pidsettings.gain_direct  = 100;
			message.pidsettings.rc_dual_rate = 100;
			IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, message.getBuffer());
			// Each setup-mode send in these pages is followed by readMessage before anything else
			// is sent.
			IxridorDevice.getInstance().readMessage();

			// The handler stays attached only while the page is active; deactivated removes the
			// same handler.
			IxridorDevice.getInstance().StatusDataAvailable += OnStatusData;
		}

		public void deactivated()
		{
			// set bounds to default
			SetupModeMessage message = new SetupModeMessage();
			message.reset_all_axis = 1;
			IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, message.getBuffer());
			IxridorDevice.getInstance().readMessage();

			IxridorDevice.getInstance().StatusDataAvailable -= OnStatusData;
		}

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
		{
            bool reverse = cbServoDirection.IsChecked.Value;
            // Outputs 0 and 4 always get opposite flags: checked writes 0.reverse=0 and
            // 4.reverse=1, unchecked writes 0.reverse=1 and 4.reverse=0.
            IxridorDevice.getInstance().setConfigValue("system.rcout.0.reverse", reverse ? 0 : 1);
            IxridorDevice.getInstance().setConfigValue("system.rcout.4.reverse", reverse ? 1 : 0);
			// The changed values reach the device only through this sendConfiguration call.
			IxridorDevice.getInstance().sendConfiguration(true);
        }

		private void OnStatusData(object sender, System.EventArgs e)
		{
			// The page reads the device's latest statusData rather than data from the event
			// arguments; if no status has arrived yet, the slider keeps its value.
			StatusMessage status = IxridorDevice.getInstance().statusData;
			
			if (status != null)
			{
				inputSlider.Value = status.rcin_aileron_processed;
			}
		}
	}
}
