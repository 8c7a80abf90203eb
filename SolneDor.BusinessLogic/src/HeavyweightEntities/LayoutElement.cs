/*
 * Serializable placement data for one item on a layout. The item is either an element with
 * position, size, rotations, mirroring and an optional field-of-view angle, or an area made of
 * polygon points with a transparency level and a colour. Four constructors build a default
 * element, an element with or without custom icon settings, and a polygon area. IsArea tells the
 * two forms apart by whether any polygon point exists.
 */
using System.Collections.Generic;
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class LayoutElement
    {
        public LayoutElement()
        {
            this.ID = -1;
            this.X = 0.0f;
            this.Y = 0.0f;
            this.Size = 5.0f;
            this.RotationAngle = 0.0f;
            this.CustomIconRotationAngle = 0.0f;
            this.Mirrored = false;
            this.ShowLabelAlways = false;
            this.FieldOfView = 90.0f;
            this.ShowFieldOfView = true;
            this.ShowCustomIcons = false;
        }

        /// <summary>
        /// This overload leaves CustomIconRotationAngle at 0 and ShowCustomIcons off. The next
        /// overload sets both.
        /// </summary>
        public LayoutElement(long ID, float x, float y, float size, float angle, float fieldOfView, bool showFieldOfView)
        {
            this.ID = ID;
            this.X = x;
            this.Y = y;
            this.Size = size;
            this.RotationAngle = angle;
            this.CustomIconRotationAngle = 0.0f;
            this.Mirrored = false;
            this.ShowLabelAlways = false;
            this.FieldOfView = fieldOfView;
            this.ShowFieldOfView = showFieldOfView;
            this.ShowCustomIcons = false;
        }

        public LayoutElement(long ID, float x, float y, float size, float angle, float customIconAngle, float fieldOfView, bool showFieldOfView, bool showCustomIcons)
        {
            this.ID = ID;
            this.X = x;
            this.Y = y;
            this.Size = size;
            this.RotationAngle = angle;
            this.CustomIconRotationAngle = customIconAngle;
            this.Mirrored = false;
            this.ShowLabelAlways = false;
            this.FieldOfView = fieldOfView;
            this.ShowFieldOfView = showFieldOfView;
            this.ShowCustomIcons = showCustomIcons;
        }

        /// <summary>
        /// Field initializers run before this body, so an area keeps FieldOfView 90 and
        /// ShowFieldOfView true, while X, Y, Size and both angles stay 0. The given list is stored
        /// as passed, not copied, so later changes the caller makes to it show through here.
        /// </summary>
        public LayoutElement(long ID, List<Point> polygonPoints, int transparencyLevel, Color color)
        {
            this.ID = ID;
            this.Mirrored = false;
            this.ShowLabelAlways = false;
            this.PolygonPoints = polygonPoints;
            this.TransparencyLevel = transparencyLevel;
            this.PolygonColor = color;
        }

        public long ID;

        public float X;
        public float Y;
        public float Size;
        public float RotationAngle;
        public float CustomIconRotationAngle;

        public bool Mirrored;

        public bool IsArea
        {
            get
            {
                // The other constructors leave the initial empty list in place, so the elements
                // they build are not areas unless points are added later.
                if (this.PolygonPoints.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public float FieldOfView = 90.0f;

        public bool ShowFieldOfView = true;
        public bool ShowLabelAlways;
        public bool ShowCustomIcons;
        public List<Point> PolygonPoints = new List<Point>();
        public int TransparencyLevel;
        public Color PolygonColor = Colors.Green;
    }
}
