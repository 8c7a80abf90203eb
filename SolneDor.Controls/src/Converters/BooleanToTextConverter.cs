/*
 * Shows a bool as localised Yes or No text and reads it back. Only a boxed true shows Yes; null,
 * values that are not bools, and false all show No.
 */
using System;
using System.Windows.Data;
using SolneDor.TextResources;

namespace SolneDor.Controls.Converters
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class BooleanToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return Resource1.No;
            if (!(value is bool)) return Resource1.No;
            if ((bool) value == false) return Resource1.No;
            return Resource1.Yes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = value as string;
            // The comparison ignores case under the current culture, and any other text, including
            // No, becomes false.
            return !string.IsNullOrWhiteSpace(s) && string.Equals(s, Resource1.Yes, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
