/*
 * Draws a bar gauge in WPF. The public control forwards its range, value, brushes, orientation and
 * mode settings to a private nested control that paints everything in OnRender. In progress mode
 * the bar fills from the start edge in proportion to where Value sits between Minimum and Maximum.
 * Otherwise the bar grows from the middle toward one side by the sign of Value, with a middle line
 * and, when horizontal, optional colored background ranges. Only the inner Value setter requests a
 * redraw, so setters that must show at once reassign Value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CurrentSensor.component
{   
    public partial class ProgressComponent : UserControl
    {
        public ProgressComponent()
        {
            this.SnapsToDevicePixels = true;
            InitializeComponent();
            // base.Background sets the outer control's own brush, while the Background assignment
            // at the end of the constructor goes through this class's property to the inner
            // control.
            base.Background = new SolidColorBrush(Color.FromRgb(200,200,200));
            prg = new Progress();
            // The one-pixel margin keeps the inner control from covering the outer control's edge.
            prg.Margin = new Thickness(1);
            contentGrid.Children.Add(prg);
            // Defaults: a horizontal progress bar from 0 to 100 showing 30.
            ProgressMode = true;
            OrientationHorizontal = true;
            Minimum = 0;
            Maximum = 100;
            Value = 30;
            Foreground = new SolidColorBrush(Color.FromRgb(242,168,56));
            Background= new SolidColorBrush(Color.FromRgb(230,230,230));
        }
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor replaces this
        /// instance, and only the constructor's instance is added to contentGrid.
        /// </summary>
        Progress prg= new Progress();
        /// <summary>
        /// from and to are in value units measured from the middle, the same scale as Value in
        /// centered mode. Ranges are drawn only in horizontal centered mode and appear at the next
        /// render, because adding one does not invalidate. to must not be below from, since a
        /// negative width to - from makes Rect throw.
        /// </summary>
        public void addBackroundRange(int from, int to, Color color) {
            Progress.BackgroundRange b = new Progress.BackgroundRange();
            b.from = from;
            b.to=to;
            b.brush = new SolidColorBrush(color);
            prg.backgroundRangeList.Add(b);
        }

        /// <summary>
        /// Minimum and Maximum only store the value; a new range shows on the next redraw, for
        /// example after Value is set.
        /// </summary>
        public Int32 Minimum
        {
            set { prg.Minimum = value; }
            get
            {
                return prg.Minimum;
            }
        }
        public Int32 Maximum
        {
            set { prg.Maximum = value; }
            get
            {
                return prg.Maximum;
            }
        }
        public Int32 Value
        {           
            set
            {
                this.prg.Value = value;
            }
            get
            {
                return prg.Value;
            }
        }
        public Brush Foreground
        {
            set { prg.Foreground = value; }
            get
            {
                return prg.Foreground;
            }
        }
        public Brush Background
        {
            set { prg.Background = value; }
            get
            {
                return prg.Background;
            }
        }
        public Boolean ProgressMode
        {
            // Assigning Value to itself runs the inner setter's InvalidateVisual, so the mode
            // change is drawn immediately.
            set { prg.ProgressMode = value; prg.Value = prg.Value; }
            get
            {
                return prg.ProgressMode;
            }
        }
        public Boolean OrientationHorizontal
        {
            set { prg.OrientationHorizontal = value; prg.Value = prg.Value; }
            get
            {
                return prg.OrientationHorizontal;
            }
        }
        /// <summary>
        /// Padding insets only the foreground bar of horizontal centered mode, from top and bottom;
        /// if twice Padding exceeds ActualHeight, the rectangle height is negative and Rect throws.
        /// </summary>
        public Int32 Padding
        {
            set
            {
                prg.Padding = value;
                this.InvalidateVisual();
            }
            get
            {
                return prg.Padding;
            }
        }        
        private class Progress : UserControl
        {
            public class BackgroundRange {
                public Int32 from;
                public Int32 to;
                public SolidColorBrush brush;
            }            
            public List<BackgroundRange> backgroundRangeList = new List<BackgroundRange>();
            public Progress()
            {
                this.SnapsToDevicePixels = true;
            }
            protected override void OnRender(DrawingContext drawingContext)
            {
                if (OrientationHorizontal)
                {
                    if (ProgressMode)
                    {
                        // Example: Value 30, range 0–100 and ActualWidth 200 give 0.3 × 200 = 60
                        // pixels; values outside the range are clamped to an empty or full bar. If
                        // Maximum equals Minimum the divisor is zero, and a differing Value yields
                        // an infinity that the clamps turn into 0 or full width.
                        Double width = ((Double)Value - Minimum) / ((Double)Maximum - Minimum) * this.ActualWidth;
                        if (width < 0)
                        {
                            width = 0;
                        }
                        if (width > this.ActualWidth)
                        {
                            width = this.ActualWidth;
                        }
                        drawingContext.DrawRectangle(Foreground, null, new Rect(0, 0, width, this.ActualHeight));
                        drawingContext.DrawRectangle(Background, null, new Rect(width, 0, this.ActualWidth - width, this.ActualHeight));
                    }
                    else
                    {
                        // The whole range spans the full width, and Value is measured from zero at
                        // the middle. Example: range −100 to 100, ActualWidth 200 and Value −50
                        // give −50, drawn as a 50-pixel bar left of center; results beyond half
                        // the width are capped.
                        Double width = this.ActualWidth / (Maximum - Minimum) * Value;
                        bool positive = width > 0;
                        width = Math.Abs(width);
                        if (width < 0)
                        {
                            width = 0;
                        }
                        if (width > this.ActualWidth / 2)
                        {
                            width = this.ActualWidth / 2;
                        }
                        // Paint order is background, colored ranges, bar, then the middle line on
                        // top.
                        drawingContext.DrawRectangle(Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                        foreach (BackgroundRange range in  backgroundRangeList) {
                            // Offsets are truncated to whole pixels. Example: ActualWidth 200,
                            // range −100 to 100 and a range from 20 to 40 cover x 120 to 140.
                            Int32 from= (Int32)calculateWidth(range.from);
                            Int32 to = (Int32)calculateWidth(range.to);
                            drawingContext.DrawRectangle(range.brush, null, new Rect(this.ActualWidth / 2+from, 0, to-from, this.ActualHeight));
                        }

                        if (positive)
                        {
                            drawingContext.DrawRectangle(Foreground, null, new Rect(this.ActualWidth / 2, Padding, width, this.ActualHeight - Padding * 2));
                        }
                        else
                        {
                            drawingContext.DrawRectangle(Foreground, null, new Rect(this.ActualWidth / 2 - width, Padding, width, this.ActualHeight - Padding * 2));
                        }
                        drawingContext.DrawLine(middlePen, new Point(this.ActualWidth / 2, 0), new Point(this.ActualWidth / 2, this.ActualHeight));

                    }
                }
                else
                {
                    if (ProgressMode)
                    {
                        // Vertical progress fills from the bottom up, since y grows downward.
                        Double height = ((Double)Value - Minimum) / ((Double)Maximum - Minimum) * this.ActualHeight;
                        if (height < 0)
                        {
                            height = 0;
                        }
                        if (height > this.ActualHeight)
                        {
                            height = this.ActualHeight;
                        }
                        drawingContext.DrawRectangle(Foreground, null, new Rect(0, this.ActualHeight - height, this.ActualWidth, height));
                        drawingContext.DrawRectangle(Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight - height));
                    }
                    else
                    {
                        // Positive values grow downward from the middle and negative ones upward;
                        // background ranges and Padding are not used in this orientation.
                        Double height = this.ActualHeight / (Maximum - Minimum) * Value;
                        bool positive = height > 0;
                        height = Math.Abs(height);
                        if (height < 0)
                        {
                            height = 0;
                        }
                        if (height > this.ActualHeight / 2)
                        {
                            height = this.ActualHeight / 2;
                        }
                        drawingContext.DrawRectangle(Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                        if (positive)
                        {
                            drawingContext.DrawRectangle(Foreground, null, new Rect(0, this.ActualHeight / 2, this.ActualWidth, height));
                        }
                        else
                        {
                            drawingContext.DrawRectangle(Foreground, null, new Rect(0, this.ActualHeight / 2 - height, this.ActualWidth, height));
                        }
                        drawingContext.DrawLine(middlePen, new Point(0, this.ActualHeight / 2), new Point(this.ActualWidth, this.ActualHeight / 2));
                    }
                }
            }

            private Double calculateWidth(Int32 value) {
                Double width = this.ActualWidth / (Maximum - Minimum) * value;
                return width;
            }

            /// <summary>
            /// Static, so one pen is shared by every instance.
            /// </summary>
            private static Pen middlePen = new Pen(new SolidColorBrush(Color.FromRgb(130, 130, 130)), 1.0);
            public Boolean ProgressMode { get; set; }
            public Boolean OrientationHorizontal { get; set; }
            public Int32 Padding { get; set; }

            public Int32 Minimum { get; set; }
            public Int32 Maximum { get; set; }
            /// <summary>
            /// This setter is the only one in the nested control that requests a redraw.
            /// </summary>
            public Int32 Value
            {
                get
                {
                    return value;
                }
                set
                {
                    this.value = value;
                    this.InvalidateVisual();
                }
            }
            public Brush Foreground { get; set; }
            public Brush Background { get; set; }

            private Int32 value;
        }
    }
}
