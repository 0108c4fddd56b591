/*
 * Provides a child window drawn inside a parent Grid, with its own header, close button and drag
 * and resize handling. addContent hosts one element, sizes the frame around it and only then hooks
 * up the mouse handlers, so a window without content does not react to drags. The position is kept
 * in the Margin's left and top, and drag coordinates are taken relative to the parent, so a move
 * is a margin change. close detaches the control from its Grid and raises Closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using WelsaRio.util;

namespace WelsaRio.mdi
{
    public partial class MDIWindow : UserControl
    {
        #region variables

        /// <summary>
        /// Drag mode: null when idle, Cursors.Arrow for moving, otherwise the resize cursor that
        /// was showing at the press.
        /// </summary>
        private Cursor currentCursor = null;
        private Point pos;
        /// <summary>
        /// Margin at the start of a move; its Left and Top are the window's offset inside the
        /// parent.
        /// </summary>
        private Thickness orgMargin;
        private double orgWidth, orgHeight;

        /// <summary>
        /// Smallest size a resize can reach, fixed in addContent to the initial frame size.
        /// </summary>
        private double minWidth;
        private double minHeight;

        public const int BORDER_WIDTH = 5;
        public const int HEADER_HEIGHT = 25;

        #endregion

	public MDIWindow()
	{
		InitializeComponent();
	}

        public event EventHandler Closed;

        public void addContent(FrameworkElement element, string title)
        {
            // Frame size is the content size plus borders: 5 on the bottom and on each side, and
            // the 25-unit header on top. A 400x300 element gives a 410x330 window.
            this.Height = element.Height + MDIWindow.BORDER_WIDTH + MDIWindow.HEADER_HEIGHT;
            this.Width = element.Width + MDIWindow.BORDER_WIDTH * 2;

            element.Margin = new Thickness(MDIWindow.BORDER_WIDTH, MDIWindow.HEADER_HEIGHT, MDIWindow.BORDER_WIDTH, MDIWindow.BORDER_WIDTH);
            element.VerticalAlignment = VerticalAlignment.Stretch;
            element.HorizontalAlignment = HorizontalAlignment.Stretch;
            
            // The starting size becomes the minimum, and the element's own size is then cleared to
            // NaN so it stretches with the frame inside its margin instead of keeping a fixed
            // size.
            minWidth = this.Width;
            minHeight = this.Height;
            element.Width = double.NaN;
            element.Height = double.NaN;
            this.mainGrid.Children.Add(element);

            lblTitle.Content = title;

            // Handlers are attached here rather than in the constructor, so dragging and resizing
            // begin only once content is added.
            this.MouseUp+=new MouseButtonEventHandler(OnMouseUp);
            this.MouseDown+=new MouseButtonEventHandler(OnMouseDown);
            this.MouseMove+=new MouseEventHandler(OnMouseMove);
        }

        public void close()
        {
            // Removal and the Closed event happen only when the parent is a Grid; with any other
            // parent the call does nothing.
            if (this.Parent is Grid)
            {
                ((Grid)this.Parent).Children.Remove(this);

                //notify listeners
                fireClosed();
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            //check if cursor is in move mode to drag the window
            if (e.GetPosition(this).Y < MDIWindow.HEADER_HEIGHT)
            {
                //ignore events on close button
                if (e.GetPosition(this).X < (this.Width - 35))
                {
                    currentCursor = Cursors.Arrow;
                    // The start point is relative to the parent, which stays fixed while this
                    // control moves, so the measured travel does not shift with the window.
                    pos = Mouse.GetPosition((UIElement)this.Parent);
                    orgMargin = this.Margin;
                    // Capture keeps mouse events on this control when the pointer leaves it during
                    // a drag.
                    Mouse.Capture(this);
                }
            }

            //check if cursor is in size mode to resize the window
            if (this.Cursor != Cursors.Arrow)
            {
                currentCursor = this.Cursor;
                pos = Mouse.GetPosition((UIElement)this.Parent);
                orgWidth = this.Width;
                orgHeight = this.Height;
                Mouse.Capture(this);
            }
        }
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            currentCursor = null;
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = getCursor(e.GetPosition(this));

            //move mode
            if (currentCursor == Cursors.Arrow)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point curPos = Mouse.GetPosition((UIElement)this.Parent);
                    if (curPos != pos)
                    {
                        // The new offset is the original margin plus pointer travel: margin left
                        // 50, press at X 200 and pointer at 260 give left 110. Negative results
                        // are clamped to 0, and there is no limit on the right or bottom.
                        double left = orgMargin.Left + curPos.X - pos.X;
                        double top = orgMargin.Top + curPos.Y - pos.Y;

                        if (left < 0)
                        {
                            left = 0;
                        }
                        if (top < 0)
                        {
                            top = 0;
                        }
                        
                        // Right and bottom margins are zeroed, so only the left and top values
                        // place the window.
                        this.Margin = new Thickness(left, top, 0, 0);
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
                        double height = orgHeight + curPos.Y - pos.Y;
                        // Unlike the main window, a height below the minimum snaps to minHeight
                        // instead of being ignored; width below does the same.
                        if (height < minHeight)
                        {
                            height = minHeight;
                        }
                        this.Height = height;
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
                        double width = orgWidth + curPos.X - pos.X;
                        if (width < minWidth)
                        {
                            width = minWidth;
                        }                        
                        this.Width = width;
                    }
                }
            }
        }

        private void OnCloseEnter(object sender, MouseEventArgs e)
        {
            btnClose.Source = UITool.getImageResource("/res/close_frame_highlighted.png");
        }
        private void OnCloseLeave(object sender, MouseEventArgs e)
        {
            btnClose.Source = UITool.getImageResource("/res/close_frame.png");
        }
        private void OnCloseDown(object sender, MouseButtonEventArgs e)
        {
            btnClose.Source = UITool.getImageResource("/res/close_frame_pressed.png");
        }
        private void OnCloseUp(object sender, MouseButtonEventArgs e)
        {
            close();

        }

        /// <summary>
        /// Same edge rules as the main window, but with the 25-unit header: bottom-right corner,
        /// then bottom edge, then right edge below the header, else arrow.
        /// </summary>
        private Cursor getCursor(Point pos)
        {
            Cursor cursor = null;

            if (pos.Y > this.Height - MDIWindow.BORDER_WIDTH && pos.X > this.Width - MDIWindow.BORDER_WIDTH)
            {
                cursor = Cursors.SizeNWSE;
            }
            else if (pos.Y > this.Height - MDIWindow.BORDER_WIDTH)
            {
                cursor = Cursors.SizeNS;
            }
            else if (pos.Y > MDIWindow.HEADER_HEIGHT && pos.X > this.Width - MDIWindow.BORDER_WIDTH)
            {
                cursor = Cursors.SizeWE;
            }
            else
            {
                cursor = Cursors.Arrow;
            }

            return cursor;
        }

        private void fireClosed()
        {
            // Closed is raised synchronously to any subscribers, and skipped when there are none.
            if (this.Closed != null)
            {
                this.Closed(this, EventArgs.Empty);
            }
        }
    }
}
