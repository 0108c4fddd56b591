/*
 * Shows servo information in a window that places itself over its owner and can be dragged by its
 * header. Mouse-down records the start point and captures the mouse, mouse-move shifts the window
 * by the pointer's offset, and mouse-up ends the drag. OK simply closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.communication;
using System.IO.Ports;
using System.Windows.Input;

namespace Ixridor_1_3_6.component
{
    public partial class ServoInformationWindow : Window
    {
        private Cursor currentCursor;
        private Point pos;
        private double orgLeft;
        private double orgTop;

        public ServoInformationWindow()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        private void OnActivated(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                Point absolutePos = Owner.PointToScreen(new Point(0, 0));
                // Centres horizontally on the owner and sits 150 below its top. For example, an
                // owner at (100, 200), 800 wide, with this window 300 wide gives Left 350 and Top
                // 350. This runs on every activation.
                Left = absolutePos.X + Owner.ActualWidth / 2 - this.ActualWidth / 2;
                Top = absolutePos.Y + 150;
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

            // Capturing on the header keeps move events arriving even when the pointer leaves the
            // header during a fast drag.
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

            // currentCursor doubles as the drag flag: it is Arrow only between mouse-down and
            // mouse-up, and null otherwise.
            if (currentCursor == Cursors.Arrow )
            {
                Point currentPos = this.PointToScreen(Mouse.GetPosition(this));
                if (currentPos != pos)
                {
                  double newLeft = orgLeft + currentPos.X - pos.X; 
                  double newTop = orgTop + currentPos.Y - pos.Y;
                  // Clamped so that Left and Top never go below 0.
                  if (newLeft < 0) 
                      newLeft = 0;
                  if (newTop < 0)
                      newTop = 0;
                  this.Left = newLeft;
                  this.Top = newTop;
                }
            }
        }

        private Cursor getCursor(Point pos)
        {
            return Cursors.Arrow;
        }

    }
}
