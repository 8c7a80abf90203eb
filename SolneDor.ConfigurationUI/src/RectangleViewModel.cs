/*
 * Holds one bar of the motion chart: the raw value it was created with, plus size, canvas position
 * and brush as dependency properties, so bound views follow each write that UpdateRectangles
 * makes.
 */
using System.Windows;
using System.Windows.Media;

namespace SolneDor.ConfigurationUI
{
    public class RectangleViewModel : DependencyObject
    {

        /// <summary>
        /// A plain field with no change notification. UpdateRectangles reads it on each redraw to
        /// pick black and green instead of dark gray and red.
        /// </summary>
        public bool IsTrackingData = false;

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }


        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double CanvasLeft
        {
            get { return (double)GetValue(CanvasLeftProperty); }
            set { SetValue(CanvasLeftProperty, value); }
        }
        
        public double CanvasTop
        {
            get { return (double)GetValue(CanvasTopProperty); }
            set { SetValue(CanvasTopProperty, value); }
        }

        public SolidColorBrush Fill
        {
            get { return (SolidColorBrush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Set only at construction. Each redraw rescales from this raw value, so changing the
        /// chart scale never loses it.
        /// </summary>
        public double CorrespondingResult { get; protected set; }


        /// <summary>
        /// A width and height of 1.0, position (0,0) and a gray fill apply until the first redraw
        /// assigns real values.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(RectangleViewModel), new UIPropertyMetadata(1.0));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(RectangleViewModel), new UIPropertyMetadata(1.0));

        public static readonly DependencyProperty CanvasLeftProperty =
            DependencyProperty.Register("CanvasLeft", typeof(double), typeof(RectangleViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty CanvasTopProperty =
            DependencyProperty.Register("CanvasTop", typeof(double), typeof (RectangleViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(SolidColorBrush), typeof(RectangleViewModel), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray) ));

        /// <summary>
        /// Only the raw value is set here; the layout properties keep their defaults until
        /// UpdateRectangles runs.
        /// </summary>
        public RectangleViewModel( double result)
        {
            this.CorrespondingResult = result;
        }
    }
}
