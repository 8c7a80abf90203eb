/*
 * Converts a bound integer bit count into kilobits (divided by 1024) for display and turns edited
 * input back into bits (multiplied by 1024); any failure is logged and the binding update is
 * skipped.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    public class BitToKilobitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                int val = (int)value;
                // Integer division truncates, so 1500 bits shows as 1.
                return val / 1024;
            }
            catch (Exception e)
            {
                Log.Error("Convert", "Error while trying to convert back: " + e.Message);
                // Binding.DoNothing leaves the target value unchanged.
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Parsed as a double and then cast to int, so "2.7" becomes 2 and returns 2048.
                int val = (int)Double.Parse(value.ToString());
                return val * 1024;
            }
            catch (Exception e)
            {
                Log.Error("ConvertBack", "Error while trying to convert back: " + e.Message);
                return Binding.DoNothing;
            }
            
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(BitToKilobitConverter));
    }
}
