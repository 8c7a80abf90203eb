/*
 * Turns left-button drags on a FrameworkElement into a rotation of a 3D transform and into drag
 * offsets written to the TrackBall passed in. Assigning EventSource hooks the mouse handlers.
 * Mouse down captures the mouse and projects the start point onto a unit hemisphere. Each move
 * with the button held composes a step rotation and updates the offsets, and mouse up calls
 * TrackReset and releases capture. _previousPosition3D carries the last sphere point between these
 * steps.
 */
using System;

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Windows;



namespace SolneDor.Controls
{
    public class TrackballCS
    {
        #region Public Methods
        FrameworkElement _eventSource;
        Point _previousPosition2D;
        Vector3D _previousPosition3D = new Vector3D(0, 0, 1);
        public Transform3DGroup _transform;
        public ScaleTransform3D _scale = new ScaleTransform3D();
        public AxisAngleRotation3D _rotation = new AxisAngleRotation3D();
        TrackBall trackball;
        public TrackballCS(TrackBall trackball)
        {
            this.trackball = trackball;
            // Children apply in order, so scaling happens before the rotation driven by _rotation.
            _transform = new Transform3DGroup();
            _transform.Children.Add(_scale);
            _transform.Children.Add(new RotateTransform3D(_rotation));
        }

        public Transform3D Transform
        {
            get { return _transform; }
        }

        public FrameworkElement EventSource
        {
            get { return _eventSource; }
            set
            {
                // Detaches from the previous element so handlers don't accumulate; the new value
                // must not be null, since handlers are attached to it unconditionally.
                if (_eventSource != null)
                {
                    _eventSource.MouseLeftButtonDown -= onmousedown;
                    _eventSource.MouseUp -= onmouseup;
                    _eventSource.MouseMove -= onmousemove;
                }
                _eventSource = value;
                _eventSource.MouseLeftButtonDown += onmousedown;
                _eventSource.MouseUp += onmouseup;
                _eventSource.MouseMove += onmousemove;
            }
        }
            
        #endregion

        #region Private Method

        /// <summary>
        /// The sphere point where the current drag began; Track measures the X/Y offsets from it.
        /// </summary>
        Vector3D InitialPosition;

        void onmousedown(object sender, MouseEventArgs e)
        {
            Mouse.Capture(EventSource, CaptureMode.Element);
            _previousPosition2D = e.GetPosition(EventSource);
            _previousPosition3D = ProjectToTrackball(EventSource.ActualWidth, EventSource.ActualHeight, _previousPosition2D);
            InitialPosition = _previousPosition3D;
        }
        /// <summary>
        /// Runs when any mouse button is released, not only the left one.
        /// </summary>
        void onmouseup(object sender, MouseEventArgs e)
        {
            Point currentPosition = e.GetPosition(EventSource);
            TrackReset(currentPosition);
            Mouse.Capture(EventSource, CaptureMode.None);
        }
        void onmousemove(object sender, MouseEventArgs e)
        {
            Point currentPosition = e.GetPosition(EventSource);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Track(currentPosition);
            }
        }
        
        private void TrackReset(Point currentPosition)
        {
            Vector3D currentPosition3D = ProjectToTrackball(EventSource.ActualWidth, EventSource.ActualHeight, currentPosition);
            Vector3D result = new Vector3D(0, 0, 0);
            Vector3D.AngleBetween(_previousPosition3D, currentPosition3D);

            // Removes the Y component from the current rotation; if the resulting angle is not
            // negative it is set to 0, and the trackball offsets are zeroed, so the pose resets on
            // release.
            Quaternion q = new Quaternion(_rotation.Axis, _rotation.Angle);
            q.Y = 0;
            _rotation.Axis = q.Axis;
            _rotation.Angle = q.Angle;
            if (_rotation.Angle >= 0)
            {
                _rotation.Angle = 0;
            }

            _previousPosition3D = currentPosition3D;
            trackball.Y = 0;
            trackball.X = 0;
        }

        private void Track(Point currentPosition)
        {
            Vector3D currentPosition3D = ProjectToTrackball(EventSource.ActualWidth, EventSource.ActualHeight, currentPosition);
            // The cross product of the two sphere points is the rotation axis. It has zero length
            // when the point has not moved on the sphere, and that case is skipped because it
            // cannot be normalised.
            Vector3D axis = Vector3D.CrossProduct(_previousPosition3D, currentPosition3D); 

            if (axis.Length != 0)
            {
                axis.Z *= -1;
                axis.Normalize();
                double angle = Vector3D.AngleBetween(_previousPosition3D, currentPosition3D);
                if (currentPosition3D.Z == 0 && _previousPosition3D.Z == 0)
                {
                    axis.Negate();
                }

                // The step is applied to the stored rotation with its Z component cleared, and the
                // angle is then capped at 90 degrees.
                Quaternion rotation = new Quaternion(axis, angle);
                Quaternion q = new Quaternion(_rotation.Axis, _rotation.Angle);
                q.Z = 0;
                q *= rotation;
                _rotation.Axis = q.Axis;
                _rotation.Angle = q.Angle;
                if (_rotation.Angle >= 90)
                {
                    _rotation.Angle = 90;
                }
            }

            // Offsets from the drag start, each clamped to [-1, 1]; a drag from the centre to the
            // right edge gives X = 1.
            trackball.Y = currentPosition3D.Y - InitialPosition.Y;
            trackball.X = currentPosition3D.X - InitialPosition.X;
            if(trackball.X <= -1) trackball.X = -1;
            if (trackball.X >= 1) trackball.X = 1;
            if (trackball.Y <= -1) trackball.Y = -1;
            if (trackball.Y >= 1) trackball.Y = 1;
            _previousPosition3D = currentPosition3D;            
        }

        private Vector3D ProjectToTrackball(double width, double height, Point point)
        {
            // Scales the point to [0, 2] on each axis, then shifts it to [-1, 1] with y pointing
            // up. For a 200×100 element and point (150, 25): x = 0.5, y = 0.5, z² = 0.5, z ≈
            // 0.707. Outside the unit circle z is 0.1 rather than a hemisphere height.
            double x = point.X / (width / 2d);
            double y = point.Y / (height / 2d);
            if (x < 0)
                x = 0;
            if (x > 2)
                x = 2;
            if (y < 0)
                y = 0;
            if (y > 2)
                y = 2;
            x = x - 1;
            y = 1 - y;
            double z2 = 1 - x * x - y * y;
            double z = z2 > 0 ? Math.Sqrt(z2) : 0.1;
            return new Vector3D(x, y, z);
        }
        #endregion
    }
}
