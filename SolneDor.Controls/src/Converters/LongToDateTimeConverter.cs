using System;
using System.Globalization;
using System.Windows.Data;
using SolneDor.Base;

namespace SolneDor.Controls.Converters
{
    /// <summary>
    /// Converter class of a long value to a datetime value as string and vice versa.
    /// </summary>
    public class LongToDateTimeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a SolneDor Long Datetime Entry to datetime.
        /// </summary>
        /// <param name="value">The SolneDor Long Datetime value.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The Datetime value, DateTime.MinValue if unavailable.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a boxed long, including int or null, gives DateTime.MinValue.
            DateTime datetime;
            long longValue;
            if (value is long)
            {
                longValue = (long) value;
            }
            else
            {
                return DateTime.MinValue;
            }

            try
            {
                // A conversion error is swallowed and returns MinValue, so bad timestamps show as
                // the minimum date instead of failing the binding.
                datetime = TimeConversion.LongToDateTime(longValue);
            }
            catch (Exception)
            {
                datetime = DateTime.MinValue;
            }

            return datetime;
        }

        /// <summary>
        /// Convert a datetime value to a long value.
        /// </summary>
        /// <param name="value">An value of Datetime type.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Value as Long converted from datetime or long.MinValue.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is neither a DateTime nor a string converts the default DateTime, which
            // equals DateTime.MinValue.
            var datetime = new DateTime();
            if (value is DateTime)
            {
                datetime = (DateTime) value;
            }
            else if (value is string)
            {
                // Parse runs outside the try and uses the current culture, so an unparsable string
                // throws to the binding.
                datetime = System.DateTime.Parse((string) value);
            }

            long result;
            try
            {
                result = TimeConversion.DateTimeToLong(datetime);
            }
            catch (Exception)
            {
                // long.MinValue marks a failed conversion and should be checked by consumers.
                result = long.MinValue;
            }

            return result;
        }
    }
}
