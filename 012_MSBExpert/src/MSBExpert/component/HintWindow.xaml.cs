/*
 * A draggable hint dialog whose Header and Content properties fill its two labels. On activation
 * it centres itself horizontally over its owner, 150 units below the owner's top. Pressing the
 * mouse starts a drag that moves the window by the pointer's screen offset from the press point
 * until the button is released. During the drag, Left and Top are never set below zero.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;


namespace MSBExpert.component
{
    /// <summary>
    /// Interaktionslogik für HintWindow.xaml
    /// </summary>
    public partial class HintWindow : Window
    {
        /// <summary>
        /// Acts as the drag flag: it holds Arrow while the button is down and null otherwise.
        /// </summary>
        private Cursor currentCursor = null;
        private Point pos;
        private double orgLeft;
        private double orgTop;

        public HintWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides Window.Content, so through a HintWindow reference it reads and writes the inner
        /// label, not the window's content.
        /// </summary>
        public string Content
        {
            set
            {
                this.content.Content = value;
            }
            get
            {
                return this.content.Content.ToString();
            }
        }

        public string Header
        {
            set
            {
                this.header.Content = value;
            }
            get
            {
                return this.header.Content.ToString();
            }
        }

        private void OnActivated(object sender, System.EventArgs e)
        {
            if (this.Owner != null)
            {
                Point pos = this.Owner.PointToScreen(new Point(0.0, 0.0));

                // E.g. with the owner at screen x 100 and 800 wide, and this window 300 wide: Left
                // = 100 + 400 − 150 = 350.
                this.Left = pos.X + this.Owner.ActualWidth / 2 - this.ActualWidth / 2;
                this.Top = pos.Y + 150;
            }
        }


        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            //Mousecontrol of window
            this.currentCursor = Cursors.Arrow;
            this.pos = this.PointToScreen(Mouse.GetPosition(this));
            this.orgLeft = this.Left;
            this.orgTop = this.Top;
            // Capturing on the header keeps move and up events coming even when the pointer leaves
            // it during a fast drag.
            Mouse.Capture(header);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            this.currentCursor = null;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = getCursor(e.GetPosition(this));
            if (this.currentCursor == Cursors.Arrow)
            {
                Point tmpPos = this.PointToScreen(Mouse.GetPosition(this));

                if (tmpPos != this.pos)
                {
                    double left = this.orgLeft + (tmpPos.X - this.pos.X);
                    double top = this.orgTop + (tmpPos.Y - this.pos.Y);

                    // E.g. dragging 50 to the left from Left 20 gives −30, which is clamped to 0.
                    if (left < 0.0)
                    {
                        left = 0.0;
                    }
                    if (top < 0.0)
                    {
                        top = 0.0;
                    }

                    this.Left = left;
                    this.Top = top;
                }
            }
        }

        private Cursor getCursor(Point pos)
        {
            Cursor cursor;

            cursor = Cursors.Arrow;
            return cursor;
        }
    }
}
