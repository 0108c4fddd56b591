/*
 * Borderless message window with a header and a content label, placed over its owner and draggable
 * by its header. While a drag is in progress, currentCursor is set to Arrow and acts as the drag
 * flag. OnMouseDown stores the start point and the window position, OnMouseMove moves the window
 * by the offset and keeps it at non-negative coordinates, and OnMouseUp ends the drag.
 */
namespace CockpitSX.component
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    ///  A HintWindow.
    /// </summary>
    public partial class HintWindow : Window
    {
        /// <summary>
        /// Null when no drag is in progress; OnMouseDown sets it to Arrow.
        /// </summary>
        private Cursor currentCursor;

        /// <summary>
        /// Screen point where the drag started; used with orgLeft and orgTop to compute the offset.
        /// </summary>
        private Point pos;
        private double orgLeft;
        private double orgTop;

        public HintWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hides Window.Content, so code that sees the object as a HintWindow sets the text of the
        /// inner content label instead of replacing the whole window content.
        /// </summary>
        public string Content
        {
            get
            {
                return this.content.Content.ToString();
            }
            set
            {
                this.content.Content = value;
            }
        }

        public string Header
        {
            get
            {
                return this.header.Content.ToString();
            }
            set
            {
                this.header.Content = value;
            }
        }

        void OnActivated(object sender, System.EventArgs e)
        {
            if (Owner != null)
            {
                var pos = Owner.PointToScreen(new Point(0, 0));
                // Centers the window on the owner and sets its top 150 units below the owner's
                // top. Example: owner at x 100 and width 800, this window 300 wide, gives Left 100
                // + 400 − 150 = 350.
                Left = pos.X + (Owner.ActualWidth / 2) - this.ActualWidth / 2;
                Top = pos.Y + (150);
            }
        }

        void OnOKClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.currentCursor = System.Windows.Input.Cursors.Arrow;

            this.pos = this.PointToScreen(Mouse.GetPosition(this));
            orgLeft = Left;
            orgTop = Top;
            // Capturing the mouse on the header keeps move and up events coming while the pointer
            // is outside the window.
            Mouse.Capture(this.header);
        }

        void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            this.currentCursor = null;
        }

        void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = this.getCursor(e.GetPosition(this));

            if (this.currentCursor == System.Windows.Input.Cursors.Arrow)
            {
                Point p = this.PointToScreen(Mouse.GetPosition(this));
                // Works in screen coordinates, because moving the window shifts positions relative
                // to the window itself. Example: orgLeft 200 with a start X of 250 and a current X
                // of 180 gives newLeft 130.
                if (p != this.pos)
                {
                    // move window 

                    double newLeft = orgLeft + p.X - pos.X;
                    double newTop = orgTop + p.Y - pos.Y;

                    // negative wird nicht akzeptiert
                    if (newLeft < 0)
                    {
                        newLeft = 0;
                    }
                    if (newTop < 0)
                    {
                        newTop = 0;
                    }

                    Left = newLeft;
                    Top = newTop;
                }
            }
        }

        private Cursor getCursor(Point pos)
        {
            return System.Windows.Input.Cursors.Arrow;
        }
    }
}
