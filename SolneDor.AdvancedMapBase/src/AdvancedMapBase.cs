using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.AdvancedMapBase
{
    /// <summary>
    /// Provides access on the IAdvancedMapFactory interface.
    /// </summary>
    public class AdvancedMapFactoryLocator
    {
        /// <summary>
        /// Static, so every locator instance shares one factory; setting it through any instance
        /// replaces it for all callers.
        /// </summary>
        private static IAdvancedMapFactory CurrentFactory;

        public void SetAdvancedMapFactory(IAdvancedMapFactory factory)
        {
            CurrentFactory = factory;
        }

        public IAdvancedMapFactory GetAdvancedMapFactory()
        {
            // Fails fast rather than returning null, so callers never need their own null check
            // once a factory has been set.
            if (CurrentFactory == null)
            {
                throw new NotSupportedException("No factory available, call SetAdvancedMapFactory to set a factory.");
            }

            return CurrentFactory;
        }
    }

    public class WebMercator
    {
		// Earth radius for sphere (in meters)
        private const double EARTH_RADIUS = 6378137;
        // circumference of the earth at the equator (in meters)
        private const double EARTH_CIRCUMFERENCE = 40075016.68557849;

        #region Convert from position to latitude / longitude

        /// <summary>
        /// Opposite of LongitudeToX()
        /// </summary>
        public double XToLongitude(double x)
        {
            return (180 * (x / EARTH_RADIUS)) / Math.PI;
        }

        /// <summary>
        /// Opposite of LatitudeToY()
        /// </summary>
        public double YToLatitude(double y)
        {
            // Inverse spherical Mercator: 2*atan(exp(y/R)) - pi/2 gives latitude in radians; y = 0
            // gives 0 degrees.
            return (180 * ((2 * Math.Atan(Math.Exp((y / EARTH_RADIUS)))) - (Math.PI / 2))) / Math.PI;
        }

        /// <summary>
        /// Normalize x to be between -2.0037508342789244E7 and 2.0037508342789244E7
        /// </summary>
        public double NormalizeX(double x)
        {
            // The bound is half the equatorial circumference (pi * EARTH_RADIUS), the x value of
            // longitude 180.
            if (x > 20037508.3427892439)
                return NormalizePositiveX(x);
            // Negative values are mirrored, wrapped as positive and mirrored back, so both sides
            // share one loop.
            if (x < -20037508.3427892439)
                return -1 * NormalizePositiveX(-1 * x);
            return x;
        }

        private double NormalizePositiveX(double x)
        {
            double result = x;
            // Subtracts whole circumferences until in range, e.g. 25,000,000 becomes 25,000,000 -
            // 40,075,016.69 = -15,075,016.69. Very large x takes one pass per circumference.
            while (result > 20037508.342789244)
                result -= EARTH_CIRCUMFERENCE;
            return result;
        }

        #endregion
    }

    public interface IAdvancedMap : INotifyPropertyChanged
    {
        double X
        {
            get;
            set;
        }

        double Y
        {
            get;
            set;
        }

        double Scale
        {
            get;
            set;
        }

        /// <summary>
        /// Note: setting Map.Width and Map.Height is not supported and will break the scale.
        /// </summary>
        Control MapControl
        {
            get;
        }

        /// <summary>
        /// Must be unique per mapuri.
        /// </summary>
        Uri MapUri
        {
            get;
            set;
        }

        /// <summary>
        /// Sets position and scale in a single call.
        /// </summary>
        void SetLocation(double x, double y, double scale);

        void MoveMap(int deltaX, int deltaY);

        Point LocationToScreen(Point location);

        Point ScreenToLocation(Point screen);
    }

    /// <summary>
    /// factory interface to allow serialization
    /// </summary>
    public interface IAdvancedMapFactory
    {
        /// <summary>
        /// Must create an instance of the Implementation called AdvancedMap
        /// </summary>
        /// <returns></returns>
        IAdvancedMap Create();
    }

}
