using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SolneDor.Controls.Converters
{
    /// <summary>
    /// A converter to bind ToolTip.Visibility.
    /// convert the dependent FrameworkElement.ActualWidth and the given parameter to a Visibility
    /// </summary>
    [ValueConversion(typeof(FrameworkElement), typeof(Visibility))]
    public class FrameworkElementWidthToTooltipVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Default width in pixels the element must exceed before its tooltip shows.
        /// </summary>
        private const int DEFAULT_MIN_WIDTH = 200;

        /// <summary>
        /// Converts the dependent FrameworkElement.ActualWidth and the given parameter to a Visibility
        /// </summary>
        /// <param name="value">the dependent FrameworkElement; usually this belongs to the binding</param>
        /// <param name="targetType">the type to convert to; value is expected to be a Visibility</param>
        /// <param name="parameter">the given new minimum width as an int</param>
        /// <param name="culture"></param>
        /// <returns>the Visibility as a object</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            int minWidth = DEFAULT_MIN_WIDTH;
            if (parameter != null)
            {
                // XAML usually passes the parameter as a string, so both a boxed int and parsable
                // text are accepted; anything else keeps the default.
                if (parameter is int length)
                {
                    minWidth = length;
                }
                else if (int.TryParse(parameter.ToString(), out int result))
                {
                    minWidth = result;
                }
            }

            // The comparison is strict, so an element exactly minWidth wide keeps the tooltip
            // collapsed. Non-element values also collapse it. ActualWidth is 0 before layout, so
            // the tooltip stays hidden until the binding is re-evaluated after layout.
            if (value is FrameworkElement dependentElement && dependentElement.ActualWidth > minWidth)
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
