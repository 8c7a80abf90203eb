// Stand-in for the WPF Toolkit chart's series and data points (System.Windows.Controls.DataVisualization.Charting:
// LineSeries, AreaSeries, ColumnSeries, BarSeries, PieSeries, ColumnDataPoint, PieDataPoint). A series is a panel of
// data points, one an item of its ItemsSource, whose values come through its dependent and independent value bindings
// and whose look (Background, Template) through DataPointStyle, or StylePalette for a pie. It places them on the chart's
// category and value scales: markers joined by a line in the points' Background (filled down to zero for an area),
// side-by-side columns or bars, or pie slices.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class DataPoint : Control
    {
        public static readonly DependencyProperty FormattedDependentValueProperty =
            DependencyProperty.Register(nameof(FormattedDependentValue), typeof(string), typeof(DataPoint));

        internal static readonly DependencyProperty DependentValueProperty = DependencyProperty.Register("DependentValue", typeof(object), typeof(DataPoint));

        internal static readonly DependencyProperty IndependentValueProperty = DependencyProperty.Register("IndependentValue", typeof(object), typeof(DataPoint));

        static DataPoint()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataPoint), new FrameworkPropertyMetadata(typeof(DataPoint)));
            TemplateProperty.OverrideMetadata(typeof(DataPoint), new FrameworkPropertyMetadata(new ControlTemplate(typeof(DataPoint)) { VisualTree = border }));
        }

        /// <summary>The dependent value as text, through the dependent value binding and its StringFormat.</summary>
        public string FormattedDependentValue
        {
            get { return (string)GetValue(FormattedDependentValueProperty); }
            set { SetValue(FormattedDependentValueProperty, value); }
        }

        internal object IndependentValue => GetValue(IndependentValueProperty);

        internal double Value => GetValue(DependentValueProperty) is IConvertible value ? value.ToDouble(CultureInfo.InvariantCulture) : 0;
    }

    public class ColumnDataPoint : DataPoint
    {
    }

    /// <summary>A slice: it draws its own wedge of the series' circle in its Background.</summary>
    public class PieDataPoint : DataPoint
    {
        internal double StartAngle;
        internal double SweepAngle;

        static PieDataPoint()
        {
            TemplateProperty.OverrideMetadata(typeof(PieDataPoint), new FrameworkPropertyMetadata(null));
        }

        protected override void OnRender(DrawingContext dc)
        {
            double radius = Math.Min(ActualWidth, ActualHeight) * 0.45;
            var centre = new Point(ActualWidth / 2, ActualHeight / 2);
            var pen = new Pen(BorderBrush ?? Brushes.White, 1);
            if (SweepAngle >= 360)
            {
                dc.DrawEllipse(Background, pen, centre, radius, radius);
            }
            else if (SweepAngle > 0)
            {
                Func<double, Point> at = angle => new Point(
                    centre.X + (radius * Math.Sin(angle * Math.PI / 180)), centre.Y - (radius * Math.Cos(angle * Math.PI / 180)));
                var wedge = new StreamGeometry();
                using (StreamGeometryContext context = wedge.Open())
                {
                    context.BeginFigure(centre, true, true);
                    context.LineTo(at(StartAngle), true, false);
                    context.ArcTo(at(StartAngle + SweepAngle), new Size(radius, radius), 0, SweepAngle > 180, SweepDirection.Clockwise, true, false);
                }

                dc.DrawGeometry(Background, pen, wedge);
            }
        }
    }

    public abstract class Series : Panel
    {
        internal static readonly Style[] DefaultStyles = new[] { Colors.SteelBlue, Colors.DarkOrange, Colors.SeaGreen, Colors.Firebrick, Colors.MediumPurple, Colors.Goldenrod }
            .Select(color =>
            {
                var style = new Style();
                style.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(color)));
                return style;
            }).ToArray();

        private IList<object> _categories = new object[0];
        private double _min;
        private double _max = 1;
        private int _slot;
        private int _slots = 1;
        private int _index;

        public object Title { get; set; }

        public IEnumerable ItemsSource { get; set; }

        public Binding DependentValueBinding { get; set; }

        public Binding IndependentValueBinding { get; set; }

        public Style DataPointStyle { get; set; }

        public Style LegendItemStyle { get; set; }

        /// <summary>A category axis for the chart to use when it holds none of its own.</summary>
        public Axis IndependentAxis { get; set; }

        internal List<DataPoint> Points { get; } = new List<DataPoint>();

        internal abstract DataPoint CreateDataPoint();

        internal abstract Rect PointRect(int i, Size size);

        internal virtual Style PointStyle(int i) => DataPointStyle ?? DefaultStyles[_index % DefaultStyles.Length];

        internal virtual void CreatePoints(int index)
        {
            _index = index;
            Children.Clear();
            Points.Clear();
            foreach (object item in ItemsSource ?? new object[0])
            {
                DataPoint point = CreateDataPoint();
                point.Style = PointStyle(Points.Count);
                point.DataContext = item;
                Bind(point, DataPoint.IndependentValueProperty, IndependentValueBinding, item);
                Bind(point, DataPoint.DependentValueProperty, DependentValueBinding, item);
                Bind(point, DataPoint.FormattedDependentValueProperty, DependentValueBinding, Convert.ToString(item, CultureInfo.CurrentCulture));
                Points.Add(point);
                Children.Add(point);
            }
        }

        internal virtual IEnumerable<LegendItem> CreateLegendItems()
        {
            yield return new LegendItem { Content = Title, DataContext = Points.FirstOrDefault() ?? new DataPoint { Style = PointStyle(0) } };
        }

        /// <summary>Gives the series the chart's categories and value range, and its place among the series of its kind.</summary>
        internal void Place(IList<object> categories, double min, double max, int slot, int slots)
        {
            _categories = categories;
            _min = min;
            _max = max;
            _slot = slot;
            _slots = slots;
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
        }

        // Where along the category axis a point lies, from 0 to 1: its category's slot, plus the part of a slot given.
        internal double Along(int i, double withinSlot) => (_categories.IndexOf(Points[i].IndependentValue) + withinSlot) / Math.Max(1, _categories.Count);

        // Where a value lies on the value axis, from 0 to 1.
        internal double Up(double value) => (value - _min) / (_max - _min);

        // Four fifths of a category's slot are shared by the series of one kind, side by side.
        internal double SlotStart(int i) => Along(i, 0.1 + (0.8 * _slot / _slots));

        internal double SlotEnd(int i) => Along(i, 0.1 + (0.8 * (_slot + 1) / _slots));

        protected override Size MeasureOverride(Size availableSize)
        {
            bool sized = !double.IsInfinity(availableSize.Width) && !double.IsInfinity(availableSize.Height);
            for (int i = 0; i < Points.Count; i++)
            {
                Points[i].Measure(sized ? PointRect(i, availableSize).Size : availableSize);
            }

            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < Points.Count; i++)
            {
                Points[i].Arrange(PointRect(i, finalSize));
            }

            return finalSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            Draw(dc);
        }

        internal virtual void Draw(DrawingContext dc)
        {
        }

        private static void Bind(DataPoint point, DependencyProperty property, Binding binding, object unbound)
        {
            if (binding == null)
            {
                point.SetValue(property, unbound);
            }
            else
            {
                point.SetBinding(property, binding);
            }
        }
    }

    public class LineSeries : Series
    {
        internal override DataPoint CreateDataPoint() => new DataPoint();

        internal override Rect PointRect(int i, Size size)
        {
            Point centre = Centre(i, size);
            return new Rect(centre.X - 4, centre.Y - 4, 8, 8);
        }

        internal Point Centre(int i, Size size) => new Point(size.Width * Along(i, 0.5), size.Height * (1 - Up(Points[i].Value)));

        internal override void Draw(DrawingContext dc)
        {
            if (Points.Count > 1)
            {
                var line = new StreamGeometry();
                using (StreamGeometryContext context = line.Open())
                {
                    context.BeginFigure(Centre(0, RenderSize), false, false);
                    context.PolyLineTo(Enumerable.Range(1, Points.Count - 1).Select(i => Centre(i, RenderSize)).ToList(), true, false);
                }

                dc.DrawGeometry(null, new Pen(Points[0].Background ?? Brushes.Black, 2), line);
            }
        }
    }

    public class AreaSeries : LineSeries
    {
        internal override void Draw(DrawingContext dc)
        {
            if (Points.Count > 0)
            {
                double zero = RenderSize.Height * (1 - Up(0));
                var area = new StreamGeometry();
                using (StreamGeometryContext context = area.Open())
                {
                    context.BeginFigure(new Point(Centre(0, RenderSize).X, zero), true, true);
                    context.PolyLineTo(
                        Enumerable.Range(0, Points.Count).Select(i => Centre(i, RenderSize)).Concat(new[] { new Point(Centre(Points.Count - 1, RenderSize).X, zero) }).ToList(),
                        true,
                        false);
                }

                dc.DrawGeometry(Points[0].Background ?? Brushes.Gray, null, area);
            }
        }
    }

    public class ColumnSeries : Series
    {
        internal override DataPoint CreateDataPoint() => new ColumnDataPoint();

        internal override Rect PointRect(int i, Size size)
        {
            double zero = Up(0);
            double value = Up(Points[i].Value);
            return new Rect(size.Width * SlotStart(i), size.Height * (1 - Math.Max(zero, value)), size.Width * (SlotEnd(i) - SlotStart(i)), size.Height * Math.Abs(value - zero));
        }
    }

    /// <summary>Columns laid sideways: the categories run up the chart, the values across it.</summary>
    public class BarSeries : ColumnSeries
    {
        internal override Rect PointRect(int i, Size size)
        {
            double zero = Up(0);
            double value = Up(Points[i].Value);
            return new Rect(size.Width * Math.Min(zero, value), size.Height * (1 - SlotEnd(i)), size.Width * Math.Abs(value - zero), size.Height * (SlotEnd(i) - SlotStart(i)));
        }
    }

    /// <summary>Slices in proportion to their values, each in the next style of StylePalette; the legend shows a slice each.</summary>
    public class PieSeries : Series
    {
        public Collection<Style> StylePalette { get; set; }

        internal override DataPoint CreateDataPoint() => new PieDataPoint();

        internal override Rect PointRect(int i, Size size) => new Rect(size);

        internal override Style PointStyle(int i) => StylePalette != null && StylePalette.Count > 0
            ? StylePalette[i % StylePalette.Count]
            : DefaultStyles[i % DefaultStyles.Length];

        internal override void CreatePoints(int index)
        {
            base.CreatePoints(index);
            double total = Points.Sum(p => Math.Max(0, p.Value));
            double start = 0;
            foreach (PieDataPoint point in Points)
            {
                point.StartAngle = start;
                point.SweepAngle = total > 0 ? 360 * Math.Max(0, point.Value) / total : 0;
                start += point.SweepAngle;
            }
        }

        internal override IEnumerable<LegendItem> CreateLegendItems() => Points.Select(p => new LegendItem { Content = p.IndependentValue, DataContext = p });
    }
}
