/*
 * A dialog listing 18 receiver channels and a final "not assigned" row. Clicking a row stores that
 * row's tag in selectedItemID and closes the dialog. While the dialog is open, it subscribes to
 * the device's RCInputAvailable to show live values and to hide channels that read zero, and it
 * unsubscribes when closed. Dragging on the header moves the window, with its position kept at or
 * above zero on both axes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using System.Windows.Threading;

namespace Ixridor_1_1_1.pages.receiver
{
    /// <summary>
    /// Interaction logic for ReceiverChannelWindow.xaml
    /// </summary>
    public partial class ReceiverChannelWindow : Window
    {
        /// <summary>
        /// Remains -1 when the dialog closes without a row click, for example on Escape; callers
        /// treat only values of 0 or more as a choice.
        /// </summary>
        public int selectedItemID = -1;
        private Cursor currentCursor;

        private Point pos;
        private double orgLeft;
        private double orgTop;

        public ReceiverChannelWindow(string channelName, int selectedChannel)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            header.Content = (string)FindResource("RECEIVER_CHANNELSELECTION_HEADER") + " " + channelName;

            // Tags 0 to 17 serve both as panel indexes and as indexes into input.channels.
            for (int i = 0; i < 18; i++)
            {
                ReceiverChannelComponent comp = new ReceiverChannelComponent();
                comp.Tag = i;
                comp.ChannelName = (string)FindResource("RECEIVER_CHANNELSELECTION_CHANNEL") + " " + (i + 1);
                comp.MouseUp += OnItemMouseUp;

                panel.Children.Add(comp);
            }

            // Added last so that its panel index equals its tag of 18, which lets a
            // selectedChannel of 18 select this row directly.
            ReceiverChannelComponent notAssignedComp = new ReceiverChannelComponent();
            notAssignedComp.ChannelName = (string)FindResource("RECEIVER_CHANNELSELECTION_NOT_ASSIGNED");
            notAssignedComp.Tag = 18;
            notAssignedComp.MouseUp += OnItemMouseUp;
            notAssignedComp.ShowRC = false;
            panel.Children.Add(notAssignedComp);

            PreviewKeyDown += new KeyEventHandler(HandleEsc);

            ((ReceiverChannelComponent)panel.Children[selectedChannel]).Selected = true;

            // Run once by hand so that the rows show the latest input before any new device event
            // arrives.
            OnRCInputAvailable(null, null);
            IxridorDevice.getInstance().RCInputAvailable += OnRCInputAvailable;
            Closed += OnWindowClosed;
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if ( e.Key == Key.Escape )
            {
                this.Close();
            }
        }

        void OnWindowClosed(object sender, EventArgs e)
        {
            // Detaching here keeps the device's event from calling into a closed window.
            IxridorDevice.getInstance().RCInputAvailable -= OnRCInputAvailable;
        }

        private void OnRCInputAvailable(Object sender, EventArgs e)
        {
            // The work is queued on this window's dispatcher, so the rows are updated on their UI
            // thread whichever thread raises the event.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                RAWRCInputMessage input = IxridorDevice.getInstance().rcInput;
                if (input != null)
                {
                    foreach (ReceiverChannelComponent comp in panel.Children)
                    {
                        int cid = (int)comp.Tag;
                        // Skips the "not assigned" row, which has no channel value.
                        if (cid < 18)
                        {
                            comp.ChannelValue = input.channels[cid];

                            // A reading of zero hides the row, and its hover flag is cleared along
                            // with it.
                            if (input.channels[cid] == 0)
                            {
                                comp.Visibility = System.Windows.Visibility.Collapsed;
                                comp.highlighted = false;
                            }
                            else
                            {
                                comp.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                    }
                }
            }));
        }

        private void OnItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            selectedItemID = (int)((ReceiverChannelComponent)sender).Tag;
            this.Close();
            
        }

        /// <summary>
        /// Starts a drag by recording the pointer's screen position and the window's origin, then
        /// captures the mouse to the header so that moves keep arriving while the pointer is
        /// outside it.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentCursor = Cursors.Arrow;
            pos = this.PointToScreen(Mouse.GetPosition(this));
            orgLeft = this.Left;
            orgTop = this.Top;
            Mouse.Capture(this.header);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            currentCursor = null;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Cursor = getCursor(e.GetPosition(this));
            // currentCursor works as the drag flag: it is Arrow while the button is held and null
            // after release. For example, with the window at (300,200), moving the pointer from
            // (500,400) to (450,390) puts the window at (250,190).
            if (currentCursor == Cursors.Arrow)
            {
                Point newpos = this.PointToScreen(Mouse.GetPosition(this));
                if (newpos != pos)
                {
                    double x = orgLeft + newpos.X - pos.X;
                    double y = orgTop + newpos.Y - pos.Y;

                    if (x < 0)
                    {
                        x = 0;
                    }

                    if (y < 0)
                    {
                        y = 0;
                    }

                    this.Left = x;
                    this.Top = y;
                }
            }
        }

        /// <summary>
        /// Always returns Arrow, whatever the point.
        /// </summary>
        private Cursor getCursor(Point pos)
        {
            return Cursors.Arrow;
        }
    }
}
