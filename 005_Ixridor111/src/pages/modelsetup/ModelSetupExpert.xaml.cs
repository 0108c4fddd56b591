/*
 * Expert view of the model setup that reads the wing type from the device configuration each time
 * the page switcher shows it, then sets its type label and the visibility of its mix panels to
 * match. The constructor subscribes to the switcher's PageChanged event, and the handler ignores
 * events for any other page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;

namespace Ixridor_1_1_1.pages.modelsetup
{
    /// <summary>
    /// Interaction logic for ModelSetupExpert.xaml
    /// </summary>
    public partial class ModelSetupExpert : UserControl
    {
        private PageSwitchInterface pageSwitch;

        public ModelSetupExpert(PageSwitchInterface pageSwitch)
        {
            this.pageSwitch = pageSwitch;
            InitializeComponent();

            // Merged so that FindResource below can look up the MODELSETUP_TYPE_* keys from the
            // shared dictionary.
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            // The refresh runs on every show rather than once here, so a wing type changed
            // elsewhere is picked up the next time this view is displayed.
            pageSwitch.PageChanged += onPageChanged;
        }

        public void onPageChanged(object sender, PageSwitchEventArgs args)
        {
            if (args.page == this)
            {
                // A null result means no value is known, and the label and panels are left as they
                // were.
                long? type = IxridorDevice.getInstance().getConfigValue("system.wingtype");
                if (type != null)
                {
                    long t = (long)type;
                    // Types 1 and 2 are both shown as delta, with only the aileron and elevator
                    // mixes visible. Type 3 shows only the additional elevator-aileron mix. Type 4
                    // shows everything except the aileron mix. Any other value matches no case and
                    // changes nothing.
                    switch (t)
                    {
                        case 1:
                        case 2:
                            modelTypeString.Content = (String)FindResource("MODELSETUP_TYPE_DELTA");
                            additionalElevatorAileronMix.Visibility = System.Windows.Visibility.Collapsed;
                            aileronMix.Visibility = System.Windows.Visibility.Visible;
                            elevatorMix.Visibility = System.Windows.Visibility.Visible;
                            rudderMix.Visibility = System.Windows.Visibility.Collapsed;
                            break;

                        case 3:
                            modelTypeString.Content = (String)FindResource("MODELSETUP_TYPE_CLASSIC");
                            additionalElevatorAileronMix.Visibility = System.Windows.Visibility.Visible;
                            aileronMix.Visibility = System.Windows.Visibility.Collapsed;
                            elevatorMix.Visibility = System.Windows.Visibility.Collapsed;
                            rudderMix.Visibility = System.Windows.Visibility.Collapsed;
                            break;

                        case 4:
                            modelTypeString.Content = (String)FindResource("MODELSETUP_TYPE_VTAIL");
                            additionalElevatorAileronMix.Visibility = System.Windows.Visibility.Visible;
                            aileronMix.Visibility = System.Windows.Visibility.Collapsed;
                            elevatorMix.Visibility = System.Windows.Visibility.Visible;
                            rudderMix.Visibility = System.Windows.Visibility.Visible;
                            break;
                    }
                }
            }
        }
    }
}
