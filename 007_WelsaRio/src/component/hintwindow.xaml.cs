/*
 * Shows a message under a header that the user drags to move the window, with an OK button that
 * closes it. On activation with an owner it centres horizontally on the owner, 150 units below the
 * owner's top. Mouse down records the start point and window position, mouse move shifts the
 * window by the pointer offset, and mouse up ends the drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace WelsaRio.component
{
    /// <summary>
    /// Interaction logic for HintWindow.xaml
    /// </summary>
    public partial class HintWindow : Window
    {
        /// <summary>
        /// Acts as the drag flag: Arrow from mouse down until mouse up sets it to null.
        /// </summary>
        Cursor currentCursor;

        Point pos;
        double orgLeft, orgTop;

        public HintWindow()
        {
            InitializeComponent();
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

        void OnActivated(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                Point parPos = this.Owner.PointToScreen(new Point(0, 0));
                // Example: an owner at screen x 100 that is 800 wide and a hint 300 wide give Left
                // = 100 + 400 - 150 = 350.
                Left = parPos.X + this.Owner.ActualWidth / 2 - this.ActualWidth / 2;
                Top = parPos.Y + 150;
            }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentCursor = Cursors.Arrow;
            pos = this.PointToScreen(Mouse.GetPosition(this));
            orgLeft = Left;
            orgTop = Top;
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

            if (currentCursor == Cursors.Arrow)
            {
                Point pos2 = this.PointToScreen(Mouse.GetPosition(this));
                if (pos2 != pos)
                {
                    // Starting at Left 200, Top 50 from screen (300, 100), moving to (350, 30)
                    // gives 250 and -20, and the top is then clamped to 0.
                    double left = orgLeft + pos2.X - pos.X;
                    double top = orgTop + pos2.Y - pos.Y;

                    if (left < 0) left = 0;
                    if (top < 0) top = 0;

                    Left = left;
                    Top = top;
                }
            }
        }

        private Cursor getCursor(Point pos)
        {
            return Cursors.Arrow;
        }
    }
}
