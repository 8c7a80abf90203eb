/*
 * Converts between a bit count and kilobits for display, and maps two reserved negative codes to
 * localised text in both directions. Convert divides by 1024 and ConvertBack multiplies by 1024,
 * so a value not divisible by 1024 loses its remainder on a round trip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace SolneDor.Controls.Converters
{
    public class BitToKilobitConverter:IValueConverter
    {
        private static readonly Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(BitToKilobitConverter));
        /// <summary>
        /// Reserved codes are checked before any arithmetic, and ConvertBack looks them up by their
        /// text.
        /// </summary>
        private static Dictionary<long, string> SpecialBitValues = new Dictionary<long, string>
        {
            {-1, TextResources.Resource1.General_Invalid},
            {-2, TextResources.Resource1.General_Variable} 
        };
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return 0;
            }
            try
            {
                var intValue = System.Convert.ToInt64(value);
                if (SpecialBitValues.ContainsKey(intValue))
                {
                    return SpecialBitValues[intValue];
                }
                // Integer division truncates, so 2047 gives 1.
                return intValue / 1024;
            }
            catch (System.FormatException e)
            {
                Log.Error("Convert",e.Message);
                // A parse failure is logged and rethrown. Other failures, such as an overflowing
                // value, are logged and leave the target unchanged.
                throw;
            }
            catch (System.Exception e)
            {
                Log.Error("Convert", "Error while trying to convert: " + e.Message);
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return 0;
            }
            if (SpecialBitValues.ContainsValue(value.ToString()))
            {
                // Text equal to a reserved label turns back into its code, so the invalid label
                // gives -1, returned as an int.
                return (int)SpecialBitValues.First(x => x.Value == value.ToString()).Key;
            }

            try
            {
                // Example: "3" gives 3072.
                return System.Convert.ToInt64(value)*1024;
            }
            catch (System.Exception e)
            {
                Log.Error("ConvertBack", "Error while trying to convert back: " + e.Message);
                return Binding.DoNothing;
            }
        }
    }
}
