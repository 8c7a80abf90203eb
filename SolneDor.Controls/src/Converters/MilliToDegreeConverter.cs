/*
 * Shows an integer milli-unit value as whole degrees with a degree sign, and parses such text back
 * into milli-units. Empty or non-integer input shows "0°", and negative input shows the undefined
 * caption.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using SolneDor.TextResources;

namespace SolneDor.Controls.Converters
{
    public class MilliToDegreeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            const string defaultDegree = "0°";
            var strPanAngularVelocity = value == null ? null : value.ToString();
            if (string.IsNullOrEmpty(strPanAngularVelocity))
            {
                return defaultDegree;
            }
            if (!int.TryParse(strPanAngularVelocity, out int angularVelocity))
            {
                return defaultDegree;
            }
            if (angularVelocity < 0)
            {
                return Resource1.Configuration_Undefined;
            }
            else
            {
                // Integer division truncates, so 12345 displays as "12°" and the fraction is lost.
                return $"{angularVelocity / 1000}°";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Trim removes degree signs only at the ends, so "12°" gives 12000. Text that still
            // fails to parse returns UnsetValue.
            if (int.TryParse(value?.ToString().Trim('°'), out var milliDegree))
            {
                return milliDegree * 1000;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
