/*
 * A WPF multi-binding converter that returns Visible when any bound enum value equals the member
 * named by the string parameter, and Collapsed otherwise. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SolneDor.ConfigurationUI
{
    public class EnumCollectionToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility rt = Visibility.Collapsed;
            string conv = parameter as string;

            if (parameter != null)
            {
                foreach (object value in values)
                {
                    // Non-enum and undefined values are skipped. The parameter is parsed against
                    // each value's own enum type, so parameter "B" with values [X.A, X.B] gives
                    // Visible.
                    if(value is Enum && Enum.IsDefined(value.GetType(), value) && Enum.Parse(value.GetType(), conv).Equals(value))
                    {
                        rt = Visibility.Visible;
                    }
                }
            }

            return rt;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
