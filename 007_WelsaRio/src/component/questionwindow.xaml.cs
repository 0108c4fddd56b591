/*
 * Asks the user to confirm or cancel and records the choice in WasOK, which OK sets to true and
 * Cancel to false before closing. The constructor hooks activation so that, with an owner, the
 * window centres horizontally on it 150 units below its top. The header drags the window as in the
 * hint window: press records the start, move shifts by the pointer offset, release ends it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelsaRio.component
{
    /// <summary>
    /// Interaction logic for QuestionWindow.xaml
    /// </summary>
    public partial class QuestionWindow : Window
    {
        Cursor currentCursor;

        Point pos;
        double orgLeft, orgTop;

        public QuestionWindow()
        {
            this.InitializeComponent();
            // Starts false, so closing any way other than OK leaves WasOK false for the caller to
            // read.
            this.WasOK = false;
            // Runs on every activation, so the window re-centres whenever it becomes active again,
            // not only when first shown.
            Activated += new EventHandler(OnActivated);
        }

        public new string Content
        {
            get { return content.Content.ToString(); }
            set
            {
                content.Content = value;
            }
        }

        public string Header
        {
            get { return header.Content.ToString(); }
            set
            {
                header.Content = value;
            }
        }

        public bool WasOK
        {
            get;
            set;
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            this.WasOK = true;
            this.Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.WasOK = false;
            this.Close();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentCursor = Cursors.Arrow;
            pos = this.PointToScreen(Mouse.GetPosition(this));
            orgLeft = Left;
            orgTop = Top;
            // Capture keeps move and up events coming while the window follows the pointer.
            Mouse.Capture(header);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            currentCursor = null;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Cursor = getCursor(e.GetPosition(this));

            // Drags only between mouse down and mouse up, while currentCursor is Arrow.
            if (currentCursor == Cursors.Arrow)
            {
                Point pos2 = this.PointToScreen(Mouse.GetPosition(this));
                if (pos2 != pos)
                {
                    double left = orgLeft + pos2.X - pos.X;
                    double top = orgTop + pos2.Y - pos.Y;

                    if (left < 0) left = 0;
                    // Clamping stops the window at 0 on the left and top; right and bottom are not
                    // limited.
                    if (top < 0) top = 0;

                    Left = left;
                    Top = top;
                }
            }
        }

        void OnActivated(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                Point parPos = this.Owner.PointToScreen(new Point(0, 0));
                Left = parPos.X + this.Owner.ActualWidth / 2 - this.ActualWidth / 2;
                Top = parPos.Y + 150;
            }
        }

        private Cursor getCursor(Point pos)
        {
            // Returns Arrow for any position, so the cursor never changes.
            return Cursors.Arrow;
        }
    }
}
