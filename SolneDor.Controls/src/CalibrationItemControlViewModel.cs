/*
 * Keeps a calibration item's canvas position and size as WPF dependency properties and raises
 * ElementModified when any of them changes. Each property registers the static OnPropertyChanged
 * callback. That callback casts the changed object back to this class and calls the virtual
 * instance OnPropertyChanged, which calls FireElementModified to pass the item itself to
 * subscribers. Derived classes can register more properties with the same callback, or override
 * the instance method to add work around the event.
 */
using System.Windows;

namespace SolneDor.Controls
{
    public class CalibrationItemControlViewModel : DependencyObject
    {
        public event AbstractShapeDrawingControlViewModel.ElementModifiedEventHandler ElementModified;

        /// <summary>
        /// Defaults are left 30, top 30, width 75 and height 150. WPF invokes the callback only
        /// when the effective value changes, so these defaults alone raise no event.
        /// </summary>
        public static readonly DependencyProperty CanvasLeftProperty =
            DependencyProperty.Register("CanvasLeft", typeof(double),
                typeof(CalibrationItemControlViewModel), new UIPropertyMetadata(30.0, OnPropertyChanged));

        public static readonly DependencyProperty CanvasTopProperty =
            DependencyProperty.Register("CanvasTop", typeof(double),
                typeof(CalibrationItemControlViewModel), new UIPropertyMetadata(30.0, OnPropertyChanged));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double),
                typeof(CalibrationItemControlViewModel), new UIPropertyMetadata(75.0, OnPropertyChanged));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double),
                typeof(CalibrationItemControlViewModel), new UIPropertyMetadata(150.0, OnPropertyChanged));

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

        protected void FireElementModified()
        {
            if (ElementModified != null)
            {
                ElementModified(this);
            }
        }

        protected virtual void OnPropertyChanged()
        {
            FireElementModified();
        }

        public static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var me = source as CalibrationItemControlViewModel;

            if (me != null)
            {
                me.OnPropertyChanged();
            }
        }
    }
}
