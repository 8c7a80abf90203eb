using System;
using System.Globalization;
using System.Windows.Data;
using SolneDor.Base;

namespace SolneDor.Controls.Converters
{
    /// <summary>
    /// Used to convert value to specify scaling of view.
    /// </summary>
    public class ScalerConverter : IValueConverter
    {
        /// <summary>
        /// Debug logger.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ScalerConverter));

        /// <summary>
        /// Converts defined value from view.
        /// </summary>
        /// <param name="value">Value to scale.</param>
        /// <param name="targetType">Target Type.</param>
        /// <param name="parameter">Scale divisor.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Specifies scaled coordinate.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            const string methodName = nameof(Convert);
            try
            {
                // A null value or parameter becomes 0.0, so a missing parameter yields division by
                // zero. Example: value 300 with parameter "2" gives 150.
                var x = System.Convert.ToDouble(value);
                var scale = System.Convert.ToDouble(parameter);
                return x / scale;
            }
            catch (FormatException e)
            {
                Log.Error(methodName, e.Message);
                // Each failure is logged and rethrown, so the binding sees the exception instead
                // of a fallback value.
                throw;
            }
            catch (InvalidCastException e)
            {
                Log.Error(methodName, e.Message);
                throw;
            }
            catch (Exception e)
            {
                Log.Error(nameof(Convert), "Error while trying to convert back: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Nothing, throws exception.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding on this converter fails when writing back.
            throw new NotSupportedException("ConvertBack is not supported from ScalerConverter");
        }
    }
}
