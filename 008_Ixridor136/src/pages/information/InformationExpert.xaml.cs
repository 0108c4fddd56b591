/*
 * Live monitor for the device's RC outputs, integrators, mapped RC inputs and speed readings.
 * Configuration and version events rebuild the layout: OnVersionInfoAvailable labels and hides
 * servo outputs and mapped input rows and captures the output and integrator controls into arrays,
 * while OnSystemConfigAvailable shows or hides the speed rows. OnStatusDataAvailable then pushes
 * each status message into the cached controls, so output and integrator values appear only after
 * a layout pass has run. Every handler queues its work on the dispatcher and reads the device
 * singleton's latest state when it runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.information
{
    /// <summary>
    /// Interaction logic for InformationExpert.xaml
    /// </summary>
	public partial class InformationExpert : UserControl
	{
        /// <summary>
        /// Filled in panel order by OnVersionInfoAvailable; slot i receives status.rc_out[i].
        /// </summary>
        RCOutputComponent[] servoOut = new RCOutputComponent[16];
        /// <summary>
        /// Slots 0, 1 and 2 receive the aileron, elevator and rudder integrator values, in the
        /// order the integrators appear in the panel.
        /// </summary>
        IntegratorComponent[] integrator = new IntegratorComponent[3];

        public InformationExpert()
		{
			this.InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // Version and configuration changes both affect servo visibility and input mapping, so
            // the same layout handler is attached to three events; the speed-row handler is
            // attached to both configuration events.
            IxridorDevice.getInstance().VersionInfoAvailable += OnVersionInfoAvailable; 
            IxridorDevice.getInstance().StatusDataAvailable += OnStatusDataAvailable;
            IxridorDevice.getInstance().SystemConfigAvailable += OnVersionInfoAvailable;
            IxridorDevice.getInstance().SystemConfigChanged += OnVersionInfoAvailable;
            IxridorDevice.getInstance().SystemConfigAvailable += OnSystemConfigAvailable;
            IxridorDevice.getInstance().SystemConfigChanged += OnSystemConfigAvailable;
            InformationPage.pageSwitch.PageChanged += OnPageSwitch;
		}

        private void OnPageSwitch(Object sender, PageSwitchEventArgs args)
        {
            if (args.page == this)
            {
                // Only the layout handler re-runs on switching in; speed-row visibility stays as
                // the last configuration event left it.
                InformationPage.pageSwitch.showSidebar(InformationPage.panel);
                OnVersionInfoAvailable(sender, EventArgs.Empty);
            }
        }

        private void OnVersionInfoAvailable(Object sender, EventArgs e)
        {
            // BeginInvoke queues the work on this control's UI thread, so the event may be raised
            // from another thread, and the body reads device state when it runs rather than when
            // the event fired.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                int outIndex = 0;
                int integratorIndex = 0;
                // Outputs and integrators are numbered by their order in panel.Children, so
                // reordering the XAML changes which servo index and integrator axis each control
                // shows.
                foreach (var element in panel.Children)
                {
                    if (element is RCOutputComponent)
                    {
                        Boolean skip = false;
                        String function = "";

                        RCOutputComponent output = (RCOutputComponent)element;
                        // Looks up the per-output function, e.g. output index 2 reads key
                        // system.rcout.2.function; if there is no value, the function text stays
                        // empty and the output stays visible.
                        long? servoFunction = IxridorDevice.getInstance().getConfigValue("system.rcout." + outIndex + ".function");
                        if (servoFunction.HasValue)
                        {
                            // Concatenating the nullable inserts its number, e.g. function 5 gives
                            // resource key system.rcout.function_5.
                            function = StringResource.getString("system.rcout.function_" + servoFunction);
                            // An output whose function is 255 is collapsed but still stored in
                            // servoOut, so it keeps receiving status values.
                            if (servoFunction == 255)
                            {
                                skip = true;
                            }
                        }
                        output.RCName = string.Concat("Servo ", (outIndex + 1));
                        output.Function = function;

                        servoOut[outIndex] = output;
                        outIndex++;

                        // outIndex has already been incremented, so this compares the 1-based
                        // position: with a servo count of 8, the ninth output (outIndex 9) and
                        // every later one are hidden.
                        if (outIndex > VersionHelper.getDeviceServoCount(IxridorDevice.getInstance().versionInfo))
                        {
                            skip = true;
                        }

                        output.Visibility = skip ? Visibility.Collapsed : Visibility.Visible;
                    }
                    if (element is IntegratorComponent)
                    {
                        IntegratorComponent i = (IntegratorComponent)element;
                        integrator[integratorIndex] = i;
                        integratorIndex++;
                    }
                }

                // Without a configuration, the input rows keep their previous visibility.
                Configuration config = IxridorDevice.getInstance().systemConfig;
                if (config != null)
                {
                    // Each input row is shown only when its channel mapping differs from 18, and
                    // is collapsed when it equals 18.
                    this.rcinThrottle.Visibility = config.system.rcin_channelmapping.throttle != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinAileron.Visibility = config.system.rcin_channelmapping.aileron != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinElevator.Visibility = config.system.rcin_channelmapping.elevator != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinRudder.Visibility = config.system.rcin_channelmapping.rudder != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinPhase1234.Visibility = config.system.rcin_channelmapping.mode_1_234 != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinPhase234.Visibility = config.system.rcin_channelmapping.mode_234 != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinGainAieron.Visibility = config.system.rcin_channelmapping.gain_aileron != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinGainElevator.Visibility = config.system.rcin_channelmapping.gain_elevator != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinGainRudder.Visibility = config.system.rcin_channelmapping.gain_rudder != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinFlapsSwitch.Visibility = config.system.rcin_channelmapping.flapsphase_switch != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinFlapsSwitch1234.Visibility = config.system.rcin_channelmapping.flapsphase_switch1234 != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinFlaps.Visibility = config.system.rcin_channelmapping.flaps_proportional_flaps != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinSpoiler.Visibility = config.system.rcin_channelmapping.flaps_proportional_spoiler != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinAirbrake.Visibility = config.system.rcin_channelmapping.airbrake != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinSnapflap.Visibility = config.system.rcin_channelmapping.snapflap != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinTrim.Visibility = config.system.rcin_channelmapping.trimflight != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinTrimAileron.Visibility = config.system.rcin_channelmapping.trim_aileron != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinTrimElevator.Visibility = config.system.rcin_channelmapping.trim_elevator != 18 ? Visibility.Visible : Visibility.Collapsed;
                    this.rcinTrimRudder.Visibility = config.system.rcin_channelmapping.trim_rudder != 18 ? Visibility.Visible : Visibility.Collapsed;
                }
            }));
        }

        private void OnStatusDataAvailable(Object sender, EventArgs e)
        {
            // The arrays are filled only by OnVersionInfoAvailable; status data that arrives
            // before that skips the entries that are still null.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                StatusMessage status = IxridorDevice.getInstance().statusData;
                if (status != null)
                {
                    // Reads the first 16 entries of status.rc_out, one per servoOut slot, so the
                    // message must carry at least that many.
                    for (int i = 0; i < 16; i++)
                    {
                        if (servoOut[i] != null)
                        {
                            servoOut[i].Value = status.rc_out[i];
                        }
                    }

                    // All three integrator controls must have been captured before any of them is
                    // updated.
                    if (integrator[0] != null && integrator[1] != null && integrator[2] != null)
                    {
                        integrator[0].Value = (int)status.iterator_aileron;
                        integrator[1].Value = (int)status.iterator_elevator;
                        integrator[2].Value = (int)status.iterator_rudder;
                    }

                    // setValue gets two readings per row; for most rows both are the same field,
                    // while aileron, elevator and rudder pass the processed reading first and the
                    // raw one second.
                    this.rcinThrottle.setValue(status.rcin_throttle, status.rcin_throttle);
                    this.rcinAileron.setValue(status.rcin_aileron_processed, status.rcin_aileron);
                    this.rcinElevator.setValue(status.rcin_elevator_processed, status.rcin_elevator);
                    this.rcinRudder.setValue(status.rcin_rudder_processed, status.rcin_rudder);
                    this.rcinPhase1234.setValue(status.rcin_mode1234, status.rcin_mode1234);
                    this.rcinPhase234.setValue(status.rcin_mode, status.rcin_mode);
                    // The three gain rows and the flaps row pass their reading minus 3000 as the
                    // first argument and the unshifted reading as the second; the spoiler row
                    // passes its reading unchanged.
                    this.rcinGainAieron.setValue(status.rcin_gain_aileron - 3000, status.rcin_gain_aileron);
                    this.rcinGainElevator.setValue(status.rcin_gain_elevator - 3000, status.rcin_gain_elevator);
                    this.rcinGainRudder.setValue(status.rcin_gain_rudder - 3000, status.rcin_gain_rudder);
                    this.rcinFlapsSwitch.setValue(status.rcin_flapsphase_switch, status.rcin_flapsphase_switch);
                    this.rcinFlapsSwitch1234.setValue(status.rcin_flapsphase_switch1234, status.rcin_flapsphase_switch1234);
                    this.rcinFlaps.setValue(status.rcin_flaps_proportional_flaps - 3000, status.rcin_flaps_proportional_flaps);
                    this.rcinSpoiler.setValue(status.rcin_flaps_proportional_spoiler, status.rcin_flaps_proportional_spoiler);
                    this.rcinAirbrake.setValue(status.rcin_airbrake, status.rcin_airbrake);
                    this.rcinSnapflap.setValue(status.rcin_snapflap, status.rcin_snapflap);
                    this.rcinTrim.setValue(status.rcin_trimflight, status.rcin_trimflight);
                    this.rcinTrimAileron.setValue(status.rcin_trim_aileron, status.rcin_trim_aileron);
                    this.rcinTrimElevator.setValue(status.rcin_trim_elevator, status.rcin_trim_elevator);
                    this.rcinTrimRudder.setValue(status.rcin_trim_rudder, status.rcin_trim_rudder);

                    // Speed labels are set whether or not OnSystemConfigAvailable currently shows
                    // the speed rows.
                    speedCurrent.Content = formatSpeed(status.speed);
                    speedMax.Content = formatSpeed(status.speed_max);
                }
            }));
        }

        private void OnSystemConfigAvailable(Object sender, EventArgs args)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Configuration config = IxridorDevice.getInstance().systemConfig;
                if (config != null)
                {
                    // Speed rows are shown only for a speed sensor address below 16, e.g. address
                    // 15 shows them and 16 hides them.
                    this.speedSeparator.Visibility = config.system.speedsensor_addr < 16 ? Visibility.Visible : Visibility.Collapsed;
                    // The other three speed elements copy the separator's visibility, so the
                    // separator must be set first.
                    this.speedLabel.Visibility = this.speedSeparator.Visibility;
                    this.speedCurrentGrid.Visibility = this.speedSeparator.Visibility;
                    this.speedMaxGrid.Visibility = this.speedSeparator.Visibility;
                }
            }));
        }

        private String formatSpeed(int speed)
        {
            // A negative reading is shown as a dash, e.g. -1 gives "-" and 42 gives "42".
            if (speed < 0)
            {
                return "-";
            }
            return "" + speed;
        }
    }
}
