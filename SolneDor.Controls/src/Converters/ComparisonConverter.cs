using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SolneDor.Base;

namespace SolneDor.Controls.Converters
{
    /// <summary>
    /// Converter to check if a source value i.e. greater than parameter.
    /// </summary>
    public class ComparisonConverter : IValueConverter
    {
        /// <summary>
        /// Debug logger.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ComparisonConverter));

        /// <summary>
        /// Converter function of value.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Comparison clause like &lt; 10.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Converted value if matching true or false, <see cref="DependencyProperty.UnsetValue" /> while error.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only int and long sources are compared; any other type, including double or a boxed
            // short, falls through to UnsetValue.
            if (value is int || value is long)
            {
                long lvalue = value is int ? (int) value : (long) value;
                // The clause must be exactly an operator, a single space and an integer, such as
                // "<= 10"; extra spaces make more than two parts and are rejected.
                var clause = parameter as string;

                if (clause != null)
                {
                    var parts = clause.Split(' ');

                    if (parts.Length == 2)
                    {
                        var sign = parts[0];
                        long x;
                        // The number is parsed with the current culture; a decimal such as "2.5"
                        // fails and falls through to UnsetValue.
                        if (long.TryParse(parts[1], out x))
                        {
                            // "=" and "==" both mean equality, and "!=" and "<>" both mean
                            // inequality; an unknown operator ends in the warning below.
                            switch (sign)
                            {
                                case "<":
                                    return lvalue < x;
                                case "<=":
                                    return lvalue <= x;
                                case ">":
                                    return lvalue > x;
                                case ">=":
                                    return lvalue >= x;
                                case "=":
                                case "==":
                                    return lvalue == x;
                                case "!=":
                                case "<>":
                                    return lvalue != x;
                            }
                        }
                    }
                }
            }

            // Every rejected input is logged before returning UnsetValue, so a binding that is
            // often invalid will log on every evaluation.
            Log.Warn(
                nameof(Convert),
                "Invalid input, returning DependencyProperty.UnsetValue: value = " + value + ", parameter " +
                parameter);

            return DependencyProperty.UnsetValue;
        }


        /// <summary>
        /// Method not supported returns unset value.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Comparison clause like &lt; 10.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Returns <see cref="DependencyProperty.UnsetValue" />.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Log.Warn(nameof(ConvertBack), "Method not supported, returning DependencyProperty.UnsetValue");
            return DependencyProperty.UnsetValue;
        }
    }
}
