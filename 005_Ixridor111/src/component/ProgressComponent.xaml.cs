/*
 * Draws a bar gauge in one of two modes, either horizontal or vertical: progress mode fills from
 * the minimum, and centre mode grows a bar to either side of a centre line. The outer
 * ProgressComponent owns one private Progress control inside contentGrid and forwards every
 * setting to it, while Progress does all drawing in OnRender. Only Progress.Value's setter calls
 * InvalidateVisual, so the outer setters for mode and orientation reassign Value to force a
 * redraw. Coloured background ranges added through addBackroundRange are painted only in
 * horizontal layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Ixridor_1_1_1.component {
    public partial class ProgressComponent : UserControl {
        //---------------------------------------------------
        //	VARIABLES
        //---------------------------------------------------
        private Progress prg = new Progress();

        //---------------------------------------------------
        //	Constructors
        //---------------------------------------------------
        public ProgressComponent() {
            this.SnapsToDevicePixels = true;
            this.InitializeComponent();
            // base.Background is the outer control's own background, not the hiding Background
            // property below. With the one-pixel margin on the inner Progress, this grey shows as
            // a thin frame around the bar.
            base.Background = new SolidColorBrush(Color.FromRgb((byte)200, (byte)200, (byte)200));

            // The defaults below are forwarded to this instance, the one placed in contentGrid, so
            // they must come after this assignment.
            this.prg = new Progress();
            this.prg.Margin = new Thickness(1);
            this.contentGrid.Children.Add(this.prg);

            //default values
            this.ProgressMode = true;
            this.OrientationHorizontal = true;
            this.Minimum = 0;
            this.Maximum = 100;
            this.Value = 30;
            this.Foreground = new SolidColorBrush(Color.FromRgb((byte)242, (byte)168, (byte)56));
            this.Background = new SolidColorBrush(Color.FromRgb((byte)230, (byte)230, (byte)230));
        }

        //---------------------------------------------------
        //	Methods
        //---------------------------------------------------
        public void addBackroundRange(int from, int to, Color color) {
            // Ranges are in value units measured from the centre of the bar, not from Minimum.
            // With width 200, Minimum -100 and Maximum 100, a range from -20 to 20 fills x 80 to
            // 120. from must not exceed to, because a negative width makes the Rect constructor
            // throw. Adding a range does not trigger a redraw by itself.
            Progress.BackgroundRange range = new Progress.BackgroundRange();
            range.from = from;
            range.to = to;
            range.brush = new SolidColorBrush(color);

            this.prg.backgroundRangeList.Add(range);
        }

        //---------------------------------------------------
        //	GETTER & SETTER
        //---------------------------------------------------
        public int Minimum {
            get { return this.prg.Minimum; }
            set { this.prg.Minimum = value; }
        }

        public int Maximum {
            get { return this.prg.Maximum; }
            set { this.prg.Maximum = value; }
        }

        public int Value {
            get { return this.prg.Value; }
            set { this.prg.Value = value; }
        }

        /// <summary>
        /// Setting a brush does not invalidate the inner control, so the new colour appears at its
        /// next render, for example after a Value change.
        /// </summary>
        public new Brush Foreground {
            get { return this.prg.Foreground; }
            set { this.prg.Foreground = value; }
        }

        public new Brush Background {
            get { return this.prg.Background; }
            set { this.prg.Background = value; }
        }

        public bool ProgressMode {
            get { return this.prg.ProgressMode; }
            set { 
				this.prg.ProgressMode = value;
				// Reassigning Value to itself runs Progress.Value's setter, whose InvalidateVisual
				// redraws the bar in the new mode.
				this.prg.Value = this.prg.Value;
			}
        }

        public bool OrientationHorizontal {
            get { return this.prg.OrientationHorizontal; }
            set { 
				this.prg.OrientationHorizontal = value;
				this.prg.Value = this.prg.Value;
			}
        }

        /// <summary>
        /// Padding insets the foreground bar at top and bottom in horizontal layouts only. Twice
        /// its value must not exceed the bar's height, or the bar's Rect gets a negative height and
        /// its constructor throws.
        /// </summary>
        public new int Padding {
            get { return this.prg.Padding; }
            set { 
				this.prg.Padding = value;
				this.InvalidateVisual();
			}
        }

        //---------------------------------------------------
        //	Progress
        //---------------------------------------------------
        private class Progress : UserControl {
            /// <summary>
            /// A coloured band drawn behind the bar; from and to are value units relative to the
            /// centre, converted to pixels by calculateWidth.
            /// </summary>
            public class BackgroundRange {
                public int from;
                public int to;
                public SolidColorBrush brush;
            }

            /// <summary>
            /// Shared pen for the centre line drawn in centre mode.
            /// </summary>
            private static Pen middlePen = new Pen(new SolidColorBrush(Color.FromRgb((byte)130, (byte)130, (byte)130)), 1);

            private int value;
            public List<BackgroundRange> backgroundRangeList = new List<BackgroundRange>();

            public Progress() {
                this.SnapsToDevicePixels = true;
            }

            protected override void OnRender(DrawingContext drawingContext) {
                if (this.OrientationHorizontal) {
                    if (this.ProgressMode) {
                        // Fraction of the range times width: Minimum 0, Maximum 100, Value 30 and
                        // width 200 give 60 px. Values outside the range are clamped to 0 or to
                        // the full width.
                        double progressWidth = ((double)this.Value - this.Minimum) / ((double)this.Maximum - this.Minimum) * this.ActualWidth;
                        if (progressWidth < 0) progressWidth = 0;
                        if (progressWidth > this.ActualWidth) progressWidth = this.ActualWidth;
                        // Drawing order is background, then bands, then foreground, so each layer
                        // paints over the one before.
                        drawingContext.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                        foreach (BackgroundRange range in this.backgroundRangeList) {
                            int fromX = (int)this.calculateWidth(range.from);
                            int toX = (int)this.calculateWidth(range.to);
                            // Band x positions start at half the width, the same origin used in
                            // centre mode.
                            drawingContext.DrawRectangle(range.brush, null, new Rect(this.ActualWidth / 2 + fromX, 0, toX - fromX, this.ActualHeight));
                        }
                        drawingContext.DrawRectangle(this.Foreground, null, new Rect(0, this.Padding, progressWidth, this.ActualHeight - this.Padding * 2));
                    }
                    else {
                        // Pixels per unit times Value, measured from the centre. With width 200,
                        // Minimum -100, Maximum 100 and Value 50, step is 50 and the bar covers x
                        // 100 to 150. Value -150 gives -150, which is drawn leftwards and capped
                        // at half the width, 100.
                        double step = (this.ActualWidth) / (this.Maximum - this.Minimum) * this.Value;
                        {
							// The sign is kept before Abs so that positive values draw right of
							// the centre and the rest draw left. Zero counts as not positive and
							// draws an empty bar.
							bool positive = step > 0;
							step = Math.Abs(step);
							if(step < 0) step = 0;
							if(step > this.ActualWidth / 2) step = this.ActualWidth / 2;
							drawingContext.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
							foreach(BackgroundRange range in this.backgroundRangeList) {
								int fromX = (int)this.calculateWidth(range.from);
								int toX = (int)this.calculateWidth(range.to);
								drawingContext.DrawRectangle(range.brush, null, new Rect(this.ActualWidth / 2 + fromX, 0, toX - fromX, this.ActualHeight));
							}
							if(positive) {
								drawingContext.DrawRectangle(this.Foreground, null, new Rect(this.ActualWidth / 2, this.Padding, step, this.ActualHeight - this.Padding * 2));
							}
							else {
								drawingContext.DrawRectangle(this.Foreground, null, new Rect(this.ActualWidth / 2 - step, this.Padding, step, this.ActualHeight - this.Padding * 2));
							}
							// The centre line is drawn last so it stays visible over the bar.
							drawingContext.DrawLine(middlePen, new Point(this.ActualWidth / 2, 0), new Point(this.ActualWidth / 2, this.ActualHeight));
						}
					}
                }
                else {
                    if (this.ProgressMode) {
                        // Same fraction as the horizontal case but against height. The fill grows
                        // upward from the bottom edge and the remaining height takes the
                        // background; Padding and bands are not used here.
                        double step = ((double)this.Value - this.Minimum) / ((double)this.Maximum - this.Minimum) * this.ActualHeight;
                        if (step < 0) step = 0;
                        if (step > this.ActualHeight) step = this.ActualHeight;
                        drawingContext.DrawRectangle(this.Foreground, null, new Rect(0, this.ActualHeight - step, this.ActualWidth, step));
                        drawingContext.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight - step));
                    }
                    else {
                        // Same per-unit scaling as horizontal centre mode. Because y grows
                        // downward, positive values extend below the centre line and negative ones
                        // above it.
                        double step = (this.ActualHeight) / (this.Maximum - this.Minimum) * this.Value;
                        bool positive = step > 0;

                        step = Math.Abs(step);
                        if (step < 0) step = 0;
                        if (step > this.ActualHeight / 2) step = this.ActualHeight / 2;

                        drawingContext.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                        if (positive) {
                            drawingContext.DrawRectangle(this.Foreground, null, new Rect(0, this.ActualHeight / 2, this.ActualWidth, step));
                        }
                        else {
                            drawingContext.DrawRectangle(this.Foreground, null, new Rect(0, this.ActualHeight / 2 - step, this.ActualWidth, step));
                        }
                        drawingContext.DrawLine(middlePen, new Point(0, this.ActualHeight / 2), new Point(this.ActualWidth, this.ActualHeight / 2));
                    }
                }
            }

            /// <summary>
            /// Converts a value in units to pixels along the width as ActualWidth / (Maximum -
            /// Minimum) * value, with no offset for Minimum.
            /// </summary>
            private double calculateWidth(int value) {
                return ((this.ActualWidth) / (this.Maximum - this.Minimum) * value);
            }

			//-----------------------------
			//	getter setter
			//-----------------------------
            public bool ProgressMode { get; set; }

            public bool OrientationHorizontal { get; set; }

            public new int Padding { get; set; }

            public int Minimum { get; set; }

            public int Maximum { get; set; }

            /// <summary>
            /// The only property here whose setter triggers a redraw; the outer control relies on
            /// this.
            /// </summary>
            public int Value {
                get { return this.value; }
                set { this.value = value; this.InvalidateVisual(); }
            }

            public new Brush Foreground { get; set; }

            public new Brush Background { get; set; }

        }

    }

}
