/*
 * A canvas shape's view model. Its position and size are dependency properties that share one
 * change callback, and that callback raises ElementModified with the shape as its argument. A
 * drawing control can therefore react to any geometry edit through one event. ZIndex has no
 * callback, so changing it raises nothing. A subclass that overrides OnPropertyChanged must call
 * the base version, or the event stops firing.
 */
namespace SolneDor.Controls
{
    using System.Windows;

    public class ShapeViewModel : DependencyObject
    {
        /// <summary>
        /// Raised once per change of CanvasLeft, CanvasTop, Width or Height, so setting both
        /// coordinates raises it twice. The sender is passed as the only argument.
        /// </summary>
        public event AbstractShapeDrawingControlViewModel.ElementModifiedEventHandler ElementModified;

        public static readonly DependencyProperty CanvasLeftProperty = DependencyProperty.Register(
            "CanvasLeft",
            typeof(double),
            typeof(ShapeViewModel),
            new UIPropertyMetadata(0.0, OnPropertyChanged));

        public double CanvasLeft
        {
            get { return (double)GetValue(CanvasLeftProperty); }
            set { SetValue(CanvasLeftProperty, value); }
        }

        public static readonly DependencyProperty CanvasTopProperty = DependencyProperty.Register(
            "CanvasTop",
            typeof(double),
            typeof(ShapeViewModel),
            new UIPropertyMetadata(0.0, OnPropertyChanged));

        public double CanvasTop
        {
            get { return (double)GetValue(CanvasTopProperty); }
            set { SetValue(CanvasTopProperty, value); }
        }

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width",
            typeof(double),
            typeof(ShapeViewModel),
            new UIPropertyMetadata(0.0, OnPropertyChanged));

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height",
            typeof(double),
            typeof(ShapeViewModel),
            new UIPropertyMetadata(0.0, OnPropertyChanged));

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Register(
            "ZIndex",
            typeof(int),
            typeof(ShapeViewModel),
            new UIPropertyMetadata(0));

        public int ZIndex
        {
            get { return (int)GetValue(ZIndexProperty); }
            set { SetValue(ZIndexProperty, value); }
        }
        protected void FireElementModified()
        {
            // If no handler is attached, the null-conditional operator skips the call.
            ElementModified?.Invoke(this);
        }

        /// <summary>
        /// The static callback is shared by all four geometry properties. It ignores which property
        /// changed and both of its values, and it does nothing when the source is not a
        /// ShapeViewModel.
        /// </summary>
        public static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            (source as ShapeViewModel)?.OnPropertyChanged();
        }

        /// <summary>
        /// This is the override point for subclasses. Values that the dependency property system
        /// finds equal do not reach this method.
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            FireElementModified();
        }
    }
}
