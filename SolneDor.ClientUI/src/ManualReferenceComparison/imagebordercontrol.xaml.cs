/*
 * A WPF user control that exposes four dependency properties (a name, a date, the date's
 * visibility and an image source) so that XAML can set or bind them, and loads its markup when
 * constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SolneDor.ClientUI.ManualReferenceComparison
{
    /// <summary>
    /// Interaction logic for ImageBorderControl.xaml
    /// </summary>
    public partial class ImageBorderControl : UserControl
    {
        /// <summary>
        /// The empty-string default means a read before any value is set returns "" rather than
        /// null.
        /// </summary>
        public static readonly DependencyProperty ImageNameProperty = DependencyProperty.Register("ImageName", typeof(string), typeof(ImageBorderControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// No default is given, so an unset ImageDate reads as default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        public static readonly DependencyProperty ImageDateProperty = DependencyProperty.Register("ImageDate",typeof(DateTime), typeof(ImageBorderControl), new PropertyMetadata());
        /// <summary>
        /// The default is Hidden, which in WPF still reserves layout space, unlike Collapsed.
        /// </summary>
        public static readonly DependencyProperty ImageDateVisibilityProperty = DependencyProperty.Register("ImageDateVisibility", typeof(Visibility), typeof(ImageBorderControl), new PropertyMetadata(Visibility.Hidden));
        public static readonly DependencyProperty CameraImageSourceProperty = DependencyProperty.Register("CameraImageSource", typeof(ImageSource), typeof(ImageBorderControl), new PropertyMetadata());

        /// <summary>
        /// Bindings and XAML call SetValue directly, so logic added to these wrappers would not run
        /// for them.
        /// </summary>
        public string ImageName
        {
            get { return (string)GetValue(ImageNameProperty); }
            set { SetValue(ImageNameProperty, value); }
        }
        public DateTime ImageDate
        {
            get { return (DateTime)GetValue(ImageDateProperty); }
            set { SetValue(ImageDateProperty, value); }
        }
        public Visibility ImageDateVisibility
        {
            get { return (Visibility)GetValue(ImageDateVisibilityProperty); }
            set { SetValue(ImageDateVisibilityProperty, value); }
        }
        public ImageSource CameraImageSource
        {
            get { return (ImageSource)GetValue(CameraImageSourceProperty); }
            set { SetValue(CameraImageSourceProperty, value); }
        }

        public ImageBorderControl()
        {
            // Loads the compiled XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
