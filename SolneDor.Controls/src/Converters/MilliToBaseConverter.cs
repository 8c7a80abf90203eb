/*
 * Scales values by 1000 in both directions. Convert divides an integer into a double, and
 * ConvertBack multiplies a double back up and truncates it to int or long. The converter parameter
 * "int" (any case, surrounding spaces ignored) selects int, and anything else selects long. Any
 * exception is logged and yields Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using SolneDor.Base;

namespace SolneDor.Controls.Converters
{
    public class MilliToBaseConverter : IValueConverter
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MilliToBaseConverter));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            try
            {
                var parm = parameter as string;
                if (parm != null && (parm.Trim().ToLower() == "int"))
                {
                    // Unboxing needs the exact boxed type, so a boxed long with parameter "int",
                    // or a boxed int without it, throws InvalidCastException and ends in the
                    // catch. For a matching type, 2500 becomes 2.5.
                    return (int)value / 1000.0;    
                }
                else
                {
                    return (long)value / 1000.0;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Convert", "Error while trying to convert back: " + ex.Message);
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            try
            {
                var parm = parameter as string;
                // For example, "1.5" parses to 1500.0 and is then cast to 1500, and the cast
                // truncates toward zero.
                var convertVal = double.Parse(value.ToString()) * 1000;

                if (parm != null && (parm.Trim().ToLower() == "int"))
                {
                    return (int)convertVal;
                }
                else
                {
                    return (long)convertVal;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ConvertBack", "Error while trying to convert back: " + ex.Message);
                return Binding.DoNothing;
            }
        }
    }
}
