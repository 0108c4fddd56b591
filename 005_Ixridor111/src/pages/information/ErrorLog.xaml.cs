/*
 * Shows the device's four error counters and lets the user reset them; the counters are copied
 * from the device singleton's stored error log whenever it reports a new one and whenever the
 * information page switches to this page.
 */
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_1_1.communication;
using ErrorLogMessage = Ixridor_1_1_1.communication.messages.ErrorLog;

namespace Ixridor_1_1_1.pages.information
{
    /// <summary>
    /// Display ErrorLog. Write ErrorLog.
    /// </summary>
    public partial class ErrorLog
    {
        public ErrorLog()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
            IxridorDevice.getInstance().ErrorLogAvailable += OnErrorLogAvailable;
            InformationPage.pageSwitch.PageChanged += OnPageSwitch;
        }

        // on page switch
        private void OnPageSwitch(object sender, PageSwitchEventArgs args)
        {
            if (args.page == this)
            {
                // This reuses the data handler so the counters refresh on every visit; the handler
                // ignores both of its arguments.
                OnErrorLogAvailable(null, null);
            }
        }

        // fetch status from device
        private void OnErrorLogAvailable(object sender, System.EventArgs args)
        {
            ErrorLogMessage device = IxridorDevice.getInstance().errorLog;
            // If no error log has been received yet, the four fields keep their current values.
            if (device != null)
            {
                brownout.Value = device.errorcount_brownout;
                watchdog.Value = device.errorcount_watchdog;
                i2cerror.Value = device.errorcount_i2c;
                rcinput.Value = device.errorcount_rcinput;
            }
        }

        private void OnResetErrorLogClicked(object sender, System.Windows.RoutedEventArgs ex)
        {
            // Reset Error Log
            IxridorDevice.getInstance().sendMessage(ErrorLogMessage.RESETERRORLOG);
            IxridorDevice.getInstance().readMessage();
        }
    }
}
