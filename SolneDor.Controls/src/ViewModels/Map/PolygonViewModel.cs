/*
 * Holds the state of a map polygon: its points, fill brush, opacity, outline thickness and layout,
 * and handles mouse events from the view. Color, TransparencyLevel and AlarmActive all feed the
 * brush and opacity. An active alarm forces half-transparent red; otherwise the configured color
 * is used, with opacity taken from the transparency percentage. Mouse enter and leave drive the
 * shared LabelViewModel's visibility and the highlight stroke, and drawing mode stops the label
 * from showing. Points are either scaled to and from fractions of Width and Height, or kept as
 * GeoPoints and projected through LocationToScreen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight;
using GongSolutions.Wpf.DragDrop;
using utils;
using Point = System.Windows.Point;

namespace SolneDor.Controls.ViewModels.Map
{
    public class PolygonViewModel : ObservableObject, IMouseWheelEventReceiver, IDropTarget
    {
        private bool _isEnabled;
        private string _automationID = "PolygonView";
        private bool _visible = true;
        private bool _alarmActive;
        private bool _highlight;
        private bool _permanentHighlight;
        private bool _isDragDropAllowed;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(ref _isEnabled, value); }
        }

        public string AutomationID
        {
            get { return _automationID; }
            set { Set(ref _automationID, value); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { Set(ref _visible, value);  }
        }

        public bool AlarmActive
        {
            get { return _alarmActive; }
            set
            {
                // Set returns false for an equal value, so OnAlarmActiveChanged runs only on a
                // real change.
                if (Set(ref _alarmActive, value))
                {
                    OnAlarmActiveChanged();
                }
            }
        }

        public bool IsDragDropAllowed
        {
            get { return _isDragDropAllowed; }
            set { Set(ref _isDragDropAllowed, value); }
        }
        /// <summary>
        /// Clearing the alarm restores the brush and opacity from Color and TransparencyLevel. This
        /// matches OnColorChanged but does not invoke Modified.
        /// </summary>
        private void OnAlarmActiveChanged()
        {
            if (AlarmActive)
            {
                PolygonColorBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                PolygonOpacity = 0.5;
            }
            else
            {
                PolygonColorBrush = new SolidColorBrush(_color);
                // TransparencyLevel is a percentage: 25 gives opacity 0.75, and 100 gives 0.
                PolygonOpacity = 1 - (TransparencyLevel / 100.0);
            }
        }

        private double _x = 1;

        public double X
        {
            get { return _x; }
            set { Set(ref _x, value); }
        }

        private double _y = 1;

        public double Y
        {
            get { return _y; }
            set { Set(ref _y, value); }
        }

        private double _height;

        public double Height
        {
            get { return _height; }
            set { Set(ref _height, value); }
        }

        private double _width;

        public double Width
        {
            get { return _width; }
            set { Set(ref _width, value); }
        }

        private double _zIndex;

        public double ZIndex
        {
            get { return _zIndex; }
            set { Set(ref _zIndex, value); }
        }

        private double _strokeThickness;

        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set { Set(ref _strokeThickness, value); }
        }

        /// <summary>
        /// This is null until assigned, so AddGeoPointToPolygon and UpdatePolygonFromGeoPoints need
        /// it set first.
        /// </summary>
        public List<Point> GeoPoints { get; set; }

        private Polygon _polygon;

        public Polygon Polygon
        {
            get { return _polygon; }
            set { Set(ref _polygon, value); }
        } 

        private Color _color;
        public Color Color
        {
            get { return _color; }
            set
            {
                if (Set(ref _color, value))
                {
                    OnColorChanged();
                }
            }
        }

        private int _transparencyLevel;
        public int TransparencyLevel
        {
            get { return _transparencyLevel; }
            set
            {
                if (Set(ref _transparencyLevel, value))
                {
                    OnColorChanged();
                }
            }
        }

        private SolidColorBrush _polygonColorBrush;
        public SolidColorBrush PolygonColorBrush
        {
            get { return _polygonColorBrush; }
            set { Set(ref _polygonColorBrush, value); }
        }

        private double _polygonOpacity;
        public double PolygonOpacity
        {
            get { return _polygonOpacity; }
            set { Set(ref _polygonOpacity, value); }
        }

        private readonly LabelViewModel _label;
        /// <summary>
        /// OnColorChanged invokes this after a Color or TransparencyLevel change; leaving it null
        /// is allowed.
        /// </summary>
        public Action Modified;

        /// <summary>
        /// These are identity mappings by default and can be replaced to convert between geographic
        /// and screen coordinates.
        /// </summary>
        public Func<Point, Point> LocationToScreen = p => p;
        public Func<Point, Point> ScreenToLocation = p => p;

        public event Action MouseClick;
        public event Action MouseUp;
        public event Action MouseDown;
        public event Action MouseWheelDownOnPolygon;
        public event Action MouseWheelUpOnPolygon;

        public PolygonViewModel(LabelViewModel label)
        {
            Polygon = new Polygon();
            _label = label;
        }

        public virtual void OnColorChanged()
        {
            PolygonColorBrush = new SolidColorBrush(_color);
            PolygonOpacity = 1 - (TransparencyLevel / 100.0);
            Modified?.Invoke();
        }

        public bool Highlight
        {
            get { return _highlight; }
            set
            {
                // The backing field is assigned directly, with no change notification. The view
                // sees the result only through StrokeThickness, which OnHighlightChanged sets.
                _highlight = value;
                OnHighlightChanged();
            }
        }

        public bool PermanentHighlight
        {
            get { return _permanentHighlight; }
            set
            {
                _permanentHighlight = value;
                OnHighlightChanged();
            }
        }

        private const double STROKE_THICKNESS_HIGHLIGHTED = 3;
        private const double STROKE_THICKNESS_NOT_HIGHLIGHTED = 0;

        public bool IsLabelVisible { get; set; }
        /// <summary>
        /// PermanentHighlight takes precedence and keeps the stroke at 3 whatever Highlight is.
        /// Otherwise Highlight chooses between 3 and 0.
        /// </summary>
        public void OnHighlightChanged()
        {
            if (PermanentHighlight)
            {
                StrokeThickness = STROKE_THICKNESS_HIGHLIGHTED;
            }
            else
            {
                StrokeThickness = Highlight ? STROKE_THICKNESS_HIGHLIGHTED : STROKE_THICKNESS_NOT_HIGHLIGHTED;
            }
        }

        public void MouseWheelUp()
        {
            MouseWheelUpOnPolygon?.Invoke();
        }

        public void MouseWheelDown()
        {
            MouseWheelDownOnPolygon?.Invoke();
        }

        protected bool HideLabelWhileDrawing;

        public void OnMouseClick()
        {
            // Because the value is compared to false, a null ViewModel leaves Highlight unchanged.
            // The highlight is cleared on a click only outside config mode.
            if (ApplicationViewModel.ViewModel?.ConfigMode == false)
            {
                Highlight = false;
            }

            MouseClick?.Invoke();
        }

        public void OnMouseUp()
        {
            MouseUp?.Invoke();
        }

        public void OnMouseDown()
        {
            MouseDown?.Invoke();
        }

        public virtual void OnMouseEnter()
        {
            // While drawing, entering the polygon neither shows the label nor highlights it.
            if (!HideLabelWhileDrawing)
            {
                _label.Visible = true;
                Highlight = true;
            }
        }

        public virtual void OnMouseLeave()
        {
            // After this check the label stays visible only when AlwaysVisible and IsLabelVisible
            // are both true.
            if (!_label.AlwaysVisible)
            {
                _label.Visible = false;
            }
            else if (!IsLabelVisible)
            {
                _label.Visible = false;
            }

            Highlight = false;
        }


        /// <summary>
        /// Converts each point to a fraction of the current size. For example, (50,20) with Width
        /// 200 and Height 100 becomes (0.25,0.2); a zero Width or Height gives infinity or NaN.
        /// </summary>
        public List<Point> GetRelativePoints()
        {
            List<Point> relativePointsList = new List<Point>();
            foreach (Point p in Polygon.Points)
            {
                relativePointsList.Add(new Point(p.X / Width, p.Y / Height));
            }

            return relativePointsList;
        }

        /// <summary>
        /// This is the inverse of GetRelativePoints. It replaces every point, scaled by Width and
        /// Height at the time of the call.
        /// </summary>
        public void SetRelativePointsToPolygon(List<Point> polygonPoints)
        {
            Polygon.Points.Clear();
            foreach (Point p in polygonPoints)
            {
                Polygon.Points.Add(new Point(p.X * Width, p.Y * Height));
            }
        }

        private Point _temporaryPoint;

        /// <summary>
        /// With temporary set, the point last added as temporary is removed first (only its first
        /// equal occurrence) and the new one is remembered, so repeated calls move a single
        /// trailing point.
        /// </summary>
        public void AddPointToPolygon(Point polygonPoint, bool temporary)
        {
            if (temporary)
            {
                Polygon.Points.Remove(_temporaryPoint);
                _temporaryPoint = polygonPoint;
            }
            Polygon.Points.Add(polygonPoint);
        }

        /// <summary>
        /// Uses the same scheme on GeoPoints, sharing _temporaryPoint with AddPointToPolygon, then
        /// rebuilds the screen polygon.
        /// </summary>
        public void AddGeoPointToPolygon(Point polygonPoint, bool temporary)
        {
            if (temporary)
            {
                GeoPoints.Remove(_temporaryPoint);
                _temporaryPoint = polygonPoint;
            }
            GeoPoints.Add(polygonPoint);
            UpdatePolygonFromGeoPoints();
        }

        public void UpdatePolygonFromGeoPoints()
        {
            // This is a full rebuild: every geo point passes through the current LocationToScreen,
            // so the method must run again after that mapping changes.
            Polygon.Points.Clear(); 
            Polygon.Points.AddRange(GeoPoints.ConvertAll(p => LocationToScreen(p)));
        }

        /// <summary>
        /// Drawing mode keeps the polygon highlighted and stops mouse enter from showing the label.
        /// DisableDrawingModeSettings does not reset Highlight.
        /// </summary>
        public void EnableDrawingModeSettings()
        {
            Highlight = true;
            HideLabelWhileDrawing = true;
        }

        public void DisableDrawingModeSettings()
        {
            HideLabelWhileDrawing = false;
        }

        /// <summary>
        /// These drag-and-drop handlers are empty and can be overridden by subclasses.
        /// </summary>
        public virtual void DragOver(IDropInfo dropInfo)
        {
        }

        public virtual void Drop(IDropInfo dropInfo)
        {
        }

        public virtual void OnDragLeave()
        {
        }
    }
}
