/*
 * Easy receiver settings: a receiver type selector offering types 2 to 7, defaulting to 5, and a
 * telemetry button that opens ReceiverTelemetry. RC input is passed to devices only while this
 * page is the one shown. When version info arrives or the configuration changes, the selector is
 * disabled if VersionHelper.isMLINK is true for the device's version. In the same step, the
 * telemetry button is shown only for type 5; Hidden keeps its space in the layout.
 */
#pragma warning disable 1591

namespace Ixridor_1_1_1 {

    /// <summary>
    /// ReceiverEasy
    /// </summary>
    public partial class ReceiverEasy : System.Windows.Controls.UserControl {

        /// <summary>
        /// ReceiverEasy
        /// </summary>
        public ReceiverEasy() {
            this.InitializeComponent();
            
            // load styles to local resources
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            
            for(int i = 2; i < 8; ++i)
            {
                this.receiverType.addItem(i, Ixridor_1_1_1.util.StringResource.getString("system.rcin_receivertype_" + i));
            }
            this.receiverType.setValue(5);
            
            // ReceiverPage.pageSwitch must already be set when this control is built, because this
            // line dereferences it.
            pages.receiver.ReceiverPage.pageSwitch.PageChanged += OnPageSwitch;
            
            communication.IxridorDevice.getInstance().VersionInfoAvailable += onVersionInfo;
            communication.IxridorDevice.getInstance().SystemConfigChanged += onVersionInfo;
        }
        
        private void OnPageSwitch(object sender, Ixridor_1_1_1.pages.PageSwitchEventArgs args)
        {
            // Any switch to another page turns RC input off, so passthrough is on only while this
            // exact control is displayed.
            if (System.Object.ReferenceEquals(args.page, this))
            {
                // pass RC inputs to devices
                Ixridor_1_1_1.IxridorInterface.rcInputEnabled = true;
            }
            else
            {
                // do not pass RC inputs to devices
                Ixridor_1_1_1.IxridorInterface.rcInputEnabled = false;
            }
        }
        
        private void onVersionInfo (object sender, System.EventArgs args)
        {
            if (Ixridor_1_1_1.communication.IxridorDevice.getInstance().versionInfo != null)
            {
                if (Ixridor_1_1_1.util.VersionHelper.isMLINK(Ixridor_1_1_1.communication.IxridorDevice.getInstance().versionInfo))
                    receiverType.IsEnabled = false;
                else
                    receiverType.IsEnabled = true;
                
                // visibility of telemetry setup button
                if (receiverType.getValue() == 5)
                    telemetry.Visibility = System.Windows.Visibility.Visible;
                else
                    telemetry.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        
        private void telemetry_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new ReceiverTelemetry is built on every click and shown through the shared page
            // switch.
            Ixridor_1_1_1.ReceiverTelemetry telemetry = new Ixridor_1_1_1.ReceiverTelemetry();
            
            Ixridor_1_1_1.pages.receiver.ReceiverPage.pageSwitch.switchTo(telemetry);
        }
    }
}

#pragma warning restore 1591
