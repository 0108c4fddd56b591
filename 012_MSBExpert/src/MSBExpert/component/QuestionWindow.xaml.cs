/*
 * A question dialog whose header and content labels are set through string properties; the OK and
 * Cancel handlers store the answer in WasOK and close the window, so the caller reads WasOK once
 * it has closed. A mouse press captures the mouse to the header and records the drag origin, each
 * following move shifts the window by the pointer's offset from that origin, and release ends the
 * drag. On activation the window is centered horizontally over its owner, 150 units below the
 * owner's top.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MSBExpert.component
{   
    public partial class QuestionWindow : Window
    {
        public QuestionWindow()
        {
            InitializeComponent();            
            this.Resources.MergedDictionaries.Add(MSBExpertInterface.dict);
            // Starting at false means that closing the window any way other than the OK button
            // reads as a cancel.
            WasOK = false;
            Activated += new EventHandler(OnActivated);
        }
        public String Content {
            get
            {
                return content.Content.ToString();
            }
            set {
                content.Content=value;
            }
        }
        public String Header {
            get
            {
                return header.Content.ToString();
            }
            set
            {
                header.Content = value;
            }
        }

        public Boolean WasOK { get; set; }
        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            WasOK = true;
            this.Close();          
        }
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            WasOK = false;
            this.Close();
        }

        #region movable window

        private System.Windows.Input.Cursor currentCursor;
        private Point pos;
        private Double orgLeft;
        private Double orgTop;
        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // currentCursor set to Arrow is the drag flag that OnMouseMove checks; OnMouseUp
            // clears it to null.
            currentCursor = System.Windows.Input.Cursors.Arrow;
            // The origin is kept in screen coordinates together with the window's Left and Top at
            // the press, so every move is measured from the press and not from the previous move.
            pos = this.PointToScreen(System.Windows.Input.Mouse.GetPosition(this));
            orgLeft = Left;
            orgTop = Top;
            System.Windows.Input.Mouse.Capture(header);
        }

        private void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Input.Mouse.Capture(null);
            currentCursor = null;
        }

        private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = getCursor(e.GetPosition(this));
            // Dragging continues only while the press has set the flag; plain hovering just
            // updates the cursor.
            if (currentCursor == System.Windows.Input.Cursors.Arrow)
            {
                Point newPos = this.PointToScreen(System.Windows.Input.Mouse.GetPosition(this));
                if (newPos != pos)
                {
                    // Example: pressing at screen (300, 200) with the window at Left 100, Top 40
                    // and moving to (250, 260) gives newLeft 50 and newTop 100; moving to (150,
                    // 260) gives -50, which the check below clamps to 0.
                    Double newLeft = orgLeft + newPos.X - pos.X;
                    Double newTop = orgTop+newPos.Y-pos.Y;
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

        private System.Windows.Input.Cursor getCursor(Point pos)
        {
            // Any position yields the arrow, so the cursor never changes during a drag.
            return System.Windows.Input.Cursors.Arrow;
        }

        private void OnActivated(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                // Example: an owner at screen x 200 that is 800 wide and a 300-wide dialog give
                // Left = 200 + 400 - 150 = 450.
                Point pos = Owner.PointToScreen(new Point(0, 0));
                this.Left = pos.X + Owner.ActualWidth / 2 - this.ActualWidth / 2;
                this.Top = pos.Y + 150;
            }
        }
    }
    #endregion
}
