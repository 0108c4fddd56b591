/*
 * Basic receiver settings page: it fills a receiver-type selector, defaults it to 5, and reacts to
 * device version and config events by enabling or disabling the selector and showing or hiding a
 * telemetry button. It also sets the global rcInputEnabled flag as the receiver page switcher
 * shows or leaves this control, and it opens a new telemetry view through that same switcher.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.pages;
using Ixridor_1_3_6.pages.receiver;
using Ixridor_1_3_6.util;
using Action = System.Action;

namespace Ixridor_1_3_6 {
    /// <summary>
    /// Interaktionslogik für ReceiverEasy.xaml
    /// </summary>
    public partial class ReceiverEasy : UserControl {
        public ReceiverEasy() {
            InitializeComponent();

            Resources.MergedDictionaries.Add(IxridorInterface.dict);

            // The call order sets the order of entries in the selector, and each label comes from
            // a string key ending in the type number.
            addReceiverType(5);
            addReceiverType(8);
            addReceiverType(3);
            addReceiverType(4);
            addReceiverType(6);
            addReceiverType(9);
            addReceiverType(7);
            addReceiverType(2);

            receiverType.setValue(5);
            receiverType.UnknownValue += OnReceiverTypeUnknown;
            ReceiverPage.pageSwitch.PageChanged += OnPageSwitch;
            IxridorDevice.getInstance().VersionInfoAvailable += onVersionInfo;
            IxridorDevice.getInstance().SystemConfigChanged += onVersionInfo;
        }

        private void addReceiverType(int type) {
            receiverType.addItem(type, StringResource.getString("system.rcin_receivertype_" + type));
        }

        private void OnPageSwitch(object sender, PageSwitchEventArgs args) {
            // rcInputEnabled stays true only while this exact instance is the shown page;
            // switching to any other page turns it off.
            if(args.page == this) {
                IxridorInterface.rcInputEnabled = true;
            } else {
                IxridorInterface.rcInputEnabled = false;
            }
        }
        void onVersionInfo(object sender, System.EventArgs args) {
            VersionMessage version = IxridorDevice.getInstance().versionInfo;
            // Both the version and config events route here, and nothing is updated until version
            // info exists.
            if(version == null) {
                return;
            }
            Dispatcher.BeginInvoke((Action) (() => {
                // M-LINK doesn't support setting the receiver type
                receiverType.IsEnabled = VersionHelper.isMLINK(version) ? false : true;

                long? receiverTypeValue = IxridorDevice.getInstance().getConfigValue("system.rcin_receivertype");
                if (receiverTypeValue.HasValue) {
                    // The telemetry button is shown only for receiver type 5 and is Hidden
                    // otherwise, so it keeps its space; with no stored value the button keeps its
                    // last visibility.
                    telemetry.Visibility = receiverTypeValue.Value == 5L ? Visibility.Visible : Visibility.Hidden;
                }
            }));
        }
        private void OnReceiverTypeUnknown(object sender, InputSelectionComponent.UnknownValueEvent args) {
            // Only an unknown value of 1 is added and selected; any other unknown value is
            // ignored.
            if(args.value == 1L) {
                addReceiverType(1);
                receiverType.setValue(1);
            }
        }

        private void telemetry_Click(object sender, RoutedEventArgs e) {
            // A new telemetry view is created on each click.
            var telemetry = new ReceiverTelemetry();
            ReceiverPage.pageSwitch.switchTo(telemetry);
        }
    }
}
