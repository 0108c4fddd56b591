/*
 * Dialog with OK and Cancel whose result the caller reads through WasOK after it closes; the user
 * moves it by dragging its header. Mouse down stores the pointer's screen position and the
 * window's origin and captures the mouse on the header. Each move then shifts the window by the
 * pointer's offset from that start, and mouse up releases the capture. currentCursor doubles as
 * the drag flag: Arrow while dragging, null otherwise. On each activation the window is re-centred
 * horizontally over its owner, 150 px below the owner's top.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.component {
	public partial class QuestionWindow : Window {

		private Cursor currentCursor;
		private double orgLeft;
		private double orgTop;

		private Point pos;

		public QuestionWindow() {
			this.InitializeComponent();
			this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
			// Stays false unless OK is clicked, so closing the window any other way counts as
			// cancel.
			this.WasOK = false;
			this.Activated += this.OnActivated;
		}

		//************************************************
		//*	GETTER & SETTER
		//************************************************
		public new string Content {
			get { return this.content.Content.ToString(); }
			set { this.content.Content = value; }
		}

		public string Header {
			get { return this.header.Content.ToString(); }
			set { this.header.Content = value; }
		}

		public bool WasOK { get; set; }

		//************************************************
		//*	EVENTS
		//************************************************
		private void OnOKClick(object sender, RoutedEventArgs e) {
			this.WasOK = true;
			this.Close();
		}

		private void OnCancelClick(object sender, RoutedEventArgs e) {
			this.WasOK = false;
			this.Close();
		}

		private void OnMouseDown(object sender, MouseButtonEventArgs e) {
			this.currentCursor = Cursors.Arrow;
			this.pos = this.PointToScreen(Mouse.GetPosition(this));
			this.orgLeft = this.Left;
			this.orgTop = this.Top;
			// Capturing on the header keeps move and up events arriving even when a fast drag
			// leaves the window.
			Mouse.Capture(this.header);
		}

		private void OnMouseUp(object sender, MouseButtonEventArgs e) {
			Mouse.Capture(null);
			this.currentCursor = null;
		}

		private void OnMouseMove(object sender, MouseEventArgs e) {
			this.Cursor = this.getCursor(e.GetPosition(this));

			if (this.currentCursor == Cursors.Arrow) {
				Point posDif = this.PointToScreen(Mouse.GetPosition(this));
				if (posDif != this.pos) {
					// Example: pressed at screen (500, 300) with the window at (400, 250), moving
					// to (520, 290) puts the window at (420, 240). Results below 0 are held at 0,
					// so the window cannot be dragged past the top or left edge.
					double left = this.orgLeft + posDif.X - this.pos.X;
					double top = this.orgTop + posDif.Y - this.pos.Y;
					if (left < 0) left = 0;
					if (top < 0) top = 0;
					this.Left = left;
					this.Top = top;
				}
			}
		}

		private void OnActivated(object sender, EventArgs e) {
			if (this.Owner != null) {
				Point ownerPos = this.Owner.PointToScreen(new Point(0, 0));
				this.Left = ownerPos.X + this.Owner.ActualWidth / 2 - this.ActualWidth / 2;
				this.Top = ownerPos.Y + 150;
			}
		}

		private Cursor getCursor(Point pos) {
			return Cursors.Arrow;
		}
	}
}
