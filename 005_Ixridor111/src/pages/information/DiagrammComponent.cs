/*
 * Plots integer sample series as line graphs on a canvas: each Line carries its samples, color and
 * visibility, OnRender draws every visible Line as segments 3 pixels apart around the vertical
 * midline, and cropLines trims each Line to what the width can hold.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Ixridor_1_1_1.pages.information
{
    class DiagrammComponent : Canvas
    {
        public class Line
        {
            public bool visible;
            public Color color = Colors.Black;
            public List<int> data = new List<int>();

            public void cropData(int maxCount)
            {
                try
                {
                    if (data.Count > maxCount)
                    {
                        // Entries are dropped from the front of the list, so the last maxCount
                        // remain; for example, 130 samples with maxCount 100 lose the first 30.
                        data.RemoveRange(0, data.Count-maxCount);
                    }
                }
                catch { }
            }
        }

        public List<Line> lineList = new List<Line>();

        protected override void OnRender(DrawingContext drawingContext)
        {
            foreach (Line line in lineList)
            {
                if (line.visible)
                {
                    Pen pen = new Pen(new SolidColorBrush(line.color), 1);
                    // The first sample sits at x = count*3, the right end, and each later one
                    // steps 3 pixels left, ending at x = 3.
                    int x = line.data.Count*3;
                    int lastY = (int)Height/2;
                    foreach (int data in line.data)
                    {
                        // Samples are divided by 15 (integer division), measured up from the
                        // midline and clamped: with Height 200, 300 gives 80 and 3000 gives -100,
                        // clamped to 0.
                        int nextY = (int)Height/2 - data/15;
                        if (nextY < 0) nextY = 0;
                        if (nextY > Height-1) nextY = (int)Height-1;
                        drawingContext.DrawLine(pen, new Point(x+3, lastY), new Point(x, nextY));
                        lastY = nextY;
                        x-=3;
                    }
                }
            }
        }

        public void cropLines()
        {
            foreach (Line line in lineList)
            {
                cropLine(line);
            }
        }

        public void cropLine(Line line)
        {
            // Width/3 matches the 3-pixel step in OnRender: a 300-wide canvas keeps the last 100
            // samples.
            int maxCount = (int)Width/3;
            line.cropData(maxCount);
        }
    }
}
