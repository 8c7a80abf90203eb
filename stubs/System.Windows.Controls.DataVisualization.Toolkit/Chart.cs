// Stand-in for the WPF Toolkit chart (System.Windows.Controls.DataVisualization.Toolkit: Chart, Legend, LegendItem,
// Title, Primitives.EdgePanel). The chart's tree is built in code: a frame grid holding the title and a body grid, the
// body holding the plot area "ChartArea" (an edge panel with the axes at its edges and the series in its centre) and
// the legend beside it. 061's counting view model reaches into that tree (the third grid, the "ChartArea" panel, the
// axes in it) to zoom, so the order and the names are kept as it expects.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.DataVisualization.Charting.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization
{
    /// <summary>A title showing its content; an element given as its XAML content (061's pie legend gives a text block
    /// that formats the content) is shown in the content's place.</summary>
    [ContentProperty(nameof(Child))]
    public class Title : ContentControl
    {
        private UIElement _child;

        public UIElement Child
        {
            get
            {
                return _child;
            }

            set
            {
                RemoveVisualChild(_child);
                _child = value;
                Template = null;
                AddVisualChild(value);
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount => _child != null ? 1 : base.VisualChildrenCount;

        protected override Visual GetVisualChild(int index) => _child ?? base.GetVisualChild(index);
    }
}

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class Chart : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(object), typeof(Chart));

        public static readonly DependencyProperty LegendTitleProperty = DependencyProperty.Register(nameof(LegendTitle), typeof(object), typeof(Chart));

        private readonly Grid _root = new Grid();
        private readonly EdgePanel _area = new EdgePanel { Name = "ChartArea" };
        private readonly PlotArea _plot;
        private readonly Legend _legend = new Legend { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) };
        private readonly DataVisualization.Title _legendTitle = new DataVisualization.Title { FontWeight = FontWeights.Bold };
        private readonly CategoryAxis _categoryAxis = new CategoryAxis();
        private readonly LinearAxis _valueAxis = new LinearAxis();

        static Chart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Chart), new FrameworkPropertyMetadata(typeof(Chart)));
        }

        public Chart()
        {
            _plot = new PlotArea(this);
            _area.Children.Add(_plot);
            _legendTitle.SetBinding(ContentControl.ContentProperty, new Binding(nameof(LegendTitle)) { Source = this });
            var title = new DataVisualization.Title { HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.Bold };
            title.SetBinding(ContentControl.ContentProperty, new Binding(nameof(Title)) { Source = this });
            var body = new Grid();
            body.ColumnDefinitions.Add(new ColumnDefinition());
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(_legend, 1);
            body.Children.Add(_area);
            body.Children.Add(_legend);
            var frame = new Grid { Margin = new Thickness(4) };
            frame.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            frame.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(body, 1);
            // The body goes before the title, so that it is the third grid whichever way the tree is walked.
            frame.Children.Add(body);
            frame.Children.Add(title);
            var border = new Border();
            border.SetBinding(Border.BorderBrushProperty, new Binding(nameof(BorderBrush)) { Source = this });
            border.SetBinding(Border.BorderThicknessProperty, new Binding(nameof(BorderThickness)) { Source = this });
            _root.SetBinding(Panel.BackgroundProperty, new Binding(nameof(Background)) { Source = this });
            _root.Children.Add(frame);
            _root.Children.Add(border);
            AddVisualChild(_root);
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Background = Brushes.White;
            Series.CollectionChanged += (sender, e) => Refresh();
            Axes.CollectionChanged += (sender, e) => Refresh();
            Refresh();
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public object LegendTitle
        {
            get { return GetValue(LegendTitleProperty); }
            set { SetValue(LegendTitleProperty, value); }
        }

        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();

        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();

        internal List<Axis> ShownAxes { get; } = new List<Axis>();

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _root;

        internal void InvalidatePlot() => _plot.InvalidateVisual();

        // Rebuilds the points, the axes' scales and the legend from the series. Pie series need no axes; the others share
        // one category axis (the last one in Axes, else a series' own, else the chart's) and one value axis.
        private void Refresh()
        {
            _legend.Items.Clear();
            _legend.Items.Add(_legendTitle);
            ShownAxes.Clear();
            List<Series> cartesian = Series.Where(s => !(s is PieSeries)).ToList();
            foreach (Series series in Series)
            {
                series.CreatePoints(Series.IndexOf(series));
            }

            if (cartesian.Count > 0)
            {
                bool bars = cartesian.Any(s => s is BarSeries);
                CategoryAxis categoryAxis = Axes.OfType<CategoryAxis>().LastOrDefault()
                    ?? cartesian.Select(s => s.IndependentAxis).OfType<CategoryAxis>().FirstOrDefault() ?? _categoryAxis;
                LinearAxis valueAxis = Axes.OfType<LinearAxis>().LastOrDefault() ?? _valueAxis;
                _categoryAxis.Orientation = bars ? AxisOrientation.Y : AxisOrientation.X;
                _valueAxis.Orientation = bars ? AxisOrientation.X : AxisOrientation.Y;
                List<object> categories = cartesian.SelectMany(s => s.Points).Select(p => p.IndependentValue).Distinct().ToList();
                double[] values = cartesian.SelectMany(s => s.Points).Select(p => p.Value).ToArray();
                double min = Math.Min(0, values.DefaultIfEmpty().Min());
                double max = Math.Max(0, values.DefaultIfEmpty().Max());
                double step = NiceStep((max - min) / 5);
                min = Math.Floor(min / step) * step;
                max = Math.Max(min + step, Math.Ceiling(max / step) * step);
                var ticks = new List<object>();
                for (double tick = min; tick <= max + (step / 2); tick += step)
                {
                    ticks.Add(tick);
                }

                categoryAxis.Show(categories, categories.Select((c, i) => (i + 0.5) / categories.Count));
                valueAxis.Show(ticks, ticks.Select(t => ((double)t - min) / (max - min)));
                ShownAxes.Add(categoryAxis);
                ShownAxes.Add(valueAxis);
                foreach (Series series in cartesian)
                {
                    List<Series> sameKind = cartesian.Where(s => s.GetType() == series.GetType()).ToList();
                    series.Place(categories, min, max, sameKind.IndexOf(series), sameKind.Count);
                }
            }

            foreach (Axis axis in _area.Children.OfType<Axis>().Except(ShownAxes).ToList())
            {
                _area.Children.Remove(axis);
            }

            foreach (Axis axis in ShownAxes)
            {
                axis.Owner = this;
                // An axis that 061's zoom has moved out of the plot area stays where it was put.
                if (VisualTreeHelper.GetParent(axis) == null)
                {
                    _area.Children.Add(axis);
                }
            }

            foreach (UIElement old in _plot.Children.OfType<Series>().Except(Series).ToList())
            {
                _plot.Children.Remove(old);
            }

            foreach (Series series in Series)
            {
                if (series.Parent != _plot)
                {
                    _plot.Children.Add(series);
                }

                foreach (LegendItem item in series.CreateLegendItems())
                {
                    if (series.LegendItemStyle != null)
                    {
                        item.Style = series.LegendItemStyle;
                    }

                    _legend.Items.Add(item);
                }
            }

            InvalidatePlot();
        }

        private static double NiceStep(double rough)
        {
            if (rough <= 0)
            {
                return 1;
            }

            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double normal = rough / magnitude;
            return magnitude * (normal <= 1 ? 1 : normal <= 2 ? 2 : normal <= 5 ? 5 : 10);
        }
    }

    public class Legend : ItemsControl
    {
    }

    /// <summary>One entry of the legend: a swatch of its data point's Background and its content (a series' title, or a
    /// pie slice's independent value). Its DataContext is that data point.</summary>
    public class LegendItem : ContentControl
    {
        static LegendItem()
        {
            var swatch = new FrameworkElementFactory(typeof(Shapes.Rectangle));
            swatch.SetValue(WidthProperty, 8.0);
            swatch.SetValue(HeightProperty, 8.0);
            swatch.SetValue(MarginProperty, new Thickness(0, 0, 3, 0));
            swatch.SetBinding(Shapes.Shape.FillProperty, new Binding(nameof(Background)));
            var title = new FrameworkElementFactory(typeof(DataVisualization.Title));
            title.SetValue(ContentProperty, new TemplateBindingExtension(ContentProperty));
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(swatch);
            panel.AppendChild(title);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LegendItem), new FrameworkPropertyMetadata(typeof(LegendItem)));
            TemplateProperty.OverrideMetadata(typeof(LegendItem), new FrameworkPropertyMetadata(new ControlTemplate(typeof(LegendItem)) { VisualTree = panel }));
        }
    }

    // The series' panel in the middle of the plot area: every series covers all of it, and the axes' grid lines are drawn
    // beneath them.
    internal class PlotArea : Panel
    {
        private readonly Chart _chart;

        public PlotArea(Chart chart)
        {
            _chart = chart;
            Background = Brushes.Transparent;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
            }

            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(finalSize));
            }

            return finalSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var pen = new Pen(Brushes.LightGray, 1);
            foreach (Axis axis in _chart.ShownAxes.Where(a => a.ShowGridLines))
            {
                foreach (double fraction in axis.Fractions)
                {
                    if (axis.Orientation == AxisOrientation.Y)
                    {
                        double y = ActualHeight * (1 - fraction);
                        dc.DrawLine(pen, new Point(0, y), new Point(ActualWidth, y));
                    }
                    else
                    {
                        double x = ActualWidth * fraction;
                        dc.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));
                    }
                }
            }
        }
    }
}

namespace System.Windows.Controls.DataVisualization.Charting.Primitives
{
    /// <summary>Lays its axes along the edges of the rest (each by its orientation and location) and gives every other
    /// child the space in the middle.</summary>
    public class EdgePanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            Thickness edges = MeasureAxes(availableSize);
            Size centre = Shrink(availableSize, edges);
            var content = new Size();
            foreach (UIElement child in InternalChildren.OfType<UIElement>().Where(c => !(c is Axis)))
            {
                child.Measure(centre);
                content = new Size(Math.Max(content.Width, child.DesiredSize.Width), Math.Max(content.Height, child.DesiredSize.Height));
            }

            return new Size(
                double.IsInfinity(availableSize.Width) ? edges.Left + edges.Right + content.Width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? edges.Top + edges.Bottom + content.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Thickness edges = MeasureAxes(finalSize);
            Size size = Shrink(finalSize, edges);
            var centre = new Rect(edges.Left, edges.Top, size.Width, size.Height);
            double left = centre.Left, top = centre.Top, right = centre.Right, bottom = centre.Bottom;
            foreach (UIElement child in InternalChildren)
            {
                Axis axis = child as Axis;
                Size desired = child.DesiredSize;
                switch (axis?.Edge)
                {
                    case Dock.Left:
                        left -= desired.Width;
                        child.Arrange(new Rect(left, centre.Top, desired.Width, centre.Height));
                        break;
                    case Dock.Right:
                        child.Arrange(new Rect(right, centre.Top, desired.Width, centre.Height));
                        right += desired.Width;
                        break;
                    case Dock.Top:
                        top -= desired.Height;
                        child.Arrange(new Rect(centre.Left, top, centre.Width, desired.Height));
                        break;
                    case Dock.Bottom:
                        child.Arrange(new Rect(centre.Left, bottom, centre.Width, desired.Height));
                        bottom += desired.Height;
                        break;
                    default:
                        child.Arrange(centre);
                        break;
                }
            }

            return finalSize;
        }

        private static Size Shrink(Size size, Thickness edges)
        {
            return new Size(Math.Max(0, size.Width - edges.Left - edges.Right), Math.Max(0, size.Height - edges.Top - edges.Bottom));
        }

        // Twice, because how many rows an axis's labels need depends on the length the crossing axes leave it.
        private Thickness MeasureAxes(Size size)
        {
            var edges = new Thickness();
            for (int pass = 0; pass < 2; pass++)
            {
                Size centre = Shrink(size, edges);
                edges = new Thickness();
                foreach (Axis axis in InternalChildren.OfType<Axis>())
                {
                    bool vertical = axis.Edge == Dock.Left || axis.Edge == Dock.Right;
                    axis.Measure(vertical ? new Size(double.PositiveInfinity, centre.Height) : new Size(centre.Width, double.PositiveInfinity));
                    switch (axis.Edge)
                    {
                        case Dock.Left: edges.Left += axis.DesiredSize.Width; break;
                        case Dock.Right: edges.Right += axis.DesiredSize.Width; break;
                        case Dock.Top: edges.Top += axis.DesiredSize.Height; break;
                        default: edges.Bottom += axis.DesiredSize.Height; break;
                    }
                }
            }

            return edges;
        }
    }
}
