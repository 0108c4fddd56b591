/*
 * Short-lived colored message window that closes itself after 3 seconds. It stays centered over
 * its owner, 150 units below the owner's top, and moves again whenever the owner moves or is
 * resized. The bool constructor picks a red background for errors and green otherwise, then passes
 * it to the Color constructor.
 */
namespace CockpitSX.component
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// Message Window, that opens for a few seconds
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
            Background = new SolidColorBrush(background);

            this.text.Content = toastText;
            // The font size is multiplied by CockpitSXInterface.scale, so the text grows or shrinks
            // with the application scale.
            this.text.FontSize *= CockpitSXInterface.scale;

            DispatcherTimer dt = new DispatcherTimer();
            // The timer is local, and onTimerClose stops it before closing, so the window closes
            // once.
            dt.Interval = new TimeSpan(0, 0, 3);
            dt.Tick += new EventHandler(this.onTimerClose);
            dt.Start();

            Owner = owner;
            // Relocating on the owner's moves and resizes keeps the toast at the same spot
            // relative to the owner.
            owner.LocationChanged += new EventHandler(this.OnActivated);
            owner.SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnActivated);
        }

        public void onTimerClose(object sender, EventArgs args)
        {
            if (sender is DispatcherTimer) ((DispatcherTimer)sender).Stop();
            this.Close();
        }

        void OnActivated(object sender, System.EventArgs e)
        {
            if (Owner != null)
            {
                var pos = Owner.PointToScreen(new Point(0, 0));
                Left = pos.X + (Owner.ActualWidth / 2) - this.ActualWidth / 2;
                Top = pos.Y + (150);
            }
        }
    }
}
