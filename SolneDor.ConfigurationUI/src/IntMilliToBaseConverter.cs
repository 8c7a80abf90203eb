/*
 * Converts a bound int of milliseconds to seconds for display and parses edited seconds back into
 * milliseconds. On any exception it returns Binding.DoNothing, so the bound value stays unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    ///<summary>
    /// Converts the integer value to millis
    ///</summary>
    public class IntMilliToBaseConverter : IValueConverter
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(IntMilliToBaseConverter));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Casting a boxed value that is not an int throws and falls to the catch. For
                // example, 1500 gives 1.5, and with the "nodecimal" parameter it gives 1 because
                // the cast truncates.
                var val = (int)value;
                var retValDouble = val / 1000.0;
                var param = parameter as string;

                if (param != null &&
                    param.Trim().ToLower() == "nodecimal")
                {
                    return (int)retValDouble;
                }

                return retValDouble;
            }
            catch (Exception ex)
            {
                Log.Error("Convert", "Error while trying to convert back: " + ex.Message);
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Parses with the thread's current culture rather than the culture argument. For
                // example, "2.5" gives 2500.
                var val = double.Parse(value.ToString());

                val *= 1000;

                // Rounds to the nearest millisecond, and values past the int range throw.
                return checked((int)Math.Round(val));

            }
            catch (Exception ex)
            {
                Log.Error("ConvertBack", "Error while trying to convert back: " + ex.Message);
                return Binding.DoNothing;
            }
        }
    }
}
