/*
 * Draws series against a shared time axis, each scaled to the minimum and maximum of the values it
 * actually has. Callers set XValues and add, replace, update or remove series by id. Each of these
 * changes only stores arrays and invalidates, so all drawing happens in OnPaint from the stored
 * state. OnPaint reserves AxisWidth pixels on the left for each series with a visible axis. It
 * draws the time grid, then each series' axis, stepping left from the plot edge, and then its
 * line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZMonitor.Logger
{
    /// <summary>
    /// Chart of series against time. Each series is scaled to its own value range; a series with
    /// a visible axis gets its own value axis, in its colour, left of the plot. Value i of a series
    /// is drawn at XValues[i].
    /// </summary>
    public class GraphControl2 : UserControl
    {
        /// <summary>
        /// Holds its own array of the values, keyed by id for replacement and updates.
        /// </summary>
        private class Series
        {
            public int id;
            public Color color;
            public bool axis;
            public double[] values;
        }

        private const int AxisWidth = 55;

        private DateTime[] xValues = new DateTime[0];
        private List<Series> series = new List<Series>();

        public GraphControl2()
        {
            InitializeComponent();
        }

        public DateTime[] XValues
        {
            set
            {
                // Null becomes an empty array, so OnPaint's Length, Min and Max calls never see
                // null; with no times, OnPaint draws nothing beyond the base paint.
                xValues = value ?? new DateTime[0];
                Invalidate();
            }
        }

        /// <summary>Adds a series, replacing one with the same id; null values add it empty.</summary>
        public void AddGraph(int id, string name, Color colour, IEnumerable<double> values, bool axis_visible)
        {
            // Removing first keeps at most one series per id.
            RemoveGraph(id);
            series.Add(new Series { id = id, color = colour, axis = axis_visible, values = values != null ? values.ToArray() : new double[0] });
            Invalidate();
        }

        public void RemoveGraph(int id)
        {
            series.RemoveAll(s => s.id == id);
            Invalidate();
        }

        /// <summary>New values for a shown series; an id not shown is ignored.</summary>
        public void SetYValues(int id, IEnumerable<double> values)
        {
            foreach (Series s in series.Where(s => s.id == id))
            {
                s.values = values.ToArray();
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            // Two visible axes on a 600-pixel-wide control give plot.Left 140 and plot.Width 430.
            int axes = series.Count(s => s.axis);
            // The margins leave room for half a time label at either end.
            Rectangle plot = new Rectangle(30 + axes * AxisWidth, 10, Width - 60 - axes * AxisWidth, Height - 50);
            // A control too small for its axes, e.g. 200 pixels wide with three axes, gives a
            // negative width and is left blank.
            if (plot.Width <= 0 || plot.Height <= 0 || xValues.Length == 0)
                return;

            // A single instant is centred in a one-minute span.
            DateTime x0 = xValues.Min(), x1 = xValues.Max();
            if (x0 == x1)
            {
                x0 = x0.AddSeconds(-30);
                x1 = x1.AddSeconds(30);
            }
            double span = (x1 - x0).TotalSeconds;

            // Time axis: a grid line and a date/time label about every 120 pixels.
            int ticks = Math.Max(1, plot.Width / 120);
            StringFormat centre = new StringFormat { Alignment = StringAlignment.Center };
            for (int i = 0; i <= ticks; i++)
            {
                float px = plot.Left + plot.Width * i / (float)ticks;
                g.DrawLine(Pens.Gainsboro, px, plot.Top, px, plot.Bottom);
                // Each space in the formatted time becomes a line break, so the label's parts are
                // stacked below the line.
                string label = x0.AddSeconds(span * i / ticks).ToString(DataMonitor.DateTimeFormat).Replace(' ', '\n');
                g.DrawString(label, Font, Brushes.Black, px, plot.Bottom + 4, centre);
            }
            g.DrawRectangle(Pens.Gray, plot);

            StringFormat right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
            int axis_x = plot.Left;
            foreach (Series s in series)
            {
                int n = Math.Min(xValues.Length, s.values.Length);
                // Only the first n values count, where n is the smaller of the two lengths, so
                // surplus values neither draw nor stretch the range; with n of 0 the range is 0 to
                // 1.
                double y0 = n > 0 ? s.values.Take(n).Min() : 0, y1 = n > 0 ? s.values.Take(n).Max() : 1;
                // A flat series, e.g. all values 5, gets the range 4 to 6 and is drawn across the
                // middle.
                if (y1 - y0 < 1e-9)
                {
                    y0 -= 1;
                    y1 += 1;
                }
                using (Pen pen = new Pen(s.color, 2))
                using (Brush brush = new SolidBrush(s.color))
                {
                    if (s.axis)
                    {
                        g.DrawLine(pen, axis_x, plot.Top, axis_x, plot.Bottom);
                        // Labels at quarters of the range: for 4 to 6 they read 4, 4.5, 5, 5.5, 6.
                        for (int i = 0; i <= 4; i++)
                        {
                            float py = plot.Bottom - plot.Height * i / 4f;
                            g.DrawLine(pen, axis_x - 4, py, axis_x, py);
                            g.DrawString((y0 + (y1 - y0) * i / 4).ToString("G6"), Font, brush, new RectangleF(axis_x - AxisWidth, py - 8, AxisWidth - 5, 16), right);
                        }
                        // The last axis lands at plot.Left minus (axes-1)·AxisWidth, so its labels
                        // end at the 30-pixel margin.
                        axis_x -= AxisWidth;
                    }
                    PointF[] points = new PointF[n];
                    for (int i = 0; i < n; i++)
                    {
                        // Y is subtracted from plot.Bottom because screen coordinates grow
                        // downward.
                        points[i] = new PointF(plot.Left + (float)((xValues[i] - x0).TotalSeconds / span * plot.Width),
                            plot.Bottom - (float)((s.values[i] - y0) / (y1 - y0) * plot.Height));
                    }
                    // DrawLines needs at least two points, so a single value is shown as a 6-pixel
                    // dot.
                    if (n > 1)
                        g.DrawLines(pen, points);
                    else if (n == 1)
                        g.FillEllipse(brush, points[0].X - 3, points[0].Y - 3, 6, 6);
                }
            }
        }

        /// <summary>
        /// ResizeRedraw makes a resize repaint the whole control, since the layout depends on Width
        /// and Height.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GraphControl2
            // 
            this.BackColor = System.Drawing.Color.White;
            this.DoubleBuffered = true;
            this.Name = "GraphControl2";
            this.ResizeRedraw = true;
            this.Size = new System.Drawing.Size(500, 400);
            this.ResumeLayout(false);

        }
    }
}
