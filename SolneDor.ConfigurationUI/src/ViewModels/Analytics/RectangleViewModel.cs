/*
 * Holds the state of one bar of the motion chart. Its size, canvas position and fill are
 * dependency properties that MotionDetectionControlViewModel sets on each relayout, and the raw
 * motion value and tracking flag are plain members it reads to compute them.
 */
using System.Windows;
using System.Windows.Media;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class RectangleViewModel : DependencyObject
    {
        /// <summary>
        /// The defaults of 1 for width and height last only until the first layout pass replaces
        /// them.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width",
                                                                                             typeof (double),
                                                                                             typeof (RectangleViewModel),
                                                                                             new UIPropertyMetadata((double) 1));

        public double Width
        {
            get { return (double) GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height",
                                                                                               typeof (double),
                                                                                               typeof (RectangleViewModel),
                                                                                               new UIPropertyMetadata((double) 1));

        public double Height
        {
            get { return (double) GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public static readonly DependencyProperty CanvasLeftProperty =
            DependencyProperty.Register("CanvasLeft", typeof (double), typeof (RectangleViewModel),
                                        new UIPropertyMetadata((double) 0));

        public double CanvasLeft
        {
            get { return (double) GetValue(CanvasLeftProperty); }
            set { SetValue(CanvasLeftProperty, value); }
        }

        public static readonly DependencyProperty CanvasTopProperty =
            DependencyProperty.Register("CanvasTop", typeof (double), typeof (RectangleViewModel), new UIPropertyMetadata((double) 0));

        public double CanvasTop
        {
            get { return (double) GetValue(CanvasTopProperty); }
            set { SetValue(CanvasTopProperty, value); }
        }

        /// <summary>
        /// The gray default brush is a single instance from the property metadata, shared by every
        /// bar that has no Fill of its own yet.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof (SolidColorBrush), typeof (RectangleViewModel), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        public SolidColorBrush Fill
        {
            get { return (SolidColorBrush) GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// The raw detection value; outside callers can only fix it through the constructor, since
        /// only this class and its subclasses can set it.
        /// </summary>
        public double CorrespondingResult { get; protected set; }
        /// <summary>
        /// A plain field rather than a dependency property, so changing it raises no notification.
        /// Its effect (black or green instead of dark gray or red) appears only at the next
        /// relayout.
        /// </summary>
        public bool IsTrackingData = false;

        public RectangleViewModel(double result)
        {
            CorrespondingResult = result;
        }
    }
}
