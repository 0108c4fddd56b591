/*
 * Builds the simple setup page for one flaps phase, binds its controls to that phase's
 * configuration keys, and hides rows that the device's servo mapping makes irrelevant. The
 * constructor takes a one-based phase and shows it in the header. It uses the zero-based form for
 * the key paths, then loads each control's value. It also subscribes to page changes. Each time
 * this page becomes current, showExpertSwitch is called with null, and the airbrake, snapflap and
 * aileron-mix rows are shown or collapsed from the device state read at that moment.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.communication;

namespace Ixridor_1_3_6.pages.flaps
{
    /// <summary>
    /// Interaction logic for FlapsPhaseSetupEasy.xaml
    /// </summary>
    public partial class FlapsPhaseSetupEasy : UserControl
    {
        public FlapsPhaseSetupEasy(int phase, PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            this.phase = phase;
            InitializeComponent();
            // Merged before the FindResource call below, which searches this control's resources
            // including merged dictionaries.
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // The label's $PHASE$ placeholder takes the one-based number, so phase 3 shows 3.
            this.header.Content = ((string)this.FindResource("FLAPS_PHASELABEL")).Replace("$PHASE$", phase.ToString());

            // Keys are zero-based, matching FlapsMode: phase 3 becomes 2, giving
            // system.flaps_phase.2.static_flaps.
            phase--;
            this.static_flaps.CommunicationName = "system.flaps_phase." + phase + ".static_flaps";
            this.prop_flaps.CommunicationName = "system.flaps_phase." + phase + ".allow_proportional_flaps";
            this.static_spoiler.CommunicationName = "system.flaps_phase." + phase + ".static_spoiler";
            this.prop_spoiler.CommunicationName = "system.flaps_phase." + phase + ".allow_proportional_spoiler";
            this.static_airbrake.CommunicationName = "system.flaps_phase." + phase + ".static_airbrake";
            this.prop_airbrake.CommunicationName = "system.flaps_phase." + phase + ".allow_proportional_airbrake";

            this.enable_snapflap.CommunicationName = "system.flaps_phase." + phase + ".enable_snapflap";
            this.enable_aileronmix_middle.CommunicationName = "system.flaps_phase." + phase + ".enable_aileronmix_middle";
            this.enable_aileronmix_inner.CommunicationName = "system.flaps_phase." + phase + ".enable_aileronmix_inner";


            // Values are loaded only after the names are set, so each control reads its
            // phase-specific key.
            this.static_flaps.updateValue();
            this.prop_flaps.updateValue();
            this.static_spoiler.updateValue();
            this.prop_spoiler.updateValue();

            this.static_airbrake.updateValue();
            this.prop_airbrake.updateValue();

            this.enable_snapflap.updateValue();
            this.enable_aileronmix_middle.updateValue();
            this.enable_aileronmix_inner.updateValue();

            // FlapsPage caches each phase page, so one subscription exists per phase page created.
            pageSwitch.PageChanged += new EventHandler<PageSwitchEventArgs>(this.onPageChanged);
        }

        public void onPageChanged(object sender, PageSwitchEventArgs args)
        {
            // Every page change reaches every subscriber, so work is done only when this page is
            // the target.
            if (args.page == this) {
                this.pageSwitch.showExpertSwitch(null);

                // Re-read on every visit, so the rows follow the device's current servo mapping.
                bool airbrakeMapped = IxridorDevice.getInstance().isServoFunctionMapped(112, 254, 254);
                this.airbrake_label.Visibility = airbrakeMapped ? Visibility.Visible : Visibility.Collapsed;
                this.static_airbrake.Visibility = airbrakeMapped ? Visibility.Visible : Visibility.Collapsed;
                this.prop_airbrake.Visibility = airbrakeMapped ? Visibility.Visible : Visibility.Collapsed;

                this.enable_snapflap.Visibility = IxridorDevice.getInstance().systemConfig.system.rcout_snapflap_function == 3 ? Visibility.Visible : Visibility.Collapsed;

                bool middleFlapsMapped = IxridorDevice.getInstance().isServoFunctionMapped(110, 111, 254);
                this.enable_aileronmix_middle.Visibility = middleFlapsMapped ? Visibility.Visible : Visibility.Collapsed;

                bool innerFlapsMapped = IxridorDevice.getInstance().isServoFunctionMapped(107, 108, 254);
                this.enable_aileronmix_inner.Visibility = innerFlapsMapped ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public int getPhase()
        {
            return this.phase;
        }

        private PageSwitchInterface pageSwitch;
        private int phase;
    }
}
