/*
 * Two-way WPF converter between a millisecond count held as Int64 and hours shown as a double. For
 * example, 5,400,000 ms converts to 1.5, and 1.5 converts back to 5,400,000.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Converter class to convert milliseconds to hours
    /// </summary>
    [ValueConversion(typeof(double), typeof(long))]
    public class MillisecondsToHoursConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var m = (Int64)value;
            return m / 3600000.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double h = double.Parse(value.ToString());

                // The cast truncates toward zero, so any fraction of a millisecond is dropped.
                return (Int64)(h * 3600000.0);

            }
            catch
            {
                // Text that cannot be parsed leaves the bound source value unchanged.
                return Binding.DoNothing;
            }
        }
    }
}
