/*
 * Draws a bar gauge through a private Progress control placed in the content grid. The public
 * Minimum, Maximum, Value and ProgressMode properties only forward to that inner control. In
 * progress mode the bar fills from the left in proportion to Value within Minimum..Maximum. In the
 * other mode a bar grows from a centre line, to the right for positive values and to the left
 * otherwise. Only setting Value triggers a repaint; changing the range or the mode shows up on the
 * next render.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Ixridor_Dispatcher.component
{
	public partial class ProgressComponent : UserControl
	{
        private class Progress : UserControl
        {
            private int value = 0;
            private static SolidColorBrush foregroundBrush = new SolidColorBrush(Color.FromRgb(242, 168, 56));
            private static SolidColorBrush backgroundBrush = new SolidColorBrush(Color.FromRgb(230, 230, 230));
            private static Pen middlePen = new Pen(new SolidColorBrush(Color.FromRgb(130, 130, 130)), 1);

            
            public Progress()
            {
                this.SnapsToDevicePixels = true;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {   
                if (ProgressMode)
                {
                    // Value maps linearly into 0..ActualWidth, and Minimum must differ from
                    // Maximum. For example, 0..100 with Value 30 on a 200-wide bar fills 60 units,
                    // and values outside the range clamp to the edges.
                    double ypos = (((double)Value - Minimum) / ((double)Maximum - Minimum) * ActualWidth);
                    if (ypos < 0) ypos = 0;
                    if (ypos > this.ActualWidth) ypos = this.ActualWidth;
                    drawingContext.DrawRectangle(foregroundBrush, null, new Rect(0, 0, ypos, this.ActualHeight));
                    drawingContext.DrawRectangle(backgroundBrush, null, new Rect(ypos, 0, this.ActualWidth - ypos, this.ActualHeight));
                }
                else
                {
                    // The value is scaled by the full range width without subtracting Minimum and
                    // drawn at most half the width. For example, with -100..100 on a 200-wide bar,
                    // Value 50 gives 50, drawn from 100 to 150. Value -150 gives 150, clamped to
                    // 100 and drawn from 0 to 100.
                    double ypos = this.ActualWidth / (Maximum - Minimum) * Value;
                    // Zero counts as not positive and takes the left branch, with zero width.
                    bool positive = ypos > 0;
                    ypos = Math.Abs(ypos);
                    if (ypos < 0) ypos = 0;
                    if (ypos > this.ActualWidth / 2) ypos = this.ActualWidth / 2;
                    // The paint order is the full grey background, then the orange bar, then the
                    // centre line on top, so the line stays visible over the bar.
                    drawingContext.DrawRectangle(backgroundBrush, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                    if (positive)
                    {
                        drawingContext.DrawRectangle(foregroundBrush, null, new Rect(this.ActualWidth / 2, 0, ypos, this.ActualHeight));
                    }
                    else
                    {
                        drawingContext.DrawRectangle(foregroundBrush, null, new Rect(this.ActualWidth / 2 - ypos, 0, ypos, this.ActualHeight));
                    }
                    drawingContext.DrawLine(middlePen, new Point(this.ActualWidth / 2, 0), new Point(this.ActualWidth / 2, this.ActualHeight));
                }
            }

            public bool ProgressMode { get; set; }
            public int Minimum { get; set; }
            public int Maximum { get; set; }
            public int Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                    // Forces OnRender to run again so the new value shows at once.
                    this.InvalidateVisual();
                }
            }
        }
        
		public ProgressComponent()
		{
            this.SnapsToDevicePixels = true;

            this.InitializeComponent();

            this.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));

            prg = new Progress();
            // The 1-unit margin leaves a frame where this control's grey background shows around
            // the bar.
            prg.Margin = new Thickness(1);
            this.contentGrid.Children.Add(prg);

            // These setters write to the Progress added just above, so they must run after prg is
            // assigned; defaults are progress mode at 30 of 0..100.
            ProgressMode = true;
            Minimum = 0;
            Maximum = 100;
            Value = 30;
		}

        private Progress prg = new Progress();

        public int Minimum
        {
            set { this.prg.Minimum = value; }
            get { return this.prg.Minimum; }
        }

        public int Maximum
        {
            get { return this.prg.Maximum; }
            set { this.prg.Maximum = value; }
        }

        public int Value
        {
            set { this.prg.Value = value; }
            get { return this.prg.Value; }
        }

        public bool ProgressMode
        {
            set { this.prg.ProgressMode = value; }
            get { return this.prg.ProgressMode; }
        }
	}
}
