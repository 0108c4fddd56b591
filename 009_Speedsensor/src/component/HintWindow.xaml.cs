/*
 * Implements a small hint dialog that shows a header and text, positions itself over its owner
 * each time it is activated, and can be dragged by the user. Mouse-down records the start point
 * and captures the mouse on the header; mouse-move shifts the window by the pointer offset while
 * currentCursor marks a drag in progress; mouse-up releases the capture and ends the drag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Speedsensor.component
{
    /// <summary>
    /// Interaction logic for HintWindow.xaml
    /// </summary>
    public partial class HintWindow : Window
    {
        /// <summary>
        /// Acts as a drag flag: it is Arrow while the button is held and null after release.
        /// </summary>
        private Cursor currentCursor;
        private Point pos;
        private double orgLeft;
        private double orgTop;

        public HintWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This property hides the inherited Window.Content, so assigning through a HintWindow
        /// reference sets the inner element's content, not the window's.
        /// </summary>
        public string Content
        {
            get { return content.Content.ToString(); }
            set { content.Content = value; }
        }

        public string Header
        {
            get { return header.Content.ToString(); }
            set { header.Content = value; }
        }

        /// <summary>
        /// Activated fires on every activation, so a window dragged away is re-centred when it is
        /// activated again. It is placed horizontally centred on the owner, 150 units below the
        /// owner's top.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                Point point = Owner.PointToScreen(new Point(0, 0));
                this.Left = point.X + Owner.ActualWidth / 2 - this.ActualWidth / 2;
                this.Top = point.Y + 150;
            }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentCursor = Cursors.Arrow;
            pos = this.PointToScreen(Mouse.GetPosition(this));
            orgLeft = Left;
            orgTop = Top;
            // Capturing to the header keeps mouse-move events coming while the pointer leaves the
            // window during a fast drag.
            Mouse.Capture(header);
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
                Point p = this.PointToScreen(Mouse.GetPosition(this));

                if (p != pos)
                {
                    // Example: a press at screen (500,300) with the window at Left 400, Top 200,
                    // followed by a move to (450,50), gives left 350 and top -50, which is then
                    // clamped to 0.
                    double left = orgLeft + (p.X - pos.X);
                    double top = orgTop + (p.Y - pos.Y);

                    if (left < 0)
                    {
                        left = 0;
                    }

                    if (top < 0)
                    {
                        top = 0;
                    }

                    this.Left = left;
                    this.Top = top;
                }
            }
        }

        /// <summary>
        /// Always returns Arrow, whatever the pointer position.
        /// </summary>
        private Cursor getCursor(Point pos)
        {
            return Cursors.Arrow;
        }
    }
}
