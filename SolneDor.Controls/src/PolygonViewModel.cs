/*
 * Presents a map area as a WPF Polygon whose shape, fill and outline follow this view model's
 * dependency properties. Points are kept as fractions of the area and scaled by Width and Height
 * into the Polygon's points, and a change of either size rescales them. MaskColor and
 * TransparencyLevel set the fill brush and opacity, while Highlight and the mouse handlers change
 * the stroke. When a MapObjectViewModel is given, entering and leaving also show and hide its
 * label unless it is always visible.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows;

    public class PolygonViewModel : DependencyObject, MapObjectItemInterface, IDisposable
    {
        /// <summary>
        /// Unscaled points as last assigned to PolygonPoints; kept so that a size change can
        /// rescale them.
        /// </summary>
        private List<Point> PolygonPointsProperty;
        /// <summary>
        /// Backing value of Highlight; a plain field, not a dependency property.
        /// </summary>
        private bool HighlightProperty;
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        public double ZIndex
        {
            get { return (double)GetValue(ZIndexProperty); }
            set { SetValue(ZIndexProperty, value); }
        }
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public Brush StrokeColor
        {
            get { return (Brush)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }
        public Polygon Polygon
        {
            get { return (Polygon)GetValue(PolygonProperty); }
            set { SetValue(PolygonProperty, value); }
        }
        public KeyValuePair<string, Color> MaskColor
        {
            get { return (KeyValuePair<string, Color>)GetValue(MaskColorProperty); }
            set { SetValue(MaskColorProperty, value); }
        }
        public int TransparencyLevel
        {
            get { return (int)GetValue(TransparencyLevelProperty); }
            set { SetValue(TransparencyLevelProperty, value); }
        }
        /// <summary>
        /// The Polygon exists from construction on, so the setters and callbacks below can write to
        /// it.
        /// </summary>
        public PolygonViewModel()
        {
            Polygon = new Polygon();
        }
        
        public List<Point> PolygonPoints
        {
            get
            {
                return this.PolygonPointsProperty;
            }
            set
            {
                this.PolygonPointsProperty = value;
                if (Polygon != null)
                {
                    // Rebuilds all points on every assignment, multiplying by Width and Height:
                    // (0.5, 0.25) on a 200 by 100 area becomes (100, 25). Width and Height start
                    // at 0, so until they are set every point lands at (0, 0).
                    Polygon.Points.Clear();
                    foreach (var p in PolygonPointsProperty)
                        Polygon.Points.Add(new Point(p.X * this.Width, p.Y * this.Height));
                }
            }
        }

        /// <summary>
        /// Registered for both Width and Height; reassigning the stored points through the setter
        /// rescales them. Does nothing while no points have been set.
        /// </summary>
        public static void OnSizeChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var polygonVM = (PolygonViewModel)source;
            if (polygonVM.PolygonPointsProperty != null)
                polygonVM.PolygonPoints = polygonVM.PolygonPointsProperty;
        }
        
        /// <summary>
        /// Runs only when MaskColor or TransparencyLevel changes, not for their defaults, so the
        /// Polygon has no Fill until one of them is set. TransparencyLevel is a percentage: 25
        /// gives opacity 0.75, and 100 gives 0.
        /// </summary>
        public static void OnColorChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var polygonVM = (PolygonViewModel)source;
            polygonVM.Polygon.Fill = new SolidColorBrush(polygonVM.MaskColor.Value);
            polygonVM.Polygon.Opacity = 1 - polygonVM.TransparencyLevel / 100.0;
        }
        
        public bool Highlight
        {
            get
            {
                return this.HighlightProperty;
            }
            set
            {
                // Turning Highlight on draws a red 3-unit outline; turning it off removes the
                // outline and sets the color back to black.
                HighlightProperty = value;
                if (value)
                {
                    StrokeThickness = 3;
                    StrokeColor = Brushes.Red;
                }
                else
                {
                    StrokeThickness = 0;
                    StrokeColor = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// No default is given, so IsEnabled starts false.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(PolygonViewModel));
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(PolygonViewModel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(PolygonViewModel), new UIPropertyMetadata(1.0));
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(PolygonViewModel), new UIPropertyMetadata(1.0));
        /// <summary>
        /// Height and Width have no default and start at 0; their change callback rescales the
        /// points.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(PolygonViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnSizeChange)));
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(PolygonViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnSizeChange)));
        public static readonly DependencyProperty ZIndexProperty =
            DependencyProperty.Register("ZIndex", typeof(double), typeof(PolygonViewModel));
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(PolygonViewModel));
        public static readonly DependencyProperty StrokeColorProperty =
            DependencyProperty.Register("StrokeColor", typeof(Brush), typeof(PolygonViewModel), new UIPropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty PolygonProperty =
            DependencyProperty.Register("Polygon", typeof(Polygon), typeof(PolygonViewModel));
        /// <summary>
        /// Defaults to the pair Red / Colors.Red; only the Color part is used for the fill.
        /// </summary>
        public static readonly DependencyProperty MaskColorProperty =
            DependencyProperty.Register("MaskColor", typeof(KeyValuePair<string, Color>), typeof(PolygonViewModel), new UIPropertyMetadata(new KeyValuePair<string, Color>("Red", Colors.Red), new PropertyChangedCallback(OnColorChange)));
        public static readonly DependencyProperty TransparencyLevelProperty =
            DependencyProperty.Register("TransparencyLevel", typeof(int), typeof(PolygonViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnColorChange)));

        public void OnMouseUp()
        {
            // Drops the stroke from the pressed thickness of 6 back to 3, then raises
            // MouseUpEvent.
            StrokeThickness = 3;
            if (MouseUpEvent != null)
                MouseUpEvent();
        }

        public void OnMouseDown()
        {
            StrokeThickness = 6;
        }

        public void OnMouseEnter()
        {
            StrokeThickness = 3;
            // Uses MapObjectViewModel when set. The parameterless constructor leaves it null.
            if (MapObjectViewModel != null && !MapObjectViewModel.LabelAlwaysVisible)
            {
                MapObjectViewModel.LabelVM.Visible = true;
            }
        }

        public void OnMouseLeave()
        {
            // A highlighted polygon keeps its 3-unit outline after the mouse leaves; the color is
            // not touched here.
            if (!Highlight)
            {
                StrokeThickness = 0;
            }
            if (MapObjectViewModel != null && !MapObjectViewModel.LabelAlwaysVisible)
            {
                MapObjectViewModel.LabelVM.Visible = false;
            }
        }

        /// <summary>
        /// Optional link to the owning map object; set by the second constructor and cleared by
        /// Dispose.
        /// </summary>
        public MapObjectViewModel MapObjectViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Raised only by OnMouseUp, after the stroke has been reset.
        /// </summary>
        public event Action MouseUpEvent;

        /// <summary>
        /// Chains to the parameterless constructor, so the Polygon is created before the map object
        /// is stored.
        /// </summary>
        public PolygonViewModel(MapObjectViewModel mapVM)
            : this()
        {
            MapObjectViewModel = mapVM;
        }

        /// <summary>
        /// Only drops the MapObjectViewModel reference. Mouse-enter and mouse-leave then skip the
        /// label.
        /// </summary>
        public virtual void Dispose()
        {
            MapObjectViewModel = null;
        }
    }
}
