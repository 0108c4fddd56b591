/*
 * Servo-direction check page for the rudder axis, built like the aileron and elevator pages.
 * Activation sets the checkbox from output 2's reverse flag, sends the config, and enters setup
 * mode with only the rudder axis selected at gain and dual rate 100. While the page is active,
 * status events drive a slider with the processed rudder input. The checkbox writes the flag back
 * and resends the config. Deactivation resets the axes and detaches the handler.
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
    /// Interaction logic for ServoCheckRudder.xaml
    /// </summary>
    public partial class ServoCheckRudder : UserControl, SetupAssistantPageInterface
	{
		private SetupAssistantFrame parentFrame          = null;

		public ServoCheckRudder(SetupAssistantFrame parentFrame)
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
                // A checked box means output 2 is reversed (reverse == 1), matching the value
                // OnServoDirectionChange writes.
                cbServoDirection.IsChecked = (config.system.rcout[2].reverse == 1);
            }
               
			// write config to the device
            IxridorDevice.getInstance().sendConfiguration(true);
                
			// set bounds to default
			SetupModeMessage message = new SetupModeMessage();
			message.reset_all_axis = 1;
			message.axis_rudder    = 1;
			message.pidsettings.gain_direct  = 100;
			message.pidsettings.rc_dual_rate = 100;
			IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, message.getBuffer());
			IxridorDevice.getInstance().readMessage();

			// Subscribed on each activation and removed in deactivated, so the two must stay
			// paired.
			IxridorDevice.getInstance().StatusDataAvailable += OnStatusData;
		}

		public void deactivated()
		{
			// set bounds to default
			SetupModeMessage message = new SetupModeMessage();
			message.reset_all_axis = 1;
			IxridorDevice.getInstance().sendMessage(SetupModeMessage.SETSETUPMODE, message.getBuffer());
			IxridorDevice.getInstance().readMessage();

			// Without this removal the handler would keep updating the slider after the page is
			// left.
			IxridorDevice.getInstance().StatusDataAvailable -= OnStatusData;
		}

        private void OnServoDirectionChange(object sender, RoutedEventArgs e)
		{
            bool reverse = cbServoDirection.IsChecked.Value;
            // Only output 2 changes: checked writes 1, unchecked writes 0.
            IxridorDevice.getInstance().setConfigValue("system.rcout.2.reverse", reverse ? 1 : 0);
			IxridorDevice.getInstance().sendConfiguration(true);
        }

		private void OnStatusData(object sender, System.EventArgs e)
		{
			StatusMessage status = IxridorDevice.getInstance().statusData;
			
			if (status != null)
			{
				// The slider follows the processed rudder input from the device's latest status,
				// and nothing is done while status is null.
				inputSlider.Value = status.rcin_rudder_processed;
			}
		}
	}
}
