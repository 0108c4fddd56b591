/*
 * Bar control that wraps a private Progress element and forwards all its settings to it, drawing a
 * 1-unit frame around it. Progress draws itself in OnRender in one of four layouts, chosen by
 * orientation and ProgressMode. Progress mode fills from Minimum toward Value. Centered mode draws
 * a bar from the middle, to the right or down for positive values and the other way for negative
 * ones, with a middle line; in horizontal centered mode, colored background ranges are drawn as
 * well.
 */
namespace CockpitSX.component
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Logik für ProgressComponent.xaml
    /// </summary>
    public partial class ProgressComponent : UserControl
    {
        private Progress prg = new Progress();

        public ProgressComponent()
        {
            this.SnapsToDevicePixels = true;
            InitializeComponent();
            // The outer control's own background, shown through prg's 1-unit margin, forms the
            // grey frame; this.Background below hides this property and colors prg instead.
            base.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));

            prg = new Progress();
            prg.Margin = new Thickness(1);
            contentGrid.Children.Add(prg);
            this.ProgressMode = true;
            this.OrientationHorizontal = true;

            this.Minimum = 0;
            this.Maximum = 100;
            // Minimum and Maximum are set before Value, because Value's setter triggers the redraw
            // that uses them.
            this.Value = 30;

            this.Foreground = new SolidColorBrush(Color.FromRgb(242, 168, 56));
            this.Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
        }

        /// <summary>
        /// from and to are in the same units as Value, measured from the center, and are drawn only
        /// in horizontal centered mode. Example: width 200, Minimum −100, Maximum 100, and a range
        /// of 20..50 gives a band from x 120 to x 150.
        /// </summary>
        public void addBackroundRange(int from, int to, Color color)
        {
            Progress.BackgroundRange br = new Progress.BackgroundRange();
            br.from = from;
            br.to = to;
            br.brush = new SolidColorBrush(color);
            prg.backgroundRangeList.Add(br);
        }

        public int Minimum
        {
            get
            {
                return prg.Minimum;
            }
            set
            {
                prg.Minimum = value;
            }
        }

        public int Maximum
        {
            get
            {
                return prg.Maximum;
            }
            set
            {
                prg.Maximum = value;
            }
        }

        public int Value
        {
            get
            {
                return prg.Value;
            }
            set
            {
                prg.Value = value;
            }
        }

        /// <summary>
        /// Hides UserControl.Foreground, so the brush goes to prg's bar and not to this control.
        /// </summary>
        public Brush Foreground
        {
            get
            {
                return prg.Foreground;
            }
            set
            {
                prg.Foreground = value;
            }
        }

        public Brush Background
        {
            get
            {
                return prg.Background;
            }
            set
            {
                prg.Background = value;
            }
        }

        public bool ProgressMode
        {
            get
            {
                return prg.ProgressMode;
            }
            set
            {
                prg.ProgressMode = value;
                // Prg's mode flags are plain auto-properties, and only the Value setter calls
                // InvalidateVisual, so reassigning Value forces the redraw.
                prg.Value = prg.Value;
            }
        }

        public bool OrientationHorizontal
        {
            get
            {
                return prg.OrientationHorizontal;
            }
            set
            {
                prg.OrientationHorizontal = value;
                prg.Value = prg.Value;
            }
        }

        /// <summary>
        /// Used only by the centered layouts, as an inset from the top and bottom of the horizontal
        /// bar.
        /// </summary>
        public int Padding
        {
            get
            {
                return prg.Padding;
            }
            set
            {
                prg.Padding = value;
                this.InvalidateVisual();
            }
        }

        private class Progress : System.Windows.Controls.UserControl
        {
            public class BackgroundRange
            {
                public int from;
                public int to;
                public System.Windows.Media.SolidColorBrush brush;
            }

            /// <summary>
            /// Static and shared by every instance; a 1-unit grey line marks the zero point in
            /// centered mode.
            /// </summary>
            private static Pen middlePen = new Pen(new SolidColorBrush(Color.FromRgb(130, 130, 130)), 1);

            public List<BackgroundRange> backgroundRangeList = new List<BackgroundRange>();

            public Progress()
            {
                this.SnapsToDevicePixels = true;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                if (this.OrientationHorizontal == true)
                {
                    if (this.ProgressMode == true)
                    {
                        // Maps Value onto the width and clamps it. Example: Minimum 0, Maximum
                        // 100, Value 30 and a width of 200 give a fill 60 wide, with the other 140
                        // drawn in Background.
                        double value = (((double)this.Value - (double)this.Minimum) / ((double)this.Maximum - (double)this.Minimum)) * this.ActualWidth;
                        if (value < 0)
                            value = 0;
                        if (value > this.ActualWidth)
                            value = this.ActualWidth;

                        drawingContext.DrawRectangle(this.Foreground, null, new Rect(0, 0, value, this.ActualHeight));
                        drawingContext.DrawRectangle(this.Background, null, new Rect(value, 0, this.ActualWidth - value, this.ActualHeight));
                    }
                    else
                    {
                        // Scales Value from the center without subtracting Minimum, so it suits a
                        // range around zero. Example: width 200, Minimum −100, Maximum 100, Value
                        // −50 gives −50, so a bar 50 wide is drawn left of the center, from x 50
                        // to x 100; anything past half the width is clamped.
                        double value = (this.ActualWidth / (this.Maximum - this.Minimum)) * this.Value;
                        bool onRight = value > 0;
                        value = Math.Abs(value);
                        if (value < 0)
                            value = 0;
                        if (value > this.ActualWidth / 2)
                            value = this.ActualWidth / 2;

                        drawingContext.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

                        // Ranges are drawn after the background and before the bar, so the bar
                        // covers them where they overlap.
                        foreach (BackgroundRange backgroundRange in this.backgroundRangeList)
                        {
                            int fromx = (int)this.calculateWidth(backgroundRange.from);
                            int tox = (int)this.calculateWidth(backgroundRange.to);
                            drawingContext.DrawRectangle(backgroundRange.brush, null, new Rect(this.ActualWidth / 2 + fromx, 0, tox - fromx, this.ActualHeight));
                        }

                        if (onRight == true)
                            drawingContext.DrawRectangle(this.Foreground, null, new Rect(this.ActualWidth / 2, this.Padding, value, this.ActualHeight - this.Padding * 2));
                        else
                            drawingContext.DrawRectangle(this.Foreground, null, new Rect(this.ActualWidth / 2 - value, this.Padding, value, this.ActualHeight - this.Padding * 2));

                        drawingContext.DrawLine(middlePen, new Point(this.ActualWidth / 2, 0), new Point(this.ActualWidth / 2, this.ActualHeight));
                    }
                }
                else
                {
                    if (this.ProgressMode == true)
                    {
                        // The vertical fill starts at the top and grows downward, at height (Value
                        // − Minimum) / (Maximum − Minimum) × ActualHeight, clamped to the height.
                        double value = (((double)this.Value - (double)this.Minimum) / ((double)this.Maximum - (double)this.Minimum)) * this.ActualHeight;
                        if (value < 0)
                            value = 0;
                        if (value > this.ActualHeight)
                            value = this.ActualHeight;

                        drawingContext.DrawRectangle(this.Foreground, null, new Rect(0, 0, this.ActualWidth, value));
                        drawingContext.DrawRectangle(this.Background, null, new Rect(0, value, this.ActualWidth, this.ActualHeight - value));
                    }
                    else
                    {
                        double value = (this.ActualHeight / (this.Maximum - this.Minimum)) * this.Value;
                        // Positive values grow down from the middle and negative values grow up;
                        // Padding and the background ranges are not used in this layout.
                        bool onBottom = value > 0;
                        value = Math.Abs(value);
                        if (value < 0)
                            value = 0;
                        if (value > this.ActualHeight / 2)
                            value = this.ActualHeight / 2;

                        drawingContext.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

                        if (onBottom == true)
                            drawingContext.DrawRectangle(this.Foreground, null, new Rect(0, this.ActualHeight / 2, this.ActualWidth, value));
                        else
                            drawingContext.DrawRectangle(this.Foreground, null, new Rect(0, this.ActualHeight / 2 - value, this.ActualWidth, value));

                        drawingContext.DrawLine(middlePen, new Point(0, this.ActualHeight / 2), new Point(this.ActualWidth, this.ActualHeight / 2));
                    }
                }
            }

            private double calculateWidth(int value)
            {
                // Converts a range bound into a horizontal pixel offset from the center, using the
                // same scale as the centered bar.
                double valuei = (this.ActualWidth / (this.Maximum - this.Minimum)) * value;
                return valuei;
            }

            public bool ProgressMode
            {
                get;
                set;
            }

            public bool OrientationHorizontal
            {
                get;
                set;
            }

            public int Padding
            {
                get;
                set;
            }

            public int Minimum
            {
                get;
                set;
            }
            public int Maximum
            {
                get;
                set;
            }

            public int Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                    // Setting Value is what triggers a redraw; the other properties only take
                    // effect on the next one.
                    this.InvalidateVisual();
                }
            }

            public Brush Foreground
            {
                get;
                set;
            }

            public Brush Background
            {
                get;
                set;
            }

            private int value;
        }
    }
}
