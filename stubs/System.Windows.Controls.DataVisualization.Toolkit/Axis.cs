// Stand-in for the WPF Toolkit chart's axes (System.Windows.Controls.DataVisualization.Charting: CategoryAxis, LinearAxis,
// AxisLabel). An axis's tree is a grid of its line and a panel of AxisLabel controls, one a category or a scale step,
// each placed at its point along the axis; labels that would overlap are staggered over two rows (061's counting view
// zooms a chart until they no longer are). The chart gives an axis its values; ShowGridLines draws their lines across
// the plot.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        X,
        Y,
    }

    /// <summary>The edge an axis lies on; one that does not suit its orientation gives the bottom (X) or the left (Y).</summary>
    public enum AxisLocation
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public abstract class Axis : Control
    {
        private readonly Grid _root = new Grid();
        private readonly Border _line = new Border { BorderBrush = Brushes.Black };
        private readonly LabelPanel _labels = new LabelPanel { Margin = new Thickness(2) };
        private bool _showGridLines;

        static Axis()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Axis), new FrameworkPropertyMetadata(typeof(Axis)));
        }

        protected Axis()
        {
            _root.Children.Add(_line);
            _root.Children.Add(_labels);
            AddVisualChild(_root);
        }

        public AxisOrientation Orientation { get; set; }

        public AxisLocation Location { get; set; }

        public bool ShowGridLines
        {
            get { return _showGridLines; }
            set { _showGridLines = value; Owner?.InvalidatePlot(); }
        }

        public Style AxisLabelStyle { get; set; }

        internal Chart Owner { get; set; }

        internal double[] Fractions => _labels.Fractions;

        internal Dock Edge => Orientation == AxisOrientation.X
            ? (Location == AxisLocation.Top ? Dock.Top : Dock.Bottom)
            : (Location == AxisLocation.Right ? Dock.Right : Dock.Left);

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _root;

        // Values with their places along the axis, 0 at its start (left or bottom) and 1 at its end.
        internal void Show(IEnumerable<object> values, IEnumerable<double> fractions)
        {
            Dock edge = Edge;
            _line.BorderThickness = new Thickness(edge == Dock.Right ? 1 : 0, edge == Dock.Bottom ? 1 : 0, edge == Dock.Left ? 1 : 0, edge == Dock.Top ? 1 : 0);
            _labels.Vertical = Orientation == AxisOrientation.Y;
            _labels.Fractions = fractions.ToArray();
            _labels.Children.Clear();
            foreach (object value in values)
            {
                var label = new AxisLabel { DataContext = value, FormattedContent = Convert.ToString(value, CultureInfo.CurrentCulture) };
                if (AxisLabelStyle != null)
                {
                    label.Style = AxisLabelStyle;
                }

                _labels.Children.Add(label);
            }
        }

        private class LabelPanel : Panel
        {
            public double[] Fractions = new double[0];
            public bool Vertical;

            protected override Size MeasureOverride(Size availableSize)
            {
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                }

                double across = Across() * Rows(Vertical ? availableSize.Height : availableSize.Width);
                return Vertical ? new Size(across, 0) : new Size(0, across);
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                double across = Across();
                int rows = Rows(Vertical ? finalSize.Height : finalSize.Width);
                for (int i = 0; i < InternalChildren.Count; i++)
                {
                    Size size = InternalChildren[i].DesiredSize;
                    double offset = (i % rows) * across;
                    InternalChildren[i].Arrange(Vertical
                        ? new Rect(offset, (finalSize.Height * (1 - Fraction(i))) - (size.Height / 2), size.Width, size.Height)
                        : new Rect((finalSize.Width * Fraction(i)) - (size.Width / 2), offset, size.Width, size.Height));
                }

                return finalSize;
            }

            private double Fraction(int i) => i < Fractions.Length ? Fractions[i] : 0;

            private double Across() => InternalChildren.OfType<UIElement>().Select(c => Vertical ? c.DesiredSize.Width : c.DesiredSize.Height).DefaultIfEmpty().Max();

            private double Along(int i) => Vertical ? InternalChildren[i].DesiredSize.Height : InternalChildren[i].DesiredSize.Width;

            // Two rows when any two neighbouring labels would overlap on the given length.
            private int Rows(double length)
            {
                for (int i = 1; i < InternalChildren.Count && !double.IsInfinity(length); i++)
                {
                    if (Math.Abs(Fraction(i) - Fraction(i - 1)) * length < (Along(i) + Along(i - 1)) / 2)
                    {
                        return 2;
                    }
                }

                return 1;
            }
        }
    }

    public class CategoryAxis : Axis
    {
    }

    public class LinearAxis : Axis
    {
    }

    /// <summary>One label of an axis: its DataContext is the value, FormattedContent its text.</summary>
    public class AxisLabel : Control
    {
        public static readonly DependencyProperty FormattedContentProperty =
            DependencyProperty.Register(nameof(FormattedContent), typeof(string), typeof(AxisLabel));

        static AxisLabel()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(FormattedContentProperty));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AxisLabel), new FrameworkPropertyMetadata(typeof(AxisLabel)));
            TemplateProperty.OverrideMetadata(typeof(AxisLabel), new FrameworkPropertyMetadata(new ControlTemplate(typeof(AxisLabel)) { VisualTree = text }));
        }

        public string FormattedContent
        {
            get { return (string)GetValue(FormattedContentProperty); }
            set { SetValue(FormattedContentProperty, value); }
        }
    }
}
