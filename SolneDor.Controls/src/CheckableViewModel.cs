/*
 * Wraps any value with IsChecked (false by default) and IsEnabled (true by default) as dependency
 * properties, so bound views see changes to both flags.
 */
using System.Windows;
namespace SolneDor.Controls
{
    public class CheckableViewModel<T> : DependencyObject
    {
        /// <summary>
        /// The owner type is the closed generic type, so each T registers its own "IsChecked" and
        /// the registrations do not collide.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(CheckableViewModel<T>), new UIPropertyMetadata(false));
        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(CheckableViewModel<T>), new UIPropertyMetadata(true));
        public bool IsEnabled
        {
            get
            {
                return (bool)GetValue(IsEnabledProperty);
            }
            set
            {
                SetValue(IsEnabledProperty, value);
            }
        }

        /// <summary>
        /// An ordinary property without change notification, set once by the constructor.
        /// </summary>
        public T Value { get; set; }

        public CheckableViewModel(T t)
        {
            Value = t;
        }
    }
}
