/*
 * Displays a short coloured message centred over its owner window and closes it after three
 * seconds unless autoclose is false. It re-centres whenever the owner moves or resizes by hooking
 * those owner events to the centring handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace WelsaRio.component
{
    /// <summary>
    /// Interaction logic for MessageToast.xaml
    /// </summary>
    public partial class MessageToast : Window
    {
        /// <summary>
        /// Shared multiplier for the font size of every toast created afterwards; at 1.5 a size of
        /// 12 becomes 18.
        /// </summary>
        public static double Scale = 1.0;

        /// <summary>
        /// Picks red for errors and green otherwise, then defers to the colour constructor.
        /// </summary>
        public MessageToast(string toastText, Window owner, bool error = false, bool autoclose = true)
            : this(toastText, owner, error ? Color.FromRgb(240, 40, 50) : Color.FromRgb(80, 160, 70), autoclose)
        {
        }

        public MessageToast(string toastText, Window owner, Color background, bool autoclose)
        {
            InitializeComponent();
            this.Background = new SolidColorBrush(background);
            this.text.FontSize *= Scale;
            this.text.Text = toastText;

            if (autoclose)
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 3);
                timer.Tick += onTimerClose;
                timer.Start();
            }
            this.Owner = owner;

            // owner must not be null, since it is dereferenced here.
            owner.LocationChanged += new EventHandler(OnActivated);
            owner.SizeChanged += new SizeChangedEventHandler(OnActivated);
        }

        public void onTimerClose(object sender, EventArgs args)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            // Stopping and unhooking the timer keeps it from ticking again; the check lets the
            // method be called with another sender.
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= onTimerClose;
            }
            this.Close();
        }

        void OnActivated(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                Point ownerPosition = this.Owner.PointToScreen(new Point(0, 0));
                Left = ownerPosition.X + this.Owner.ActualWidth / 2 - this.ActualWidth / 2;
                Top = ownerPosition.Y + this.Owner.ActualHeight / 2 - this.ActualHeight / 2;
            }
        }
    }

}
