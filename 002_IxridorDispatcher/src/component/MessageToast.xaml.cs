/*
 * A coloured notification window that closes itself three seconds after it is created and follows
 * its owner window. The three-argument constructor turns the error flag into red or green and
 * passes it on to the constructor that takes a colour. Each time the owner moves or resizes, the
 * toast is centred horizontally over the owner and placed 150 units below the owner's top edge.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System;
using System.Windows.Controls;
namespace Ixridor_Dispatcher.component
{
    public partial class MessageToast : Window
    {
        public MessageToast(String toastText, Window owner, bool error = false) 
            : this(toastText, owner, (error)?Color.FromRgb(240,40,50):Color.FromRgb(80,160,70))
        {
        }
        public MessageToast(String toastText, Window owner, Color background)
        {
            InitializeComponent();            
            this.Background = new SolidColorBrush(background);
            text.Content = toastText;            
            // The font grows by the application-wide scale factor, so toasts match scaled layouts.
            text.FontSize *= IxridorDispatcher.scale;

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 3);            
            timer.Tick += new EventHandler(this.onTimerClose);
            timer.Start();
            this.Owner = owner;
            owner.LocationChanged += OnActivated;
            owner.SizeChanged += OnActivated;
        }

        public void onTimerClose(object sender, EventArgs args)
        {
            // Stopping the timer first keeps the tick from firing again after the window has
            // closed.
            if (sender is DispatcherTimer) ((DispatcherTimer)sender).Stop();
            Close();            
        }

        private void OnActivated(object sender, EventArgs e)
        {
            try
            {
                // PointToScreen throws when the owner is missing or not shown; the toast then
                // keeps its current position.
                Point p = Owner.PointToScreen(new Point(0,0));
                this.Left = p.X + Owner.ActualWidth / 2 - ActualWidth / 2;
                this.Top = p.Y + 150;
            }
            catch (Exception)
            {
                //no Owner
            }
        }
    }
}
