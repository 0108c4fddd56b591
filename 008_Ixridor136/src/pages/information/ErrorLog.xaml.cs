/*
 * Shows the device's four error counters and lets the user request a reset. The counters are
 * refreshed when the device raises ErrorLogAvailable and when the information page switches to
 * this control. Both paths read the cached error log from the device singleton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using ErrorLogMessage = Ixridor_1_3_6.communication.messages.ErrorLog;

namespace Ixridor_1_3_6.pages.information
{
    /// <summary>
    /// Interaction logic for ErrorLog.xaml
    /// </summary>
    public partial class ErrorLog : UserControl
    {
        public ErrorLog()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(IxridorInterface.dict);
            IxridorDevice.getInstance().ErrorLogAvailable += OnErrorLogAvailable;
            InformationPage.pageSwitch.PageChanged += OnPageSwitch;
        }

        private void OnPageSwitch(Object sender, PageSwitchEventArgs args)
        {
            if (args.page == this)
            {
                // The handler ignores its arguments, so passing nulls just re-reads the cached
                // log.
                OnErrorLogAvailable(null, null);
            }
        }

        private void OnErrorLogAvailable(Object sender, EventArgs args)
        {
            ErrorLogMessage errorLog = IxridorDevice.getInstance().errorLog;
            // With no log received yet, the counters keep their current values.
            if (errorLog != null)
            {
                brownout.Value = errorLog.errorcount_brownout;
                watchdog.Value = errorLog.errorcount_watchdog;
                i2cerror.Value = errorLog.errorcount_i2c;
                rcinput.Value = errorLog.errorcount_rcinput;
            }
        }

        private void OnResetErrorLogClicked(object sender, RoutedEventArgs e)
        {
            // The displayed counts are not cleared here; they change when a new log arrives or the
            // page is shown again.
            IxridorDevice.getInstance().sendMessageAndReceive(ErrorLogMessage.RESETERRORLOG, null);
        }


    }
}
