/*
 * Extends the calibration item with a head marker and a feet marker whose positions can be read or
 * set through center points. The center getters add half the marker size plus the border width to
 * the marker's canvas offset, and the setters subtract the same amounts. A round trip therefore
 * returns the same point, as long as size and border stay unchanged. The canvas offsets register
 * the inherited callback and so raise ElementModified.
 */
using System.Windows;

namespace SolneDor.Controls
{
    public class CalibrationItemPersonControlViewModel : CalibrationItemControlViewModel
    {
        /// <summary>
        /// HeadSize, FeetSize and BorderWidth have no change callback, so changing them shifts the
        /// computed centers without raising ElementModified.
        /// </summary>
        public static readonly DependencyProperty HeadSizeProperty =
            DependencyProperty.Register("HeadSize", typeof(double),
                typeof(CalibrationItemPersonControlViewModel), new UIPropertyMetadata(20.0));

        public static readonly DependencyProperty HeadCanvasLeftProperty =
            DependencyProperty.Register("HeadCanvasLeft", typeof(double),
                typeof(CalibrationItemPersonControlViewModel), new UIPropertyMetadata(25.5, OnPropertyChanged));

        public static readonly DependencyProperty HeadCanvasTopProperty =
            DependencyProperty.Register("HeadCanvasTop", typeof(double),
                typeof(CalibrationItemPersonControlViewModel), new UIPropertyMetadata(0.0, OnPropertyChanged));

        public static readonly DependencyProperty FeetSizeProperty =
            DependencyProperty.Register("FeetSize", typeof(double),
                typeof(CalibrationItemPersonControlViewModel), new UIPropertyMetadata(20.0));

        public static readonly DependencyProperty FeetCanvasLeftProperty =
            DependencyProperty.Register("FeetCanvasLeft", typeof(double),
                typeof(CalibrationItemPersonControlViewModel), new UIPropertyMetadata(25.5, OnPropertyChanged));

        public static readonly DependencyProperty FeetCanvasTopProperty = 
            DependencyProperty.Register("FeetCanvasTop", typeof(double),
                typeof(CalibrationItemPersonControlViewModel), new UIPropertyMetadata(126.0, OnPropertyChanged));

        public static readonly DependencyProperty BorderWidthProperty =
            DependencyProperty.Register("BorderWidth", typeof(double),
                typeof(CalibrationItemPersonControlViewModel), new UIPropertyMetadata(2.0));

        public double HeadSize
        {
            get { return (double)GetValue(HeadSizeProperty); }
            set { SetValue(HeadSizeProperty, value); }
        }

        public double HeadCanvasLeft
        {
            get { return (double)GetValue(HeadCanvasLeftProperty); }
            private set { SetValue(HeadCanvasLeftProperty, value); }
        }


        public double HeadCanvasTop
        {
            get { return (double)GetValue(HeadCanvasTopProperty); }
            private set { SetValue(HeadCanvasTopProperty, value); }
        }

        public double FeetSize
        {
            get { return (double)GetValue(FeetSizeProperty); }
            private set { SetValue(FeetSizeProperty, value); }
        }

        public double FeetCanvasLeft
        {
            get { return (double)GetValue(FeetCanvasLeftProperty); }
            private set { SetValue(FeetCanvasLeftProperty, value); }
        }

        public double FeetCanvasTop
        {
            get { return (double)GetValue(FeetCanvasTopProperty); }
            set { SetValue(FeetCanvasTopProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        /// <summary>
        /// With the defaults (left 25.5, top 0, size 20, border 2), the head center is (25.5 + 10 +
        /// 2, 0 + 10 + 2) = (37.5, 12).
        /// </summary>
        public Point HeadCenterPoint
        {
            get 
            {
                double x = HeadCanvasLeft + HeadSize / 2 + BorderWidth;
                double y = HeadCanvasTop + HeadSize / 2 + BorderWidth;
                return new Point(x, y); 
            }
            // Writes HeadCanvasLeft and then HeadCanvasTop, so subscribers can get up to two
            // ElementModified events, one per offset that actually changes.
            set 
            {
                Point center = value;

                HeadCanvasLeft = center.X - HeadSize / 2 - BorderWidth;
                HeadCanvasTop  = center.Y - HeadSize / 2 - BorderWidth;
            }
        }

        /// <summary>
        /// The default feet center is (25.5 + 10 + 2, 126 + 10 + 2) = (37.5, 138). Both directions
        /// use the current FeetSize, so raising it to 30 with unchanged offsets moves the center's
        /// x to 42.5.
        /// </summary>
        public Point FeetCenterPoint
        {
            get 
            {
                double x = FeetCanvasLeft + FeetSize / 2 + BorderWidth;
                double y = FeetCanvasTop + FeetSize / 2 + BorderWidth;
                return new Point(x, y); 
            }
            set
            {
                Point center = value;

                FeetCanvasLeft = center.X - FeetSize / 2 - BorderWidth;
                FeetCanvasTop = center.Y - FeetSize / 2 - BorderWidth;
            }
        }

        /// <summary>
        /// Not a dependency property, so changing it raises no ElementModified.
        /// </summary>
        public bool UseCenterPointForPositioning = true;
    }
}
