/*
 * Modal OK/Cancel dialog with header and body text, which the user can drag by its header and
 * which positions itself relative to its owner. WasOK starts false and is set by the two buttons
 * before closing, so closing the window any other way reads as Cancel.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.IO;
using Path = System.Windows.Shapes.Path;

namespace Ixridor_Dispatcher
{
    public partial class QuestionWindow : Window
    {
        public QuestionWindow()
        {
            InitializeComponent();
            this.WasOK = false;
            Activated += OnActivated;
        }

        /// <summary>
        /// Hides Window.Content: assignments made through a QuestionWindow reference set the
        /// content label, not the whole window.
        /// </summary>
        public string Content
        {
            get
            {
                return content.Content.ToString();
            }

            set
            {
                content.Content = value;
            }
        }

        public string Header
        {
            get
            {
                return header.Content.ToString();
            }

            set
            {
                header.Content = value;
            }
        }

        public Boolean WasOK
        {
            get;
            set;
        }
        
        /// <summary>
        /// Drag state. currentCursor is Arrow only between mouse down and mouse up. pos is the
        /// pointer's screen position and orgLeft/orgTop the window position when the drag began.
        /// </summary>
        private Cursor currentCursor;
        private Point pos;
        private double orgLeft;
        private double orgTop;
        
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
            // Capturing the header keeps move events coming even when the pointer leaves it
            // quickly.
            Mouse.Capture(this.header);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            currentCursor = null;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            this.Cursor = getCursor(p);

            // Moves the window by the pointer's offset since mouse down. Example: a window at
            // (100, 50) with the pointer moving from (300, 200) to (250, 180) gets Left 50 and Top
            // 30. A pointer at (150, 100) would give -50 and -50, which are clamped to 0.
            if (currentCursor == Cursors.Arrow)
            {
                Point mpos = this.PointToScreen(Mouse.GetPosition(this));
                if (mpos != pos)
                {
                    double orgLeft2 = orgLeft + (mpos.X - pos.X);
                    double orgTop2 = orgTop + (mpos.Y - pos.Y);
                    if (orgLeft2 < 0)
                    {
                        orgLeft2 = 0;
                    }
                    if (orgTop2 < 0)
                    {
                        orgTop2 = 0;
                    }
                    Left = orgLeft2;
                    Top = orgTop2;
                }
            }
        }

        private Cursor getCursor(Point pos)
        {
                return Cursors.Arrow;
        }

        private void OnActivated(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                Point p = this.Owner.PointToScreen(new Point(0, 0));
                // Centres the window horizontally over the owner and puts its top 150 units below
                // the owner's top. This runs on every activation, not only the first.
                this.Left = p.X + (this.Owner.ActualWidth / 2) - (this.ActualWidth / 2);
                this.Top = p.Y + 150;
            }

        }
    }
}
