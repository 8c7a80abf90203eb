/*
 * One-way converter that divides a numeric binding value by an integer parameter. ConvertBack only
 * logs a warning and returns UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SolneDor.Controls.Converters
{
    public class CalcConverter : IValueConverter
    {
        private static readonly Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(CalcConverter));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && parameter != null)
            {
                // Trailing '*' characters and spaces are trimmed so star-sized text parses: "300*"
                // with parameter "3" gives the decimal 100.
                bool dValueParsed = decimal.TryParse(value.ToString().TrimEnd(new char[] {'*', ' '}), out decimal dValue);
                bool iValueParsed = int.TryParse(parameter.ToString(), out int iValue);

                if (dValueParsed && iValueParsed)
                {
                    return (dValue / (decimal) iValue);
                }
            }
            // A null value or parameter, or either one failing to parse, is logged as a warning
            // and gives UnsetValue, so the binding falls back.
            Log.Warn("ConvertBack", string.Format("Cannot convert: value = {0}, parameter = {1} ", value, parameter));
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Log.Warn("ConvertBack", "Method not supported, returning DependencyProperty.UnsetValue");
            return DependencyProperty.UnsetValue;
        }
    }
}
