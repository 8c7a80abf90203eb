/*
 * Converts between boxed int values and their string form for WPF bindings. When the input or
 * target type does not match, it logs and returns Binding.DoNothing so the bound property keeps
 * its current value.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

using SolneDor.Base;

namespace SolneDor.Controls.Converters
{
    public class IntToStringConverter : IValueConverter
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(string) && value is int)
            {
                return value.ToString();
            }

            Log.Error("IntToStringConverter.Convert", string.Format("unable to convert the value {0} to a string", value));

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a string going to an int target is parsed. Text that fails int.TryParse, such
            // as "12a", returns DoNothing without logging.
            if (targetType == typeof(int) && value != null && value is string)
            {
                int result;
                if (int.TryParse(value as string, out result))
                {
                    return result;
                }

                return Binding.DoNothing;
            }

            Log.Error("IntToStringConverter.ConvertBack", string.Format("unable to convert the value {0} to a string", value));

            return Binding.DoNothing;
        }
    }
}
