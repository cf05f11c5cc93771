// Stands in for System.Windows.Forms.DataVisualization.Charting, which Mono leaves unfinished (no
// chart areas, series, titles or legends, no SaveImage or ExportSeriesValues). It has only the
// members that EVTANEX calls and paints a plain chart: titles, the plot area with its X grid and
// labels, the axis titles, each series as a line or as columns, and a legend of the series names.
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum Docking { Bottom }

    public enum SeriesChartType { Line, Column }

    public class Chart : Control
    {
        static readonly Color[] palette = { Color.SteelBlue, Color.OrangeRed, Color.SeaGreen };

        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();
        public List<Series> Series { get; } = new List<Series>();
        public List<Legend> Legends { get; } = new List<Legend>();
        public List<Title> Titles { get; } = new List<Title>();
        public DataManipulator DataManipulator { get; }

        public Chart()
        {
            DataManipulator = new DataManipulator(this);
            ResizeRedraw = true;
        }

        public void SaveImage(Stream image_stream, ImageFormat format)
        {
            using (Bitmap bmp = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1)))
            {
                using (Graphics gr = Graphics.FromImage(bmp))
                {
                    draw(gr);
                }
                bmp.Save(image_stream, format);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            draw(e.Graphics);
        }

        private void draw(Graphics gr)
        {
            gr.Clear(Color.White);
            StringFormat centre = new StringFormat { Alignment = StringAlignment.Center };
            StringFormat right = new StringFormat { Alignment = StringAlignment.Far };
            float top = 2;
            foreach (Title t in Titles)
            {
                gr.DrawString(t.Text, Font, Brushes.Black, new RectangleF(0, top, Width, Height), centre);
                top += gr.MeasureString(t.Text, Font, Width).Height;
            }
            float legend_top = Height - Font.Height - 4;
            float x_left = 4;
            for (int s = 0; s < Series.Count && Legends.Count > 0; s++)
            {
                using (Brush swatch = new SolidBrush(palette[s % palette.Length]))
                {
                    gr.FillRectangle(swatch, x_left, legend_top + 2, 12, Font.Height - 4);
                }
                gr.DrawString(Series[s].Name, Font, Brushes.Black, x_left + 14, legend_top);
                x_left += 24 + gr.MeasureString(Series[s].Name, Font).Width;
            }
            if (ChartAreas.Count == 0)
            {
                return;
            }
            Axis x_axis = ChartAreas[0].AxisX;
            Axis y_axis = ChartAreas[0].AxisY;
            RectangleF plot = RectangleF.FromLTRB(70, top + 8, Width - 15, legend_top - 2 * Font.Height - 6);
            if (plot.Width < 1 || plot.Height < 1)
            {
                return;
            }
            gr.DrawString(x_axis.Title, Font, Brushes.Black, new RectangleF(plot.Left, plot.Bottom + Font.Height + 2, plot.Width, Font.Height + 2), centre);
            gr.TranslateTransform(2, plot.Bottom);
            gr.RotateTransform(-90);
            gr.DrawString(y_axis.Title, Font, Brushes.Black, new RectangleF(0, 0, plot.Height, Font.Height + 2), centre);
            gr.ResetTransform();

            List<double> xs = Series.SelectMany(s => s.Points.x_values).ToList();
            List<double> ys = Series.SelectMany(s => s.Points.y_values).ToList();
            double x_min = xs.Count > 0 ? xs.Min() : 0;
            double x_span = xs.Count > 0 && xs.Max() > x_min ? xs.Max() - x_min : 1;
            double y_min = Math.Min(0, ys.Count > 0 ? ys.Min() : 0);
            double y_span = ys.Count > 0 && ys.Max() > y_min ? ys.Max() - y_min : 1;
            Func<double, float> to_x = x => plot.Left + (float)((x - x_min) / x_span) * plot.Width;
            Func<double, float> to_y = y => plot.Bottom - (float)((y - y_min) / y_span) * plot.Height;

            double interval = x_axis.Interval > 0 ? x_axis.Interval : x_span / 10;
            for (int i = 0; i <= (int)Math.Floor(x_span / interval + 1e-6); i++)
            {
                double x = x_min + i * interval;
                gr.DrawLine(Pens.LightGray, to_x(x), plot.Top, to_x(x), plot.Bottom);
                string label = string.IsNullOrEmpty(x_axis.LabelStyle.Format) ? x.ToString() : string.Format(x_axis.LabelStyle.Format, x);
                gr.DrawString(label, Font, Brushes.Black, new RectangleF(to_x(x) - 40, plot.Bottom + 2, 80, Font.Height + 2), centre);
            }
            // The Y axis always gets six labels at fifths of its span, and AxisY.Interval is never
            // read; the library honours that interval.
            for (int i = 0; i <= 5; i++)
            {
                double y = y_min + i * y_span / 5;
                gr.DrawLine(Pens.LightGray, plot.Left, to_y(y), plot.Right, to_y(y));
                gr.DrawString(y.ToString("G3"), Font, Brushes.Black, new RectangleF(Font.Height + 2, to_y(y) - Font.Height / 2, plot.Left - Font.Height - 4, Font.Height + 2), right);
            }
            gr.DrawRectangle(Pens.Black, plot.X, plot.Y, plot.Width, plot.Height);

            for (int s = 0; s < Series.Count; s++)
            {
                DataPointCollection points = Series[s].Points;
                using (Pen pen = new Pen(palette[s % palette.Length], Math.Max(Series[s].BorderWidth, 1)))
                {
                    PointF[] line = points.x_values.Select((x, i) => new PointF(to_x(x), to_y(points.y_values[i]))).ToArray();
                    if (Series[s].ChartType == SeriesChartType.Column)
                    {
                        foreach (PointF p in line)
                        {
                            // Each column is drawn as a single line of the series' BorderWidth,
                            // whereas the library draws filled rectangular bars.
                            gr.DrawLine(pen, p.X, to_y(Math.Max(y_min, 0)), p.X, p.Y);
                        }
                    }
                    else if (line.Length > 1)
                    {
                        gr.DrawLines(pen, line);
                    }
                }
            }
        }
    }

    public class DataManipulator
    {
        private Chart chart;

        internal DataManipulator(Chart chart_in)
        {
            chart = chart_in;
        }

        //one table per series, columns X and Y, one row per point
        public DataSet ExportSeriesValues()
        {
            DataSet ds = new DataSet();
            foreach (Series s in chart.Series)
            {
                DataTable dt = ds.Tables.Add(s.Name);
                dt.Columns.Add("X", typeof(double));
                dt.Columns.Add("Y", typeof(double));
                for (int i = 0; i < s.Points.x_values.Count; i++)
                {
                    dt.Rows.Add(s.Points.x_values[i], s.Points.y_values[i]);
                }
            }
            return ds;
        }
    }

    public class ChartArea
    {
        public string Name { get; set; }
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class Axis
    {
        public string Title { get; set; } = "";
        public double Interval { get; set; }
        public Grid MajorGrid { get; } = new Grid();
        public LabelStyle LabelStyle { get; } = new LabelStyle();
    }

    public class Grid
    {
        /// <summary>
        /// Never read in this stub, where grid lines follow the axis Interval or a tenth of the X
        /// span; in the library MajorGrid.Interval sets the grid line spacing.
        /// </summary>
        public double Interval { get; set; }
    }

    public class LabelStyle
    {
        public string Format { get; set; }
    }

    public class Legend
    {
        /// <summary>
        /// Ignored here, since the legend is always drawn along the bottom; the library places the
        /// legend by this value.
        /// </summary>
        public Docking Docking { get; set; }
    }

    public class Title
    {
        public string Name { get; set; }
        public string Text { get; set; } = "";
    }

    public class Series
    {
        public string Name { get; set; } = "";
        public DataPointCollection Points { get; } = new DataPointCollection();
        public SeriesChartType ChartType { get; set; }
        public int BorderWidth { get; set; } = 1;
        /// <summary>
        /// Neither ToolTip nor Font is read by this stub, so hovering shows nothing; the library
        /// shows the ToolTip text over the series' points.
        /// </summary>
        public string ToolTip { get; set; }
        public Font Font { get; set; }
    }

    public class DataPointCollection
    {
        internal List<double> x_values = new List<double>();
        internal List<double> y_values = new List<double>();

        public void DataBindXY(IEnumerable<double> x_values_in, IEnumerable<double> y_values_in)
        {
            x_values = x_values_in.ToList();
            y_values = y_values_in.ToList();
        }
    }
}
