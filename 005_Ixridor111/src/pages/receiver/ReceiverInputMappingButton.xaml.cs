/*
 * A button that shows which receiver channel, from 0 to 17 or 18 for none, is mapped to a
 * function, with a bar showing that channel's live value. A click opens ReceiverChannelWindow as a
 * modal dialog, and the chosen row becomes SelectedIndex. When AutoSelectChannel is on, live RC
 * input instead selects the channel that moves fastest. Both paths raise SelectionChanged. If the
 * device disconnects while the dialog is open, the dialog is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.util;
using Ixridor_1_1_1.communication.messages;

namespace Ixridor_1_1_1.pages.receiver
{
    /// <summary>
    /// Interaction logic for ReceiverInputMappingButton.xaml
    /// </summary>
    public partial class ReceiverInputMappingButton : UserControl
    {
        /// <summary>
        /// Movement totals per channel used by auto-selection; every total is cleared whenever a
        /// channel wins.
        /// </summary>
        private int[] channelDiffs = new int[18];

        private int selection;
        private RAWRCInputMessage lastInput;

        public ReceiverInputMappingButton()
        {
            InitializeComponent();
            AutoSelectChannel = false;

            IxridorDevice.getInstance().RCInputAvailable += new EventHandler(OnRCInputAvailable);
            IxridorDevice.getInstance().ConnectionStateChanged += OnConnectionChanged;
        }

        private void OnRCInputAvailable(Object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                RAWRCInputMessage input = IxridorDevice.getInstance().rcInput;

                if (input != null)
                {
                    // Index 18 means not assigned, so there is no channel value to show.
                    if (SelectedIndex != 18)
                    {
                        progress.Value = input.channels[SelectedIndex];
                    }

                    if (AutoSelectChannel)
                    {
                        if (lastInput != null)
                        {
                            int max = 0;
                            int maxIndex = 18;
                            // On each sample, a channel's total grows by the absolute change and
                            // drops by 100 once it is above 100. Only movement faster than about
                            // 100 per sample builds up. For example, a total of 90 plus a change
                            // of 520 gives 610, which becomes 510 and beats 500. A win clears
                            // every total, so a later channel in the same pass must exceed the
                            // winner's figure from this sample alone.
                            for (int i = 0; i < 18; i++)
                            {
                                int diff = Math.Abs(input.channels[i] - lastInput.channels[i]);
                                channelDiffs[i] += diff;
                                if (channelDiffs[i] > 100)
                                {
                                    channelDiffs[i] -= 100;
                                }

                                if (channelDiffs[i] > max && channelDiffs[i] > 500)
                                {
                                    max = channelDiffs[i];
                                    maxIndex = i;

                                    for (int j = 0; j < 18; j++)
                                    {
                                        channelDiffs[j] = 0;
                                    }
                                }
                            }

                            // maxIndex stays 18 when no total passed 500. The selection changes,
                            // and the event fires, only when a different channel wins.
                            if (maxIndex != 18 && SelectedIndex != maxIndex)
                            {
                                SelectedIndex = maxIndex;
                                if (SelectionChanged != null)
                                {
                                    SelectionChanged.Invoke(this, EventArgs.Empty);
                                }
                            }
                        }

                        // Updated only while auto-select is on, so the first sample after enabling
                        // it only sets the baseline.
                        lastInput = input;
                    }
                }
            }));
        }

        ReceiverChannelWindow channelWindow;
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            channelWindow = new ReceiverChannelWindow(ChannelName, selection);
            var relativeLocation = Window.GetWindow(this).TranslatePoint(new Point(0, 0), this);
            Point location = Window.GetWindow(this).PointToScreen(new Point(0, 0));
            // Places the dialog so that its right edge sits 100 units left of the owner's right
            // side, and 160 units below the owner's origin on screen.
            channelWindow.Left = location.X + Window.GetWindow(this).ActualWidth - channelWindow.Width - 100;
            channelWindow.Top = location.Y + 160;
            channelWindow.Owner = Window.GetWindow(this);
            // ShowDialog blocks until the dialog closes. Meanwhile the channelWindow field lets
            // OnConnectionChanged close it.
            channelWindow.ShowDialog();

            // Picking the row that is already selected still raises SelectionChanged.
            if (channelWindow.selectedItemID >= 0)
            {
                SelectedIndex = channelWindow.selectedItemID;
                if (SelectionChanged != null)
                {
                    SelectionChanged.Invoke(this, EventArgs.Empty);
                }
            }

            channelWindow = null;
        }

        public int SelectedIndex
        {
            get
            {
                return selection;
            }
            set
            {
                // The label's resource key is built from the index, for example 3 gives
                // "system.rcin_channelmapping_3"; index 18 also hides the bar and widens the label
                // over two columns.
                selection = value;
                if (value < 18)
                {
                    channel.Content = StringResource.getString("system.rcin_channelmapping_" + value);
                    progress.Visibility = Visibility.Visible;
                }
                else
                {
                    progress.Visibility = Visibility.Collapsed;
                    Grid.SetColumnSpan(channel, 2);
                    channel.Content = StringResource.getString("system.rcin_channelmapping_" + value);
                }


            }
        }

        public double ProgressWidth
        {
            get
            {
                return progress.Width;
            }
            set
            {
                progress.Width = value;
            }
        }

        private void OnConnectionChanged(object sender, EventArgs args)
        {
            // Acts only when the device reports that it is disconnected while a dialog is open.
            // Any exception from Close is caught and ignored.
            if (!IxridorDevice.getInstance().connected() && channelWindow != null)
            {
                try
                {
                    channelWindow.Close();
                }
                catch
                {
                    
                }
            }
        }

        public string ChannelName { get; set; }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            grid.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            grid.Background = new SolidColorBrush(Color.FromRgb(220, 220, 220));
        }

        public bool AutoSelectChannel { get; set; }
        public event EventHandler SelectionChanged;
    }
}
