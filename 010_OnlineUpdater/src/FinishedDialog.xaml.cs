/*
 * A user control for the end of an update run. It shows a message and exactly one of an info or
 * error icon, and it can reveal a download button. Its exit button is passed on through Clicked.
 * The setters queue their changes on the control's dispatcher with BeginInvoke, so a worker thread
 * can call them and they return before the change appears.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace OnlineUpdater
{
    public partial class FinishedDialog : UserControl
    {
        public EventHandler Clicked;

        public FinishedDialog()
        {
            this.InitializeComponent();
            // The download button and its icon stay hidden until showDownloadLink is called.
            this.btnDownloadSoftware.Visibility = Visibility.Hidden;
            this.icoDownloadSoftware.Visibility = Visibility.Hidden;
        }

        public void setText(string text)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                this.messageText.Text = text;
            }));
        }

        public void showDownloadLink()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                this.btnDownloadSoftware.Visibility = Visibility.Visible;
                this.icoDownloadSoftware.Visibility = Visibility.Visible;
            }));
        }

        public void showError(bool error)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // Both icons are set together from one flag, so only one of them is visible at a
                // time.
                this.infoIcon.Visibility = error ? Visibility.Hidden : Visibility.Visible;
                this.errorIcon.Visibility = error ? Visibility.Visible : Visibility.Hidden;
            }));
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Clicked is a plain delegate field, not an event, so it is null until someone assigns
            // a handler.
            if (Clicked != null) Clicked(sender, e);
        }

        private void OnDownloadLinkMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Because UseShellExecute is set, the address opens in the system's default handler,
            // not as an executable.
            Process.Start(new ProcessStartInfo("http://downloads.example/download/mpx_launcher.exe") { UseShellExecute = true });
        }
    }
}
