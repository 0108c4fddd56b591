/*
 * Code-behind for an expert model-setup panel that shapes its controls from the connected device's
 * state. The constructor fills the two drop-down lists, wires the button and value-change
 * handlers, and subscribes to device status and configuration events. Those device handlers queue
 * their work onto the UI thread through the Dispatcher. Each time the page switcher shows this
 * panel, the configured wing type decides which mixing and snapflap controls appear. The throttle
 * buttons copy the live raw throttle reading into both the display and the device configuration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.modelsetup
{
	public partial class ModelSetupExpert : UserControl
	{
		private PageSwitchInterface pageSwitch;
		/// <summary>
		/// Background for a highlighted number field, with neutral as the unhighlighted state; both
		/// brushes are created once and reused by the status handler.
		/// </summary>
		private Brush highlight = new SolidColorBrush(Color.FromRgb(240, 240, 240));
		private Brush neutral = new SolidColorBrush(Colors.Transparent);

		public ModelSetupExpert(PageSwitchInterface pageSwitch)
		{
			this.pageSwitch = pageSwitch;

			// InitializeComponent creates the named controls, so it must run before any of them is
			// touched below.
			InitializeComponent();

			this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

			pageSwitch.PageChanged += onPageChanged;

			// Addresses 0 to 15 each get a label from the keys system.telemetry_addr_0 through
			// _15, and 255 is added after the loop; updateValue is called only once all items
			// exist.
			for (int i = 0; i < 16; i++)
			{
				speedSensorAddress.addItem(i, StringResource.getString("system.telemetry_addr_" + i));
			}
			
			speedSensorAddress.addItem(255, StringResource.getString("system.telemetry_addr_255"));
			speedSensorAddress.updateValue();
			
			// Four snapflap function items with values 0 to 3; any non-zero value shows the
			// aileron snapflap control, as set in OnSnapflapFunctionChange.
			for (int i = 0; i < 4; i++)
			{
				snapflapFunction.addItem(i, StringResource.getString("system.rcout_snapflap_function_" + i));
			}
			
			snapflapFunction.updateValue();

			applyMinThrottle.Click += onApplyMinThrottle;
			applyMaxThrottle.Click += onApplyMaxThrottle;

			snapflapAileron.registerValueChange();
			snapflapFunction.registerValueChange();
			snapflapFunction.ValueChange += OnSnapflapFunctionChange;

			aileronMix.registerValueChange();
			elevatorMix.registerValueChange();
			rudderMix.registerValueChange();
			
			IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
			IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfigAvailable;
			// Initial configuration and later changes share one handler, so the speed controls are
			// refreshed in both cases.
			IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfigAvailable;
		}

		/// <summary>
		/// Device events may arrive off the UI thread, so the work is queued with BeginInvoke
		/// before any control is touched. Only the sign of the processed elevator input matters:
		/// positive highlights the second number field, negative the first, and zero neither. For
		/// example, a reading of 37 lights NumberBackground2.
		/// </summary>
		private void OnStatusDataAvailable(Object sender, EventArgs e)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				StatusMessage status = IxridorDevice.getInstance().statusData;
				if (status != null)
				{
					if (status.rcin_elevator_processed == 0)
					{
						snapflapAileron.NumberBackground1 = neutral;
						snapflapAileron.NumberBackground2 = neutral;
					}
					else if (status.rcin_elevator_processed > 0)
					{
						snapflapAileron.NumberBackground1 = neutral;
						snapflapAileron.NumberBackground2 = highlight;
					}
					else
					{
						snapflapAileron.NumberBackground1 = highlight;
						snapflapAileron.NumberBackground2 = neutral;
					}
				}
			}));
		}

		/// <summary>
		/// Shows the four speed-sensor controls only when the configured address is below 16, so
		/// address 5 shows them and 255 collapses them; the other three copy the separator's
		/// visibility.
		/// </summary>
		private void OnSystemConfigAvailable(Object sender, EventArgs args)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				Configuration config = IxridorDevice.getInstance().systemConfig;

				if (config != null)
				{
					speedSeparator.Visibility = (config.system.speedsensor_addr < 16 ? Visibility.Visible : Visibility.Collapsed);
					speedLabel.Visibility = speedSeparator.Visibility;
					speedSensorAddress.Visibility = speedSeparator.Visibility;
					speedMaximum.Visibility = speedSeparator.Visibility;
				}
			}));
		}

		/// <summary>
		/// Switches to other pages are ignored. A wing type outside 1 to 4, or a missing value,
		/// leaves every visibility as it was from the previous showing.
		/// </summary>
		public void onPageChanged(Object sender, PageSwitchEventArgs args)
		{
			if (args.page == this)
			{
				Int64? wingType = IxridorDevice.getInstance().getConfigValue("system.wingtype");

				if (wingType.HasValue)
				{
					switch (wingType.Value)
					{
						// Types 1 and 2 share one layout.
						case 1:
						case 2:
							modelTypeString.Content = (string)FindResource("MODELSETUP_TYPE_DELTA");
							modelTypeString.Visibility = Visibility.Visible;

							snapflapLine.Visibility = Visibility.Collapsed;
							snapflapLabel.Visibility = Visibility.Collapsed;
							snapflapFunction.Visibility = Visibility.Collapsed;
							snapflapAileron.Visibility = Visibility.Collapsed;
							aileronMix.Visibility = Visibility.Visible;
							elevatorMix.Visibility = Visibility.Visible;
							rudderMix.Visibility = Visibility.Collapsed;

							break;

						case 3:
							modelTypeString.Content = (string)FindResource("MODELSETUP_TYPE_CLASSIC");
							modelTypeString.Visibility = Visibility.Collapsed;

							snapflapLine.Visibility = Visibility.Collapsed;
							snapflapLabel.Visibility = Visibility.Visible;
							snapflapFunction.Visibility = Visibility.Visible;
							snapflapAileron.Visibility = Visibility.Visible;
							aileronMix.Visibility = Visibility.Collapsed;
							elevatorMix.Visibility = Visibility.Collapsed;
							rudderMix.Visibility = Visibility.Collapsed;

							break;

						case 4:
							modelTypeString.Content = (string)FindResource("MODELSETUP_TYPE_VTAIL");
							modelTypeString.Visibility = Visibility.Visible;

							snapflapLine.Visibility = Visibility.Visible;
							snapflapLabel.Visibility = Visibility.Visible;
							snapflapFunction.Visibility = Visibility.Visible;
							snapflapAileron.Visibility = Visibility.Visible;
							aileronMix.Visibility = Visibility.Collapsed;
							elevatorMix.Visibility = Visibility.Visible;
							rudderMix.Visibility = Visibility.Visible;

							break;
					}
				}

				// Called last so the snapflap function value has the final say over
				// snapflapAileron, overriding whatever the switch above set.
				OnSnapflapFunctionChange(null, null);
			}
		}

		/// <summary>
		/// Also called directly with null arguments from onPageChanged; neither argument is read.
		/// </summary>
		public void OnSnapflapFunctionChange(Object sender, EventArgs args)
		{
			snapflapAileron.Visibility = (snapflapFunction.getValue() != 0 ? Visibility.Visible : Visibility.Collapsed);

		}

		/// <summary>
		/// Copies the latest raw throttle reading into the minimum field and into the device
		/// setting system.throttle_minimum. It does nothing before the first status message
		/// arrives. onApplyMaxThrottle does the same for the maximum.
		/// </summary>
		public void onApplyMinThrottle(Object sender, EventArgs args)
		{
			StatusMessage msg = IxridorDevice.getInstance().statusData;

			if (msg != null)
			{
				int raw_throttle = msg.rcin_throttle;
				throttleMinimum.setValue(raw_throttle);

				IxridorDevice.getInstance().setConfigValue("system.throttle_minimum", raw_throttle);
			}
		}

		public void onApplyMaxThrottle(Object sender, EventArgs args)
		{
			StatusMessage msg = IxridorDevice.getInstance().statusData;

			if (msg != null)
			{
				int raw_throttle = msg.rcin_throttle;
				throttleMaximum.setValue(raw_throttle);

				IxridorDevice.getInstance().setConfigValue("system.throttle_maximum", raw_throttle);
			}
		}
	}
}
