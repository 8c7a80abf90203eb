/*
 * Turns a value and its minimum and maximum, bound as three boxed doubles, into a rotation angle
 * in degrees. ConvertBack returns UnsetValue for each target.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SolneDor.Controls.Converters
{
    public class ValueAngleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var value = (double)values[0];
            var minimum = (double)values[1];
            var maximum = (double)values[2];

            return GetAngle(value, maximum, minimum);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
        }

        private static double GetAngle(double value, double maximum, double minimum)
        {
            // Inputs from 135 to 180 snap to 135, and inputs above 180 up to 225 snap to 225,
            // before scaling.
            if (135 <= value && value <= 180)
            {
                value = 135;
            }

            if (180 < value && value <= 225)
            {
                value = 225;
            }

            // The minimum only enters through the range width, not as an offset: value 50 with
            // range 0 to 100 gives 180.
            var angle = value / (maximum - minimum) * 360;
            // 防止 360 度数据导致图标不显示的情况
            if (angle == 360)
            {
                angle = 359.999;
            }

            return angle;
        }
    }
}
