/*
 * A picker window that lists 18 channel rows tagged 0 to 17, plus a "not assigned" row tagged 18.
 * It marks the preselected row and closes with selectedItemID set to the clicked row's tag. While
 * open, it listens to the device's RC input event and refreshes each channel bar from the latest
 * raw RC message, hiding rows whose reading is zero. That subscription is removed when the window
 * closes. Pressing on the header and moving the mouse drags the window, clamped to non-negative
 * screen coordinates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using Ixridor_1_3_6.pages;
using Ixridor_1_3_6.util;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.pages.servo;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.communication;

namespace Ixridor_1_3_6.pages.receiver
{
    /// <summary>
    /// Interaction logic for ReceiverChannelWindow.xaml
    /// </summary>
    public partial class ReceiverChannelWindow : Window
    {
        /// <summary>
        /// Holds the tag of the clicked row once the window has closed; it stays -1 when the window
        /// is closed by Esc or the close button.
        /// </summary>
        public int selectedItemID = -1;

        public ReceiverChannelWindow(String channelName, int selectedChannel)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);

            header.Content = (String)FindResource("RECEIVER_CHANNELSELECTION_HEADER") + " " + channelName;

            FormattedText ftext = new FormattedText(header.Content.ToString(),
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, new Typeface(header.FontFamily, header.FontStyle, header.FontWeight, header.FontStretch), header.FontSize, Brushes.Black);
            // If the measured header text is wider than the window minus 70 units, the font
            // shrinks by 3 once; the text is not measured again afterward.
            if (ftext.Width > this.Width - 70)
            {
                header.FontSize = header.FontSize - 3;
            }

            for (int i = 0; i < 18; i++)
            {
                ReceiverChannelComponent item = new ReceiverChannelComponent();
                item.Tag = i;
                item.ChannelName = (String)FindResource("RECEIVER_CHANNELSELECTION_CHANNEL") + " " + (i + 1);
                item.MouseUp += OnItemMouseUp;
                panel.Children.Add(item);
            }

            ReceiverChannelComponent notAssigned = new ReceiverChannelComponent();
            notAssigned.ChannelName = (String)FindResource("RECEIVER_CHANNELSELECTION_NOT_ASSIGNED");
            // Tag 18 is one past the last channel index, so the i < 18 check in OnRCInputAvailable
            // skips this row.
            notAssigned.Tag = 18;
            notAssigned.MouseUp += OnItemMouseUp;
            notAssigned.ShowRC = false;
            panel.Children.Add(notAssigned);

            PreviewKeyDown += new KeyEventHandler(HandleEsc);

            ((ReceiverChannelComponent)panel.Children[selectedChannel]).Selected = true;

            // Fills the bars at once from whatever RC message the device already holds, before
            // subscribing for later updates.
            OnRCInputAvailable(null, null);
            IxridorDevice.getInstance().RCInputAvailable += OnRCInputAvailable;
            this.Closed += OnWindowClosed;
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Removing the handler stops the device singleton from keeping and calling into a
            // closed window.
            IxridorDevice.getInstance().RCInputAvailable -= OnRCInputAvailable;
        }

        private void OnRCInputAvailable(object sender, EventArgs e)
        {
            // The rows are UI elements, so the refresh is queued on the window's dispatcher rather
            // than run on the calling thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RAWRCInputMessage rc = IxridorDevice.getInstance().rcInput;
                if (rc != null)
                {
                    foreach (ReceiverChannelComponent item in panel.Children)
                    {
                        int i = (int)item.Tag;
                        if (i < 18)
                        {
                            item.ChannelValue = rc.channels[i];
                            // A reading of 0 hides the row while keeping its layout space (Hidden
                            // rather than Collapsed) and clears its hover flag.
                            if (rc.channels[i] == 0)
                            {
                                item.Visibility = System.Windows.Visibility.Hidden;
                                item.highlighted = false;
                            }
                            else
                            {
                                item.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            }));
        }

        private void OnItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.selectedItemID = (int)((ReceiverChannelComponent)sender).Tag;
            Close();
        }

        Cursor currentCursor = null;
        Point pos;
        double orgLeft;
        double orgTop;

        /// <summary>
        /// Records the screen point of the press and the window's origin; OnMouseMove then offsets
        /// the window by how far the pointer has moved since this press. Capturing the mouse on the
        /// header keeps move events arriving after the pointer leaves it.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.currentCursor = Cursors.Arrow;
            this.pos = this.PointToScreen(Mouse.GetPosition(this));
            this.orgLeft = this.Left;
            this.orgTop = this.Top;
            Mouse.Capture(header);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture and clearing currentCursor ends the drag, since OnMouseMove only
            // moves the window while currentCursor is Arrow.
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
                    // Example: window at (100, 50), pressed at screen (300, 80), pointer now at
                    // (250, 90) gives left 50 and top 60. Negative results are clamped to 0.
                    double left = orgLeft + p.X - pos.X, top = orgTop + p.Y - pos.Y;
                    if (left < 0) left = 0;
                    if (top < 0) top = 0;
                    Left = left;
                    Top = top;
                }
            }
        }

        private void OnCloseMouseEnter(object sender, MouseEventArgs e)
        {
            btnClose.Source = UITool.getImageResource("/res/window_close_highlighted.png");
        }

        private void OnCloseMouseLeave(object sender, MouseEventArgs e)
        {
            btnClose.Source = UITool.getImageResource("/res/window_close.png");
        }

        private void OnCloseMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only swaps in the pressed image; the window closes on mouse up.
            btnClose.Source = UITool.getImageResource("/res/window_close_pressed.png");
        }

        private void OnCloseMouseUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns the arrow cursor for any position.
        /// </summary>
        private Cursor getCursor(Point pos)
        {
            return Cursors.Arrow;
        }
    }
}
