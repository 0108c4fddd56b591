/*
 * A clickable receiver-channel selector that shows the chosen input channel's live value as a
 * progress bar. Raw RC input events update the bar and, when AutoSelectChannel is on, pick
 * whichever channel is being moved the most. A click opens a modal channel list instead. Both
 * paths set SelectedIndex and raise SelectionChanged, and a disconnect closes any open channel
 * list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6.pages.receiver
{
	public partial class ReceiverInputMappingButton : UserControl
	{
		/// <summary>
		/// Channel index behind SelectedIndex: 0 to 17 are input channels, and 18 or more show a
		/// label with no progress bar.
		/// </summary>
		private int selection;
		private RAWRCInputMessage lastInput;
		/// <summary>
		/// Running movement score for each of the 18 input channels, used by auto-selection.
		/// </summary>
		private int[] channelDiffs = new int[18];
		/// <summary>
		/// Held only while the dialog is open, so a disconnect can close it.
		/// </summary>
		private ReceiverChannelWindow channelWindow;

		public event EventHandler SelectionChanged;

		public ReceiverInputMappingButton()
		{
			this.InitializeComponent();

			AutoSelectChannel = false;
			IxridorDevice.getInstance().RCInputAvailable += OnRCInputAvailable;

			IxridorDevice.getInstance().ConnectionStateChanged += OnConnectionChanged;
		}

		private void OnRCInputAvailable(Object sender, EventArgs e)
		{
			this.Dispatcher.BeginInvoke(new Action(()=>
			{
				RAWRCInputMessage input = IxridorDevice.getInstance().rcInput;
				if (input != null)
				{
					// Index 18 has no channel to read, so the bar is left alone.
					if (SelectedIndex != 18)
						progress.Value = input.channels[SelectedIndex];

					if (AutoSelectChannel)
					{
						if (lastInput != null)
						{
							int b = 0;
							int index = 18;

							// Each update adds a channel's absolute change and takes away 100 once
							// the score exceeds 100, so only sustained motion grows it. A channel
							// moving 300 per update scores 200, 400, then 600 and is chosen on the
							// third update. A channel moving 100 per update stays at 100 and is
							// never chosen.
							for (int i = 0; i < 18; i++)
							{
								int d = Math.Abs(input.channels[i] - lastInput.channels[i]);
								channelDiffs[i] += d;
								if (channelDiffs[i] > 100)
									channelDiffs[i] -= 100;

								// Once a channel passes 500, every score is cleared, its own
								// included, so later channels in this pass compete from zero
								// against b.
								if (channelDiffs[i] > b && channelDiffs[i] > 500)
								{
									b = channelDiffs[i];
									index = i;

									for (int j = 0; j < 18; j++)
									{
										channelDiffs[j] = 0;
									}
								}
							}

							// The event fires only when the chosen channel differs from the
							// current one.
							if (index != 18 && SelectedIndex != index)
							{
								SelectedIndex = index;

								if (SelectionChanged != null)
									SelectionChanged(this, EventArgs.Empty);
							}
						}

						// The first message after enabling only seeds lastInput; comparisons start
						// with the next message.
						lastInput = input;
					}
				}
			}));
		}

		private void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			// The dialog is placed 100 units in from the owner window's right edge and 160 below
			// its top, and ShowDialog blocks until it closes.
			channelWindow = new ReceiverChannelWindow(ChannelName, selection);

			Point screenpos = Window.GetWindow(this).PointToScreen(new Point(0, 0));

			channelWindow.Left = screenpos.X + Window.GetWindow(this).ActualWidth - channelWindow.Width - 100;
			channelWindow.Top = screenpos.Y + 160;
			channelWindow.Owner = Window.GetWindow(this);
			channelWindow.ShowDialog();

			// A negative selectedItemID leaves the selection unchanged and raises no event.
			if (channelWindow.selectedItemID >= 0)
			{
				SelectedIndex = channelWindow.selectedItemID;

				if (SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
			}

			// Cleared so a later disconnect does not try to close a dialog that is already gone.
			channelWindow = null;
		}

		private void OnConnectionChanged(Object sender, EventArgs args)
		{
			this.Dispatcher.BeginInvoke(new Action(()=>
			{
				if (!IxridorDevice.getInstance().connected() && channelWindow != null)
				{
					try
					{
						// Any exception from closing is swallowed.
						channelWindow.Close();
					}
					catch (Exception)
					{
					}
				}
			}));
		}

		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			grid.Background = new SolidColorBrush(Color.FromRgb(240,240,240));
		}
		
		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			grid.Background = new SolidColorBrush(Color.FromRgb(220, 220, 220));
		}

		public int SelectedIndex
		{
			get
			{
				return selection;
			}

			set
			{
				this.selection = value;

				// Values of 18 and up hide the bar and widen the label across two grid columns.
				if (value < 18)
				{
					channel.Content = StringResource.getString("system.rcin_channelmapping_" + value);
					progress.Visibility = Visibility.Visible;
				}
				else
				{
					progress.Visibility = Visibility.Hidden;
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

		public string ChannelName { get; set; }
		public bool AutoSelectChannel { get; set; }
	}
}
