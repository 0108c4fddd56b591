using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using MSBExpert.util;

namespace MSBExpert.component
{
	// A transparent popup to show short messages.
    public partial class MessageToast : Window
    {
	    // Set up a MessageToast colored red for errors or green for
		// information messages.
		public MessageToast(string toastText, Window owner,
			bool error = false) : this(toastText, owner, error ?
			Color.FromRgb(240, 40, 50) : Color.FromRgb(80, 160, 70)) {
		}

		// Set up the MessageToast.
		public MessageToast(string toastText, Window owner, Color background) {
			// A borderless window that closes itself after a short time, placed near the top of
			// its owner.
			InitializeComponent();

			this.Background = new SolidColorBrush (background);
            text.Content = toastText;

			// Set the timer to close the window after three seconds.
            DispatcherTimer timer = new DispatcherTimer();
            // The window closes three seconds after construction, not after it is first shown.
            timer.Interval = new TimeSpan(0, 0, 3);
            timer.Tick += new EventHandler(onTimerClose);
            timer.Start();
            
            // Connect to owner.
            this.Owner = owner;
        }

		// Event implementation for closing the window.
        public void onTimerClose(object sender, EventArgs args) {
            if (sender is DispatcherTimer) ((DispatcherTimer)sender).Stop();
            this.Close();
        }

		// Center the window in the owner's window.
        private void OnActivated(object sender, EventArgs e) {
            if (Owner != null) {
                Point point = Owner.PointToScreen(new Point());

                // Centered horizontally and 150 px below the owner's top. For example, an owner at
                // x=100 with width 600 and a toast width of 200 gives Left = 100 + 300 - 100 =
                // 300.
                Left = point.X + Owner.ActualWidth / 2 - this.ActualWidth / 2;
                Top = point.Y + 150;
            }
        }
    }
}
