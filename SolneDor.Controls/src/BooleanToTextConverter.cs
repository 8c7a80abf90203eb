/*
 * Turns a boolean into the localized Yes or No text for WPF bindings and parses that text back.
 * Only a boxed true yields Yes; null, non-boolean values and false all yield No. On the way back,
 * only a string equal to the Yes text, ignoring case under the current culture, becomes true;
 * anything else, including empty, whitespace or non-string input, becomes false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    // use this converter if you want to bind a bool dependency to a text, e.g. Yes/No 
    [ValueConversion(typeof(bool), typeof(String))]
    public class BooleanToTextConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                return Resource1.No;
            }

            if (!(value is bool))
            {
                return Resource1.No;
            }

            if ((bool) value)
            {
                return Resource1.Yes;
            }

            return Resource1.No;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string val = value as string;
            if (String.IsNullOrWhiteSpace(val))
            {
                return false;
            }

            if (val.Equals(Resource1.Yes, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
