/*
 * Shows a message in a small window owned by another window and closes it after three seconds; the
 * bool constructor only picks a red or green background and passes it to the Color constructor. On
 * activation the window centres itself horizontally over its owner, 150 units below the owner's
 * top edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
namespace Speedsensor.component
{
    public partial class MessageToast : Window
    {
        public MessageToast(string toastText, Window owner,bool error = false) : this(toastText, owner, (error)?(Color.FromRgb(240,40,50)):(Color.FromRgb(80,160,70)))
        {
 
        }


        public MessageToast(string toastText, Window owner, Color background)
        {
            InitializeComponent();
           
            this.Background = new SolidColorBrush(background);
            text.Content = toastText;
            // Create a timer
            DispatcherTimer _timer = new DispatcherTimer();
            _timer.Interval = new System.TimeSpan(0, 0, 3);
            _timer.Tick += new EventHandler(onTimerClose);
            _timer.Start();
            Owner = owner;
        }

        public void onTimerClose(object sender, EventArgs args) {
            // Stopping the timer makes this close run once; without it the timer would keep
            // ticking every three seconds.
            if (sender is DispatcherTimer) ((DispatcherTimer)sender).Stop();
            this.Close();
        }
        private void OnActivated(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                Point pos = Owner.PointToScreen(new Point(0, 0));
                this.Left = pos.X + Owner.ActualWidth / 2 - this.ActualWidth / 2;
                this.Top = pos.Y + 150;
            }
        }
    }
}
