using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GisMap;

namespace SolneDor.AdvancedMapBase
{
    /// <summary>
    /// The advanced map: its centre (X, Y) in Web Mercator metres, Y to the north, shown at 1:Scale in the middle of
    /// MapControl, one screen pixel taken as 1/96 inch.
    /// </summary>
    public class AdvancedMap : IAdvancedMap
    {
        private const double METRES_PER_INCH = 0.0254;
        private const double PIXELS_PER_INCH = 96;

        private readonly Control _mapControl = new GisMapControl();
        private double _x;
        private double _y;
        private double _scale;
        private Uri _mapUri;

        public event PropertyChangedEventHandler PropertyChanged;

        public double X
        {
            get { return _x; }
            set { Set(ref _x, value, nameof(X)); }
        }

        public double Y
        {
            get { return _y; }
            set { Set(ref _y, value, nameof(Y)); }
        }

        public double Scale
        {
            get { return _scale; }
            set { Set(ref _scale, value, nameof(Scale)); }
        }

        public Control MapControl
        {
            get { return _mapControl; }
        }

        public Uri MapUri
        {
            get { return _mapUri; }
            set { Set(ref _mapUri, value, nameof(MapUri)); }
        }

        private double MetresPerPixel
        {
            get { return Scale * METRES_PER_INCH / PIXELS_PER_INCH; }
        }

        public void SetLocation(double x, double y, double scale)
        {
            X = x;
            Y = y;
            Scale = scale;
        }

        /// <summary>
        /// The map follows the pointer: the location under it before the move stays under it.
        /// </summary>
        public void MoveMap(int deltaX, int deltaY)
        {
            double metresPerPixel = MetresPerPixel;
            SetLocation(X - deltaX * metresPerPixel, Y + deltaY * metresPerPixel, Scale);
        }

        public Point LocationToScreen(Point location)
        {
            double metresPerPixel = MetresPerPixel;
            return new Point(
                _mapControl.ActualWidth / 2 + (location.X - X) / metresPerPixel,
                _mapControl.ActualHeight / 2 - (location.Y - Y) / metresPerPixel);
        }

        public Point ScreenToLocation(Point screen)
        {
            double metresPerPixel = MetresPerPixel;
            return new Point(
                X + (screen.X - _mapControl.ActualWidth / 2) * metresPerPixel,
                Y - (screen.Y - _mapControl.ActualHeight / 2) * metresPerPixel);
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Creates a new AdvancedMap for each advanced map tile.
    /// </summary>
    public class AdvancedMapFactory : IAdvancedMapFactory
    {
        public IAdvancedMap Create()
        {
            return new AdvancedMap();
        }
    }
}
