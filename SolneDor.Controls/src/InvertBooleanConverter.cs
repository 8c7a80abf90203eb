/*
 * A binding converter that negates a boolean in both directions. Null counts as false, so it
 * converts to true.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null value that is not a bool makes this unboxing cast throw.
            return !((bool?)value ?? false);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool?)value ?? false);
        }
    }
}
