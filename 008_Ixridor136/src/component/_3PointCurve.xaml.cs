/*
 * Draws a two-segment curve through three values placed at the left edge, the centre and the right
 * edge, over a horizontal zero line and optional vertical marker lines. Values are scaled against
 * PointMaxValue to the control height. Symetric moves the zero line to the middle, so negative
 * values drop below it. An optional indicator shows Current on a 0..1000 scale across the width,
 * and setting any point or Current invalidates the visual so that OnRender redraws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixridor_1_3_6.component
{
    public partial class _3PointCurve
    {
        /// <summary>
        /// Pens are created once per control and reused on every render.
        /// </summary>
        Pen pen_current     = new Pen(new SolidColorBrush(Color.FromRgb(  0,  0,  0)), 1);
        Pen pen_marker      = new Pen(new SolidColorBrush(Color.FromRgb(220,220,220)), 1);
        Pen pen_nullline    = new Pen(new SolidColorBrush(Color.FromRgb(200,200,200)), 2);
        Pen pen_graph       = new Pen(new SolidColorBrush(Color.FromRgb(250,200,200)), 2);

        public _3PointCurve()
        {
            InitializeComponent();
            PointMaxValue  = 120; // standard percent
            Symetric       = false;

            MarkerPoint0   = true;
            MarkerPoint1   = true;
            MarkerPoint2   = true;

            Point0         = 0;
            Point1         = 0;
            Point2         = 0;
            Current        = 0;
            ShowCurrent    = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {

            double middle = ActualWidth/2;

            // The zero line sits 2 px above the bottom, or at half height when Symetric.
            double nullline = ActualHeight - 2;
            if (Symetric)
            {
                nullline = ActualHeight/2;
            }

            // Markers are vertical lines at the three x positions where the points are plotted.
            if (MarkerPoint0)
            {
                drawingContext.DrawLine(pen_marker, new Point(      0,               ActualHeight), new Point(       0, 0));
            }
            if (MarkerPoint1)
            {
                drawingContext.DrawLine(pen_marker, new Point(  middle,              ActualHeight), new Point( middle, 0));
            }
            if (MarkerPoint2)
            {
                drawingContext.DrawLine(pen_marker, new Point( ActualWidth,          ActualHeight-1), new Point(ActualWidth-1, 0));
            }

            drawingContext.DrawLine(pen_nullline, new Point(0, nullline), new Point(ActualWidth, nullline));

            // Positive values are drawn upward by subtracting their pixel height from the zero
            // line's y.
            drawingContext.DrawLine(pen_graph, new Point(0,           nullline - point2pos(Point0)), new Point(middle,    nullline - point2pos(Point1)));
            drawingContext.DrawLine(pen_graph, new Point(middle,      nullline - point2pos(Point1)), new Point(ActualWidth, nullline - point2pos(Point2)));

            if (ShowCurrent)
            {
                // Current is mapped from 0..1000 across the width and clamped to the edges; e.g.
                // width 201 with current 500 gives x 100, -50 gives 0, and 1200 gives 200.
                double currentPos = (current / 1000.0) * (ActualWidth - 1);
                if (currentPos < 0)
                    currentPos = 0;
                if (currentPos > ActualWidth - 1)
                    currentPos = ActualWidth - 1;

                // Two short strokes form an arrowhead whose tip sits 2 px above the middle when
                // Symetric, and otherwise on the bottom zero line.
                if (Symetric)
                {
                    drawingContext.DrawLine(pen_current, new Point(currentPos-2, ActualHeight/2-7), new Point(currentPos, ActualHeight/2-2));
                    drawingContext.DrawLine(pen_current, new Point(currentPos+2, ActualHeight/2-7), new Point(currentPos, ActualHeight/2-2));
                }
                else
                {
                    drawingContext.DrawLine(pen_current, new Point(currentPos-2, ActualHeight-7), new Point(currentPos, ActualHeight-2));
                    drawingContext.DrawLine(pen_current, new Point(currentPos+2, ActualHeight-7), new Point(currentPos, ActualHeight-2));
                }
                // A full-height line marks the current position.
                drawingContext.DrawLine(pen_current, new Point(currentPos, 0), new Point(currentPos, ActualHeight));
            }

        }

        // helpers
        private double point2pos(int point)
        {
            if (Symetric)
            {
                // Symetric: PointMaxValue maps to half of the height minus 6, e.g. height 106, max
                // 120 and point 60 give 25 px.
                return (((double)point / (double)PointMaxValue) * ((ActualHeight-6) / 2));
            }
            // Otherwise PointMaxValue maps to the height minus 3, e.g. height 103, max 120 and
            // point 60 give 50 px above the zero line.
            return (((double)point / (double)PointMaxValue) * (ActualHeight-3));
        }


        // properties
        public int Point0
        {
            set { point0 = value; this.InvalidateVisual(); }
            get { return point0; }
        }
        private int point0;

        public int Point1
        {
            set { point1 = value; this.InvalidateVisual(); }
            get { return point1; }
        }
        private int point1;

        public int Point2
        {
            set { point2 = value; this.InvalidateVisual(); }
            get { return point2; }
        }
        private int point2;

        /// <summary>
        /// This and the auto-properties below do not call InvalidateVisual, so their changes appear
        /// only at the next redraw.
        /// </summary>
        public int PointMaxValue
        {
            set; get;
        }

        public int Current
        {
            set { current = value; this.InvalidateVisual(); }
            get { return current; }
        }
        private int current;

        public bool ShowCurrent
        {
            set; get;
        }

        public bool MarkerPoint0     // does an indicator for the line with the value 0  show up?
        {
            set; get;
        }

        public bool MarkerPoint1     // does an indicator for the line with the value 1  show up?
        {
            set; get;
        }

        public bool MarkerPoint2     // does an indicator for the line with the value 2  show up?
        {
            set; get;
        }

        public bool Symetric
        {
            set; get;
        }
    }
}
