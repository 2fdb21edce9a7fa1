// Stand-in for the chart control of System.Windows.Forms.DataVisualization: mono's copy throws
// NotImplementedException as soon as a chart area is added. It has only the members the program
// uses; it keeps the points it is given and draws them as a line within the Y axis range.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control
    {
        public Chart()
        {
            Series = new SeriesCollection(this);
            BackColor = Color.White;
            DoubleBuffered = true;
        }

        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();

        public SeriesCollection Series { get; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
            if (ChartAreas.Count == 0)
                return;
            Axis y = ChartAreas[0].AxisY;
            double range = y.Maximum - y.Minimum;
            foreach (Series series in Series)
            {
                List<double> points = series.Points;
                if (points.Count < 2 || range <= 0)
                    continue;
                PointF[] line = new PointF[points.Count];
                for (int i = 0; i < points.Count; i++)
                {
                    double v = Math.Min(Math.Max(points[i], y.Minimum), y.Maximum);
                    line[i] = new PointF((float)i * (Width - 1) / (points.Count - 1),
                        (float)((y.Maximum - v) / range * (Height - 1)));
                }
                e.Graphics.DrawLines(Pens.Blue, line);
            }
        }
    }

    public class ChartArea
    {
        public Axis AxisY { get; } = new Axis();
    }

    public class Axis
    {
        /// <summary>
        /// Both start at 0 here, so no line is drawn until they are set. In the library they start
        /// at NaN, which means an automatic range.
        /// </summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }

    public class Series
    {
        public Series(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class SeriesCollection : Collection<Series>
    {
        private readonly Chart chart;

        internal SeriesCollection(Chart chart)
        {
            this.chart = chart;
        }

        public Series this[string name] => this.First(s => s.Name == name);

        protected override void InsertItem(int index, Series item)
        {
            item.Points.Owner = chart;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// Points are plain doubles here and AddY returns nothing. The library stores DataPoint
    /// objects, and its AddY returns the new point's index.
    /// </summary>
    public class DataPointCollection : List<double>
    {
        internal Control Owner;

        public void AddY(double y)
        {
            Add(y);
            Owner?.Invalidate();
        }
    }
}
