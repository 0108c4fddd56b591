/*
 * Small dialog that exposes its text box as FeedName, which the settings window prefills and reads
 * back after ShowDialog returns. It is dragged from its header with the left mouse button. The
 * press records the screen point and window origin, and moves shift the window by the pointer's
 * travel, clamped at 0. Each activation centres it horizontally over its Owner and places it 150
 * below the owner's top, so Owner must be set before showing.
 */
using System.Windows;
using System.Windows.Input;
using OnlineUpdate;
using Microsoft.Win32;
using System;

namespace WelsaRio
{
    /// <summary>
    /// Interaction logic TesterSettingsWindow
    /// </summary>
    public partial class TesterSettingsWindow : Window
    {
        private Cursor currentCursor;
        private Point pos;
        private double orgLeft;
        private double orgTop;

        public TesterSettingsWindow()
        {
            InitializeComponent();
        }

        public string FeedName
        {
            get { return tbFeedname.Text; }
            set { tbFeedname.Text = value; }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
            {
                // Arrow marks a drag in progress until OnMouseUp resets it to null.
                currentCursor = Cursors.Arrow;
                pos = this.PointToScreen(Mouse.GetPosition(this));
                orgLeft = this.Left;
                orgTop = this.Top;
                Mouse.Capture(header);
            }
        }
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            currentCursor = null;
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = getCursor(e.GetPosition(this));
            if (currentCursor == Cursors.Arrow)
            {
                Point posNeu = this.PointToScreen(Mouse.GetPosition(this));
                if (posNeu != pos)
                {
                    double newLeft;
                    double newTop;

                    newLeft = orgLeft + posNeu.X - pos.X;
                    // With orgTop 40, a press at y 200 and the pointer at y 150, newTop is -10,
                    // which the clamp below turns into 0.
                    newTop = orgTop + posNeu.Y - pos.Y;

                    if (newLeft < 0) newLeft = 0;
                    if (newTop < 0) newTop = 0;

                    this.Left = newLeft;
                    this.Top = newTop;
                }
            }
        }

        private void OnActivated(object sender, EventArgs e)
        {
            // Unlike the other dialogs there is no scale to apply, so only the position is set.
            Point position = Owner.PointToScreen(new Point(0, 0));
            Left = position.X + Owner.ActualWidth / 2 - this.ActualWidth / 2;
            Top = position.Y + 150;
        }

        private Cursor getCursor(Point pos)
        {
            return Cursors.Arrow;
        }
    }
}
