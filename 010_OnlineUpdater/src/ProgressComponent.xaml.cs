/*
 * A progress bar that draws itself. The constructor puts a private Progress control with a 1-pixel
 * margin inside contentGrid over a grey background, so the grey shows as a thin border. The public
 * Minimum, Maximum, Value and ProgressMode pass straight through to it. Progress draws in one of
 * two ways: a fill growing from the left, or a bar reaching left or right from a centre line
 * according to the sign of Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OnlineUpdater
{
    public partial class ProgressComponent : UserControl
    {
        private Progress prg = new Progress();
        
        public ProgressComponent()
        {
            this.SnapsToDevicePixels = true;
            this.InitializeComponent();

            this.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(200, 200, 200));

            prg = new Progress();
            prg.Margin = new Thickness(1);

            this.contentGrid.Children.Add(prg);

            // The defaults are fill mode, a 0 to 100 range and a value of 30, so a new control is
            // already partly filled.
            ProgressMode = true;
            Minimum = 0;
            Maximum = 100;
            Value = 30;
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

        public bool ProgressMode
        {
            get
            {
                return prg.ProgressMode;
            }
            set
            {
                prg.ProgressMode = value;
            }
        }

        private class Progress : System.Windows.Controls.UserControl
        {
            public bool ProgressMode { get; set; }

            public int Minimum { get; set; }
            public int Maximum { get; set; }


            /// <summary>
            /// The brushes and the pen are static, so every Progress instance shares them.
            /// </summary>
            static SolidColorBrush foregroundBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(242, 168, 56));
            static SolidColorBrush backgroundBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(230, 230, 230));
            static Pen middlePen = new Pen(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(130, 130, 130)), 1.0);

            private int value;
            /// <summary>
            /// Only setting Value asks for a redraw. Setting Minimum, Maximum or ProgressMode takes
            /// effect at the next render, so set them before Value.
            /// </summary>
            public int Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                    this.InvalidateVisual();
                }
            }

            public Progress()
            {
                this.SnapsToDevicePixels = true;
            }

            protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
            {
                if (ProgressMode)
                {
                    // draw foreground
                    double width = ((double)Value - Minimum) / ((double)Maximum - (double)Minimum) * this.ActualWidth;
                    // With Minimum 0, Maximum 100, Value 30 and ActualWidth 200, width comes to
                    // 60. Values outside the range are clamped to the control's width.
                    if (width < 0) width = 0;
                    if (width > this.ActualWidth) width = this.ActualWidth;
                    drawingContext.DrawRectangle(foregroundBrush, null, new Rect(0, 0, width, this.ActualHeight));

                    // The background fills only what the foreground leaves, so the two rectangles
                    // never overlap.
                    drawingContext.DrawRectangle(backgroundBrush, null, new Rect(width, 0, this.ActualWidth - width, this.ActualHeight));
                }
                else
                {
                    // draw foreground
                    double width = this.ActualWidth / ((double)Maximum - (double)Minimum) * Value;
                    // Centre mode scales from zero, not from Minimum. With Minimum -50, Maximum 50
                    // and ActualWidth 200, a Value of 25 gives 50, a bar from 100 to 150. A Value
                    // of -25 gives -50, a bar from 50 to 100.
                    bool right = width > 0;
                    width = Math.Abs(width);
                    if (width < 0) width = 0;
                    // The bar is capped at half the width, so it never passes either edge starting
                    // from the centre.
                    if (width > this.ActualWidth / 2) width = this.ActualWidth / 2;
                    // The full background is drawn first so that the bar and the centre line paint
                    // over it.
                    drawingContext.DrawRectangle(backgroundBrush, null, new Rect(0, 0, this.ActualWidth,  this.ActualHeight));
                    if(right)
                        drawingContext.DrawRectangle(foregroundBrush, null, new Rect(this.ActualWidth / 2, 0, width, this.ActualHeight));
                    else
                        drawingContext.DrawRectangle(foregroundBrush, null, new Rect(this.ActualWidth / 2 - width, 0, width, this.ActualHeight));

                    // The centre line is drawn last so it stays visible over the bar.
                    drawingContext.DrawLine(middlePen, new Point(this.ActualWidth / 2, 0), new Point(this.ActualWidth / 2, this.ActualHeight));
                }
            }
        }
    }
}
