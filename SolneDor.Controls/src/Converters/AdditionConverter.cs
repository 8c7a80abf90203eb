/*
 * Two WPF value converters: one adds a numeric binding parameter to a double and subtracts it
 * again on the way back, and the other turns a hex colour string into a SolidColorBrush. Input
 * they cannot handle gives DependencyProperty.UnsetValue or a brush with the default colour, not a
 * value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SolneDor.Controls.Converters
{
    public class AdditionConverter : IValueConverter
    {
        /// <summary>
        /// Only a boxed double is handled. The parameter is formatted to text and then parsed, so
        /// both 3 and "3" work. Example: value 10.0 with parameter "3" gives 13.0, while an int
        /// value or a parameter that does not parse falls through to UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is double)
                {
                    var val = (double)value;

                    if (double.TryParse(string.Format("{0}",parameter), out double added))
                    {
                        return val + added;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Reverses Convert with the same parameter parsing, so 13.0 with parameter "3" gives 10.0
        /// again.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is double)
                {
                    var val = (double)value;

                    if (double.TryParse(string.Format("{0}", parameter), out double added))
                    {
                        return val - added;
                    }
                }
            }
            catch (Exception)
            { 
                // ignored
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }
    }

    public class HexColorToSolidColorBrush : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or empty input gives a brush with the default colour instead of throwing.
            if (value == null || string.IsNullOrEmpty(value.ToString())) return new System.Windows.Media.SolidColorBrush();


            var sValue = value.ToString();
            // Strip one leading '#' so that "#FF8000" and "FF8000" parse alike.
            if (sValue.StartsWith("#")) sValue = sValue.Remove(0, 1);

            if (sValue.Length == 8)
            {
                var a = System.Convert.ToByte(sValue.Substring(2, 2), 16);
                var r = System.Convert.ToByte(sValue.Substring(4, 2), 16);
                var g = System.Convert.ToByte(sValue.Substring(6, 2), 16);
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(a, r, g));
            }if (sValue.Length == 6)
            {
                // Six digits are read as RR, GG and BB pairs: "FF8000" gives red 255, green 128
                // and blue 0. Convert.ToByte throws FormatException on a non-hex digit, and
                // nothing here catches it.
                var r = System.Convert.ToByte(sValue.Substring(0, 2), 16);
                var g = System.Convert.ToByte(sValue.Substring(2, 2), 16);
                var b = System.Convert.ToByte(sValue.Substring(4, 2), 16);
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(r, g, b));
            }

            // Any other length, such as three-digit shorthand, gives the default brush.
            return new System.Windows.Media.SolidColorBrush();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting a brush back to text is not supported.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
