/*
 * A one-way WPF value converter that divides the bound value by the converter parameter, with both
 * converted to double. Conversion failures are logged under the name "Convert" and then rethrown,
 * so the binding sees the original exception. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using SolneDor.Base;
using SolneDor.TextResources;
using System.Globalization;

namespace SolneDor.Controls
{
    public class ScalerConverter : IValueConverter
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(typeof (ScalerConverter));

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            const string language = "Convert";

            try
            {
                // Example: value 200 and parameter "4" give 50.0. A null parameter converts to 0,
                // and double division by zero does not throw, so the result becomes Infinity, or
                // NaN when the value is also 0.
                double returnValue = System.Convert.ToDouble(value);

                return returnValue/System.Convert.ToDouble(parameter);
            }
            catch (FormatException fEx)
            {
                Log.Error(language, fEx.Message);
                // A bare throw rethrows after logging and keeps the original stack trace.
                throw;
            }
            catch (InvalidCastException icEx)
            {
                Log.Error(language, icEx.Message);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("Convert", "Error while trying to convert back: " + ex.Message);
                throw;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Bindings using this converter must be one-way, because converting back always
            // throws.
            throw new NotSupportedException("ConvertBack is not supported from ScalerConverter");
        }

        #endregion
    }
}
