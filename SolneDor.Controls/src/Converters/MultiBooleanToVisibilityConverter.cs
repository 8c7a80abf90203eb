/*
 * Combines several bound values into one Visibility. The result is Visible only when the first
 * value is true and every other bool is also true, or when the first value is not a bool at all.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SolneDor.Controls.Converters
{
    public class MultiBooleanToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Visible;

            if (values != null && values[0] is bool)
            {
                var baseValue = (bool)values[0];

                if (!baseValue)
                {
                    return Visibility.Collapsed;
                }

                // Non-bool entries are skipped, so for true, "abc", false only the false entry
                // counts, and it collapses the element.
                foreach (var value in values)
                {
                    if (value is bool && (bool)value != baseValue)
                    {
                        return Visibility.Collapsed;
                    }
                }
            }

            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
        }
    }
}
