/*
 * Draws integer series as polylines on a Canvas and trims each series to the number of points the
 * control's width can hold. Each Line holds a color, its samples and a visible flag. OnRender
 * plots only the visible lines, in lineList order, at 3 pixels per sample. cropLines and cropLine
 * drop front samples once a series grows past Width / 3.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixridor_1_3_6.pages.information
{
    class DiagrammComponent : Canvas
    {
        public class Line
        {
            public Color color = Colors.Black;
            public List<int> data = new List<int>();
            public bool visible = false;

            public void cropData(int maxCount)
            {
                try
                {
                    if (this.data.Count > maxCount)
                    {
                        // Removes front entries so exactly maxCount remain, e.g. 130 entries with
                        // maxCount 100 drops entries 0 to 29; any exception here is swallowed and
                        // the list is left as it was.
                        this.data.RemoveRange(0, this.data.Count - maxCount);
                    }
                }
                catch { }
            }
        }
        public List<Line> lineList = new List<Line>();

        protected override void OnRender(DrawingContext drawingContext)
        {
            foreach (Line line in this.lineList)
            {
                if (line.visible)
                {
                    Pen linePen = new Pen(new SolidColorBrush(line.color), 1);
                    // Element 0 is plotted at the right end, x = Count*3, and each later element 3
                    // pixels further left, so the last element lands at x = 3; the first segment
                    // starts at the vertical middle.
                    int x = line.data.Count*3;
                    int y = ((int)this.Height) / 2;
                    foreach (int value in line.data)
                    {
                        // Integer math maps a sample to a pixel row: with Height 100, value 300
                        // gives 50 - 20 = 30, and value -900 gives 110, which the clamps below
                        // pull to 99.
                        int tmpY = ((int)this.Height) /2 - value/15;
                        if (tmpY < 0)
                        {
                            tmpY = 0;
                        }
                        if (tmpY > this.Height-1)
                        {
                            tmpY = (int)this.Height-1;
                        }
                        drawingContext.DrawLine(linePen, new Point(x+3, y), new Point(x, tmpY));
                        y = tmpY;
                        x -= 3;

                    }
                }
            }
        }


        public void cropLines()
        {
            foreach (Line line in lineList)
            {
                this.cropLine(line);
            }
        }

        public void cropLine(Line line)
        {
            // Matches the 3-pixel step in OnRender, e.g. Width 300 keeps at most 100 samples.
            int maxCount = ((int)this.Width) / 3;
            line.cropData(maxCount);
        }
    }
}
