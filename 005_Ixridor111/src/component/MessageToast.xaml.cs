/*
 * Short-lived coloured notice shown over an owner window. It closes itself on a timer and follows
 * the owner, re-centring whenever the owner moves or resizes. The bool constructor picks red for
 * errors and green otherwise, then hands off to the colour constructor.
 */
using System.Windows;
using System.Windows.Media;
using System;
using Ixridor_1_1_1.util;
using Ixridor_1_1_1.communication;

namespace Ixridor_1_1_1.component
{
    /// <summary>
    /// Interaction logic for MessageToast.xaml
    /// </summary>
    public partial class MessageToast : Window
    {
        public MessageToast(string toastText, Window owner, bool error = false)
            : this(toastText, owner, error ? Color.FromRgb(240, 40, 50) : Color.FromRgb(80, 160, 70))
        {
        }

        public MessageToast(string toastText, Window owner, Color background)
        {
            this.InitializeComponent();
            this.Background = new SolidColorBrush(background);
            text.Content = toastText;
            text.FontSize *= IxridorInterface.scale;

            System.Windows.Threading.DispatcherTimer closeTimer = new System.Windows.Threading.DispatcherTimer();
            closeTimer.Tick += onTimerClose;
            // Closes itself after three seconds; the timer is stopped when it fires.
            closeTimer.Interval = new TimeSpan(0, 0, 3);
            closeTimer.Start();
            // owner must not be null, because its LocationChanged and SizeChanged events are
            // subscribed directly. Both call OnActivated, which centres the toast horizontally 150
            // pixels below the owner's top.
            this.Owner = owner;
            this.Owner.LocationChanged += OnActivated;
            this.Owner.SizeChanged += OnActivated;
        }

        public void onTimerClose(Object sender, EventArgs args)
        {
            // Stopping the timer keeps later Tick intervals from calling Close again.
            if (sender is System.Windows.Threading.DispatcherTimer) ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            this.Close();
        }
        private void OnActivated(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                System.Windows.Point coords = this.Owner.PointToScreen(new Point(0, 0));

                this.Left = coords.X + (this.Owner.ActualWidth / 2) - (this.ActualWidth / 2);
                this.Top = coords.Y + 150;
            }
        }
    }
}
