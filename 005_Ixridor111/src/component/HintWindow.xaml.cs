/*
 * Movable message window. OnActivated centres it horizontally over its owner, 150 pixels below the
 * owner's top, and dragging the header moves it. OnMouseDown stores the screen pointer and window
 * position and captures the mouse to header. OnMouseMove shifts the window by the pointer delta
 * while a drag is flagged, and OnMouseUp releases capture and ends the drag.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixridor_1_1_1.component {
	public partial class HintWindow : Window {

		/// <summary>
		/// Serves as the drag flag: Arrow while the button is held, null otherwise.
		/// </summary>
		private Cursor currentCursor;
		private Point pos;
		//**for window movement
		private double orgLeft;
		private double orgTop;

		public HintWindow() {
			this.InitializeComponent();
		}

		//---------------------------------------------------
		//	EVENTS
		//---------------------------------------------------
		private void OnActivated(object sender, EventArgs e) {
			if (this.Owner != null) {
				Point ownerPos = this.Owner.PointToScreen(new Point(0, 0));
				this.Left = ownerPos.X + this.Owner.ActualWidth / 2 - this.ActualWidth / 2;
				this.Top = ownerPos.Y + 150;
			}
		}

		//----------------------------------------
		//	Button-Events
		//----------------------------------------
		private void OnOKClick(object sender, RoutedEventArgs e) {
			this.Close();
		}

		//----------------------------------------
		//	Header-Events
		//----------------------------------------
		private void OnMouseDown(object sender, MouseButtonEventArgs e) {
			this.currentCursor = Cursors.Arrow;
			this.pos = this.PointToScreen(Mouse.GetPosition(this));
			this.orgLeft = this.Left;
			this.orgTop = this.Top;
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
					// The new position is the start position plus the pointer offset. For example,
					// start (400,200), press at (500,300) and pointer at (480,250) give (380,150);
					// negative results are clamped to 0.
					double left = this.orgLeft + posDif.X - this.pos.X;
					double top = this.orgTop + posDif.Y - this.pos.Y;
					if (left < 0) left = 0;
					if (top < 0) top = 0;
					this.Left = left;
					this.Top = top;
				}
			}
		}

		private Cursor getCursor(Point pos) {
			return Cursors.Arrow;
		}

		//---------------------------------------------------
		//	GETTER & SETTER
		//---------------------------------------------------
		public new string Content {
			// Hides Window.Content, so reads and writes go to the text of the inner content label
			// and not the window's own content.
			get { return this.content.Content.ToString(); }
			set { this.content.Content = value; }
		}

		public string Header {
			get { return this.header.Content.ToString(); }
			set { this.header.Content = value; }
		}

	}
}
