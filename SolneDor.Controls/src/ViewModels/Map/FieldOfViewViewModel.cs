/*
 * Holds the bindable state of a field-of-view shape on a map: color, transparency, opening angle,
 * rotation, radii, position and size. Changes to the six settings that define the shape fire
 * Modified. Changes to the angle and radii also re-raise Points, which is rebuilt from Width and
 * the radii on each read. Width and Height follow the map's size through the write-only MapWidth
 * and MapHeight.
 */
using System;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.Map
{
    public class FieldOfViewViewModel : ObservableObject
    {
        /// <summary>
        /// Callbacks set by the owner. Both are null until assigned, so changes made in the
        /// constructor notify no one.
        /// </summary>
        public Action Modified;
        public Action<float> AngleChangedAction;

        private Color _color;
        private int _transparancy;
        /// <summary>
        /// Starts at 90, so the constructor's assignment of 90 to Angle is no change and raises
        /// nothing.
        /// </summary>
        private float _angle = 90f;
        private float _rotationAngle;
        private double _height;
        private double _width;
        private double _mapWidth = 0;
        private double _mapHeight = 0;
        private float _innerRadius;
        private float _outerRadius;
        private double _x;
        private double _y;
        private double _zIndex = -1;
        private bool _alarmActive;
        private bool _isFieldOfViewVisible;

        public FieldOfViewViewModel()
        {
            Color = Colors.Blue;
            Transparancy = 50;
            Angle = 90F;
            RotationAngle = 0F;
            InnerRadius = 0F;
            OuterRadius = 100F;
            
            Height = 10;
            Width = 10;
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                if (Set(ref _color, value))
                {
                    Modified?.Invoke();
                }
            }
        }

        public int Transparancy
        {
            get { return _transparancy; }
            set
            {
                if (Set(ref _transparancy, value))
                {
                    Modified?.Invoke();
                }
            }
        }

        public float Angle
        {
            get { return _angle; }
            set
            {
                // The difference is taken before Set stores the new value, so going from 90 to 120
                // passes -30 to AngleChangedAction.
                var difference = _angle - value;
                if (Set(ref _angle, value))
                {
                    AngleChangedAction?.Invoke(difference);
                    UpdateFieldOfViewPoints();
                    Modified?.Invoke();
                }
            }
        }

        public float RotationAngle
        {
            get { return _rotationAngle; }
            set
            {
                if (Set(ref _rotationAngle, value))
                {
                    Modified?.Invoke();
                }
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                // Unlike the shape settings, size and position changes raise only their own
                // property change, not Modified.
                Set(ref _height, value);
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                Set(ref _width, value);
            }
        }

        /// <summary>
        /// Write-only; the stored map size is used only for this calculation.
        /// </summary>
        public double MapWidth
        {
            set
            {
                if (Set(ref _mapWidth, value))
                {
                    // Both sides are recomputed from the larger map dimension, so the shape stays
                    // square. A 1920 by 1080 map gives 1920 / 50 = 38.4, which rounds to 38.
                    // Math.Round uses banker's rounding here, so 37.5 becomes 38 and 36.5 becomes
                    // 36.
                    Width = Math.Round(Math.Max(_mapWidth, _mapHeight) / 50);
                    Height = Width;
                }
            }
        }

        public double MapHeight
        {
            set
            {
                if (Set(ref _mapHeight, value))
                {
                    Width = Math.Round(Math.Max(_mapWidth, _mapHeight) / 50);
                    Height = Width;
                }
            }
        }

        public float InnerRadius
        {
            get { return _innerRadius; }
            set
            {
                if (Set(ref _innerRadius, value))
                {
                    UpdateFieldOfViewPoints();
                    Modified?.Invoke();
                }
            }
        }

        public float OuterRadius
        {
            get { return _outerRadius; }
            set
            {
                if (Set(ref _outerRadius, value))
                {
                    UpdateFieldOfViewPoints();
                    Modified?.Invoke();
                }
            }
        }

        public double X
        {
            get { return _x; }
            set { Set(ref _x, value); }
        }

        public double Y
        {
            get { return _y; }
            set { Set(ref _y, value); }
        }

        public double ZIndex
        {
            get { return _zIndex; }
            set { Set(ref _zIndex, value); }
        }

        public PointCollection Points
        {
            // Computed on every read rather than cached, so bindings see new points only after a
            // PropertyChanged for Points.
            get { return CircleGenerator.CalculateValues(Width, InnerRadius, OuterRadius, Angle); }
        }

        public bool AlarmActive
        {
            get => _alarmActive;
            set => Set(ref _alarmActive, value);
        }

        public bool IsFieldOfViewVisible
        {
            get => _isFieldOfViewVisible;
            set => Set(ref _isFieldOfViewVisible, value);
        }

        /// <summary>
        /// Lets the owner force bindings to re-read Points, for example after Width changes.
        /// </summary>
        public void UpdateFieldOfViewPoints()
        {
            RaisePropertyChanged(nameof(Points));
        }
    }
}
