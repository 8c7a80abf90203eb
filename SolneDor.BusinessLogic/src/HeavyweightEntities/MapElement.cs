using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{ 
  
    /// <summary>
    ///     This class defines the data for element of the map
    /// </summary>
    [Serializable]
    public class MapElement : ICloneable
    {
        /// <summary>
        ///     Default width of the icon
        /// </summary>
        public const float DEFAULT_ICON_RELATIVE_SIZE = 5.0f;

        /// <summary>
        ///     Default transparency of Field of view
        /// </summary>
        public const int DEFAULT_FIELDOFVIEW_TRANSPARENCY = 50;

        /// <summary>
        ///     Default field of view rotation angle
        /// </summary>
        public const float DEFAULT_FIELDOFVIEW_ROTATION_ANGLE = 0.0f;

        /// <summary>
        ///     Default icon rotation angle
        /// </summary>
        public const float DEFAULT_ICON_ROTATION_ANGLE = 0.0f;

        /// <summary>
        ///     Default field of view angle
        /// </summary>
        public const float DEFAULT_FIELDOFVIEW_VIEW_ANGLE = 90.0f;

        /// <summary>
        ///     Default field of view inner radius
        /// </summary>
        public const float DEFAULT_FIELDOFVIEW_INNER_RADIUS = 0.0f;

        /// <summary>
        ///     Default field of view outer radius
        /// </summary>
        public const float DEFAULT_FIELDOFVIEW_OUTER_RADIUS = 10.0f;

        /// <summary>
        ///     Default field of view color
        /// </summary>
        public static Color DEFAULT_FIELDOFVIEW_COLOR = Colors.Blue;

        /// <summary>
        ///     Element ID
        /// </summary>
        public long ID;

        /// <summary>
        ///     X position of the map element on the map.
        /// </summary>
        public float X;

        /// <summary>
        ///     Y position of the map element on the map.
        /// </summary>
        public float Y;

        /// <summary>
        ///     Size of the element.
        /// </summary>
        public float Size;

        /// <summary>
        ///     Angle of the element rotation.
        /// </summary>
        public float RotationAngle;

        /// <summary>
        ///     Angle of the icon rotation.
        /// </summary>
        public float IconRotationAngle;

        /// <summary>
        ///     Element mirrored angle
        /// </summary>
        public bool Mirrored;

        /// <summary>
        ///     Indicates if the label should be displayed always.
        /// </summary>
        public bool ShowLabelAlways;

        /// <summary>
        ///     Angle of the field of view.
        /// </summary>
        public float FieldOfView;

        /// <summary>
        ///     Indicates if Field of view is displayed.
        /// </summary>
        public bool ShowFieldOfView;

        /// <summary>
        ///     Field of view transparency
        /// </summary>
        public int FieldOfViewTransparency;

        /// <summary>
        ///     Field of view color
        /// </summary>
        public Color FieldOfViewColor;

        /// <summary>
        ///     Indicates field of view inner radius
        /// </summary>
        public float FieldOfViewInnerRadius;

        /// <summary>
        ///     Indicates field of view outer radius
        /// </summary>
        public float FieldOfViewOuterRadius;

        /// <summary>
        ///     Transparency level of the map element
        /// </summary>
        public int TransparencyLevel;

        /// <summary>
        ///     Points of the poligon
        /// </summary>
        public List<Point> PolygonPoints = new List<Point>();

        /// <summary>
        ///     Color of the poligon
        /// </summary>
        public Color PolygonColor = Colors.Green;

        /// <summary>
        ///     Indicates whether an element is area or not.
        /// </summary>
        public bool IsArea
        {
            get
            {
                if (PolygonPoints.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        ///     when set to false the rotation angles (fov, icon) are relative to the mapElements rotation angle.
        /// </summary>
        public bool LockRotationAngles { get; set; }

        /// <summary>
        ///     indicates that the map element can somewhere be mentioned in a map (mapcontrol, geotab, etc.)
        ///     and may be displayed in the gui.
        /// </summary>
        public bool IsDisplayedOnMap { get; set; }

        /// <summary>
        ///     Constructor for mad element
        /// </summary>
        public MapElement()
        {
            ID = -1;
            X = 0;
            Y = 0;
            Size = DEFAULT_ICON_RELATIVE_SIZE;
            // The default element rotation uses the field-of-view default constant. Both defaults
            // are 0.
            RotationAngle = DEFAULT_FIELDOFVIEW_ROTATION_ANGLE;
            IconRotationAngle = DEFAULT_ICON_ROTATION_ANGLE;
            Mirrored = false;
            ShowLabelAlways = false;
            FieldOfView = DEFAULT_FIELDOFVIEW_VIEW_ANGLE;
            // FieldOfViewTransparency and TransparencyLevel stay 0 here unless set. PolygonPoints
            // and PolygonColor keep their field initializers.
            ShowFieldOfView = true;
            FieldOfViewColor = DEFAULT_FIELDOFVIEW_COLOR;
            FieldOfViewInnerRadius = DEFAULT_FIELDOFVIEW_INNER_RADIUS;
            FieldOfViewOuterRadius = DEFAULT_FIELDOFVIEW_OUTER_RADIUS;
            FieldOfViewTransparency = DEFAULT_FIELDOFVIEW_TRANSPARENCY;
            // The parameterless constructor locks the angles. The other constructor takes the lock
            // state from its caller.
            LockRotationAngles = true;
            IsDisplayedOnMap = true;
        }

        /// <summary>
        ///     Constructor for map element
        /// </summary>
        /// <param name="id">Id of the element</param>
        /// <param name="x">X position of the map element on the map.</param>
        /// <param name="y">Y position of the map element on the map.</param>
        /// <param name="size">Size of the element.</param>
        /// <param name="angle">Angle of the element rotation.</param>
        /// <param name="iconRotationAngle">Angle of the icon rotation.</param>
        /// <param name="fieldOfView">Angle of the field of view.</param>
        /// <param name="showFieldOfView">Indicates if Field of view is displayed.</param>
        /// <param name="fieldOfViewColor">Indicates field of view color</param>
        /// <param name="fieldOfViewInnerRadius">Indicates field of view inner radius</param>
        /// <param name="fieldOfViewOuterRadius">Indicates field of view outer radius</param>
        /// <param name="lockRotationAngles">When true the rotationangles (fov, icon) are relative to map element otherwise on its own</param>
        /// <param name="isDisplayedOnMap">Specifies that the map element can somewhere be mentioned in a map.</param>
        /// <param name="fieldOfViewTransparency">Field of view transparency</param>
        public MapElement(long id, float x, float y, float size, float angle, float iconRotationAngle, float fieldOfView,
            bool showFieldOfView, Color fieldOfViewColor, float fieldOfViewInnerRadius, float fieldOfViewOuterRadius, bool lockRotationAngles,
            bool isDisplayedOnMap, int fieldOfViewTransparency = DEFAULT_FIELDOFVIEW_TRANSPARENCY)
        {
            ID = id;
            X = x;
            Y = y;
            Size = size;
            RotationAngle = angle;
            IconRotationAngle = iconRotationAngle;
            Mirrored = false;
            ShowLabelAlways = false;
            FieldOfView = fieldOfView;
            ShowFieldOfView = showFieldOfView;
            FieldOfViewColor = fieldOfViewColor;
            FieldOfViewInnerRadius = fieldOfViewInnerRadius;
            FieldOfViewOuterRadius = fieldOfViewOuterRadius;
            FieldOfViewTransparency = fieldOfViewTransparency;
            LockRotationAngles = lockRotationAngles;
            IsDisplayedOnMap = isDisplayedOnMap;
        }

        /// <summary>
        ///     Clones the map element object
        /// </summary>
        public object Clone()
        {
            // A shallow copy with its own copy of PolygonPoints. Changing the points of one does
            // not change the other.
            MapElement clone = (MapElement)MemberwiseClone();
            if (PolygonPoints != null)
            {
                clone.PolygonPoints = new List<Point>(PolygonPoints);
            }
            return clone;
        }
    }
}
