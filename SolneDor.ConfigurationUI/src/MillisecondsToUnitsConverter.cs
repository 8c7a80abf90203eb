using System;
using System.Globalization;
using System.Windows.Data;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Shows a millisecond value in whole units of the milliseconds the parameter gives (86400000 for days), as
    /// MultiConfigTimespan's day, hour and minute fields need; converts a count back to milliseconds.
    /// </summary>
    public class MillisecondsToUnitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is long milliseconds ? (int)(milliseconds / long.Parse((string)parameter)) : Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int units ? units * long.Parse((string)parameter) : Binding.DoNothing;
        }
    }
}
