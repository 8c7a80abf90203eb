using System;
using System.Globalization;
using System.Windows.Data;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Converter for millisec -> sec
    /// </summary>
    [ValueConversion(typeof(System.Int32), typeof(System.Double))]
    [ValueConversion(typeof(System.Int64), typeof(System.Double))]
    public class MilliToBaseConverter : IValueConverter
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger((typeof(MilliToBaseConverter)));
               
        /// <summary>
        /// Converts millisec to sec
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Target type to convert</param>
        /// <param name="parameter">Parameter for conversion</param>
        /// <param name="culture">Language information</param>
        /// <returns>Converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var isInt = parameter as string;

                // The parameter "int" (case and surrounding spaces ignored) selects Int32 input;
                // any other parameter, including none, expects Int64, so a mismatched binding
                // fails the unboxing cast.
                if ((isInt != null) && (isInt.Trim().ToLower() == "int"))
                {
                    var i = (System.Int32)value;
                    // Dividing by 1000.0 keeps the fraction, e.g. 1500 ms gives 1.5 s rather than
                    // 1.
                    var d = i / 1000.0;
                    return d;
                }
                else
                {
                    var i = (System.Int64)value;
                    var d = i / 1000.0;
                    return d;    
                }                
            }
            catch (Exception ex)
            {
                // A failed cast or null value returns Binding.DoNothing, so the target keeps its
                // previous value instead of showing an error.
                Log.Error("Convert", "Error while trying to convert back: " + ex.Message);
                return Binding.DoNothing;
            }
        }

        /// <summary>
        /// Converts sec to millisec
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Target type to convert</param>
        /// <param name="parameter">Parameter for conversion</param>
        /// <param name="culture">Language information</param>
        /// <returns>Converted value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var isInt = parameter as string;

                // Parsing uses the current thread culture, not the culture argument, so decimal
                // separators follow the machine settings.
                var d = double.Parse(value.ToString());
                d *= 1000.0;

                if ((isInt != null) && (isInt.Trim().ToLower() == "int"))
                {
                    // Rounds to the nearest millisecond, and values past the range throw.
                    var i = checked((System.Int32) Math.Round(d));
                    return i;
                }
                else                
                {
                    var i = checked((System.Int64) Math.Round(d));
                    return i;
                }
            }
            catch (Exception ex)
            {
                // Unparsable input returns Binding.DoNothing, which leaves the source property
                // unchanged.
                Log.Error("ConvertBack", "Error while trying to convert back: " + ex.Message);
                return Binding.DoNothing;
            }
        }
    }
}
