/*
 * Drives a borderless main window by hand: a press in the 35-unit header, away from the close
 * button, starts a drag, and a press on the 5-unit right or bottom edge starts a resize.
 * OnMouseMove sets the cursor shape through getCursor on every move, and OnMouseDown reads that
 * shape back to pick the mode, storing the start point and original geometry in shared fields.
 * While the left button is held, OnMouseMove applies the pointer travel, and OnMouseUp releases
 * capture and ends the mode. The constructor also tags the title with the update feed and restores
 * the stored window position and size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Interop;
using WelsaRio.util;
using System.IO;
using OnlineUpdate;
using Microsoft.Win32;

namespace WelsaRio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Width of the invisible resize strip along the right and bottom edges.
        /// </summary>
        public const int BORDER_WIDTH = 5;
        /// <summary>
        /// Height of the header strip: presses above it drag the window, and getCursor offers a
        /// right-edge resize only below it, so the top right corner never resizes.
        /// </summary>
        public const int HEADER_HEIGHT = 35;

        /// <summary>
        /// Active drag mode: null when idle, Cursors.Arrow while moving, or one of SizeNS, SizeWE
        /// and SizeNWSE while resizing; set on mouse down and cleared on mouse up.
        /// </summary>
        private Cursor currentCursor = null;
        /// <summary>
        /// Mouse position at the start of a drag; in move mode it is a screen point converted to
        /// WPF units, in resize mode it is relative to the window.
        /// </summary>
        private Point pos;
        private double orgLeft, orgTop;
        private double orgWidth, orgHeight;

        /// <summary>
        /// Opens the per-user launcher key, creating it if it does not exist; FramePositionSaver
        /// below is given the same path.
        /// </summary>
        private RegistryKey regkey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Pribevo\\Launcher");

        public MainWindow()
        {
            InitializeComponent();

            content.init(this, false);

            /**
             * Check if we need to start in a special feed mode
             */
            OnlineUpdate.UpdateManager updateManager = new OnlineUpdate.UpdateManager(System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)));
            // A non-empty feed name appends the feed description to the title, so a title X
            // becomes "X  (description)".
            if (updateManager.getFeedName() != "")
            {
                lblTitle.Content = lblTitle.Content + "  (" + updateManager.getFeedDescription() + ")";
            }

            //store the location of the frame
            new FramePositionSaver(this, "SOFTWARE\\Pribevo\\Launcher", true, "");
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            //check if cursor is in move mode to drag the window
            if (e.GetPosition(this).Y < MainWindow.HEADER_HEIGHT)
            {
                //ignore events on close button
                if (e.GetPosition(this).X < (this.Width - 35))
                {
                    // The header press ignores the rightmost 35 units, where the close button
                    // sits. The start point is taken in screen space because the window itself
                    // moves during the drag, which would shift any window-relative coordinate.
                    currentCursor = Cursors.Arrow;
                    pos = UITool.realPixelsToWpf(Window.GetWindow(this), this.PointToScreen(Mouse.GetPosition(this)));
                    orgLeft = this.Left;
                    orgTop = this.Top;
                    // Capturing the mouse keeps move and up events arriving even when the pointer
                    // outruns the window.
                    Mouse.Capture((UIElement)sender);
                }
            }

            //check if cursor is in size mode to resize the window
            if (this.Cursor != Cursors.Arrow)
            {
                // this.Cursor was set by the last OnMouseMove through getCursor, so any non-arrow
                // shape here means the press landed on a resize edge.
                currentCursor = this.Cursor;
                pos = Mouse.GetPosition(this);
                orgWidth = this.Width;
                orgHeight = this.Height;
                Mouse.Capture((UIElement)sender);
            }

        }
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            currentCursor = null;
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The cursor shape is refreshed first on every move, and the next OnMouseDown relies
            // on it to choose the mode.
            this.Cursor = getCursor(e.GetPosition(this));

            //move mode
            if (currentCursor == Cursors.Arrow)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    //calculate real mouse coords
                    //note: mouse coord on mdi window are not correct (they change if mdi window is moved)
                    Point mousePoint = UITool.realPixelsToWpf(Window.GetWindow(this), this.PointToScreen(Mouse.GetPosition(this)));

                    if (mousePoint != pos)
                    {
                        // The window follows the pointer by the distance moved since the press:
                        // orgLeft 100, press at X 300 and pointer now at 250 give left 50; a
                        // pointer at 150 gives -50, which is clamped to 0 below.
                        double left = orgLeft + mousePoint.X - pos.X;
                        double top = orgTop + mousePoint.Y - pos.Y;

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

                        
                        //just make sure the window moves on the visible screen
                        var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
                        // After the clamp at 0, the window's top-left corner is also held at least
                        // 10 units inside the right and bottom of the working area of its current
                        // screen, converted from device pixels to WPF units.
                        var workingArea = screen.WorkingArea;
                        Point maxScreenPoint = UITool.realPixelsToWpf(this, new Point(workingArea.Right, workingArea.Bottom));
                        if (this.Top > maxScreenPoint.Y - 10)
                        {
                            this.Top = maxScreenPoint.Y - 10;
                        }
                        if (this.Left > maxScreenPoint.X - 10)
                        {
                            this.Left = maxScreenPoint.X - 10;
                        }
                    }
                }
            }

            //ns resize
            if (currentCursor == Cursors.SizeNS || currentCursor == Cursors.SizeNWSE)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point curPos = Mouse.GetPosition((UIElement)this.Parent);
                    if (curPos != pos)
                    {
                        // Height grows by the vertical pointer travel: orgHeight 600, press at Y
                        // 590 and pointer at 640 give 650. A value at or below MinHeight is
                        // ignored, so the height stays at its last accepted value instead of
                        // snapping to the minimum.
                        double height = orgHeight + curPos.Y - pos.Y;
                        if (height > this.MinHeight)
                        {
                            this.Height = height;
                        }
                    }
                }
            }

            //we resize
            if (currentCursor == Cursors.SizeWE || currentCursor == Cursors.SizeNWSE)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point curPos = Mouse.GetPosition((UIElement)this.Parent);
                    if (curPos != pos)
                    {
                        // Same rule horizontally; with the corner cursor SizeNWSE, both this block
                        // and the height block run on one move.
                        double width = orgWidth + curPos.X - pos.X;
                        if (width > this.MinWidth)
                        {
                            this.Width = width;
                        }
                    }
                }
            }
        }
        private Cursor getCursor(Point pos)
        {
            Cursor cursor = null;

            // Checks run from most to least specific: bottom-right corner, bottom edge, right edge
            // below the header, else arrow. With Width 1000 and Height 820, (997, 818) gives
            // SizeNWSE, (500, 818) SizeNS, (997, 100) SizeWE and (997, 20) Arrow.
            if (pos.Y > this.Height - BORDER_WIDTH && pos.X > this.Width - BORDER_WIDTH)
            {
                cursor = Cursors.SizeNWSE;
            }
            else if (pos.Y > this.Height - BORDER_WIDTH)
            {
                cursor = Cursors.SizeNS;
            }
            else if (pos.Y > HEADER_HEIGHT && pos.X > this.Width - BORDER_WIDTH)
            {
                cursor = Cursors.SizeWE;
            }
            else
            {
                cursor = Cursors.Arrow;
            }

            return cursor;
        }

        private void OnMouseCloseEnter(object sender, MouseEventArgs e)
        {
            // The close button swaps between normal, highlighted and pressed images, and the
            // window closes only on release over the button, in OnMouseCloseUp.
            btnClose.Source = UITool.getImageResource("/res/window_close_highlighted.png");
        }
        private void OnMouseCloseLeave(object sender, MouseEventArgs e)
        {
            btnClose.Source = UITool.getImageResource("/res/window_close.png");
        }
        private void OnMouseCloseDown(object sender, MouseButtonEventArgs e)
        {
            btnClose.Source = UITool.getImageResource("/res/window_close_pressed.png");
        }
        private void OnMouseCloseUp(object sender, MouseButtonEventArgs e)
        {          
            this.Close();
        }
    }
}
