/*
 * Maps a playback speed to one of nineteen jog dial angles spaced fifteen degrees apart, and maps
 * those angles back to speeds, both as static helpers and through the WPF IValueConverter entry
 * points that wrap them. Forward speeds turn the dial clockwise from 0 up to 135, reverse speeds
 * wrap backward from 345 down to 225, and near-zero speeds sit at 0. The conversion is lossy: each
 * speed band snaps to one representative speed, so a speed-to-angle-to-speed round trip returns
 * the band's value rather than the input.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SolneDor.Controls.Converters
{
    /// <summary>
    /// Converter class of jog dial speed value to jog dial grafik (dragdrop item position).
    /// </summary>
    public class JogDialValueToSpeedConverter : IValueConverter
    {
        /// <summary>
        /// Calculates a better visibility jog dial plot.
        /// </summary>
        /// <param name="speedValue">The speed value from the videostream.</param>
        /// <returns>The speed value as angle.</returns>
        public static double Convert(float speedValue)
        {
            // Bands are tested in order from most negative to most positive, each bounded by the
            // previous threshold (exclusive) and the next one (inclusive). Every threshold sits
            // 0.05 above a representative speed, so a representative such as 1.0 or -2.0 falls
            // inside its own band and maps back to itself through ConvertBack. Example: 3.0 fails
            // every test up to the 2.05 to 4.05 band and yields 75. Speeds at or below -30.05 give
            // 225 and speeds above 30.05 give 135; a NaN fails every comparison and falls through
            // to the trailing 0.
            return speedValue <= -30.05
                ? 225
                : speedValue > -30.05 && speedValue <= -15.05
                    ? 240
                    : speedValue > -15.05 && speedValue <= -8.05
                        ? 255
                        : speedValue > -8.05 && speedValue <= -4.05
                            ? 270
                            : speedValue > -4.05 && speedValue <= -2.05
                                ? 285
                                : speedValue > -2.05 && speedValue <= -1.05
                                    ? 300
                                    : speedValue > -1.05 && speedValue <= -0.55
                                        ? 315
                                        : speedValue > -0.55 && speedValue <= -0.15
                                            ? 330
                                            : speedValue > -0.15 && speedValue <= -0.05
                                                ? 345
                                                : speedValue > -0.05f && speedValue <= 0.05f
                                                    ? 0
                                                    : speedValue > 0.05 && speedValue <= 0.15
                                                        ? 15
                                                        : speedValue > 0.15 && speedValue <= 0.55
                                                            ? 30
                                                            : speedValue > 0.55 && speedValue <= 1.05
                                                                ? 45
                                                                : speedValue > 1.05 && speedValue <= 2.05
                                                                    ? 60
                                                                    : speedValue > 2.05 && speedValue <= 4.05
                                                                        ? 75
                                                                        : speedValue > 4.05 && speedValue <= 8.05
                                                                            ? 90
                                                                            : speedValue > 8.05 && speedValue <= 15.05
                                                                                ? 105
                                                                                : speedValue > 15.05 && speedValue <= 30.05
                                                                                    ? 120
                                                                                    : speedValue > 30.05 ? 135 : 0;
        }

        /// <summary>
        /// Changes a jog dial angle back to a speed value.
        /// </summary>
        /// <param name="jogdialvalue">The jog dial angle.</param>
        /// <returns>The speed value, 0 for unknown angles.</returns>
        public static float ConvertBack(double jogdialvalue)
        {
            // Reverses the band table using exact equality on the angle, so only the nineteen
            // angles the forward mapping produces are recognised. Any other value, for example 20
            // or 359.9, returns 0, which is the same result as the genuine 0 angle. Example: 75
            // returns 4, so a speed of 3.0 converted to 75 comes back as 4.
            return jogdialvalue == 225
                    ? -60
                    : jogdialvalue == 240
                        ? -30
                        : jogdialvalue == 255
                            ? -15
                            : jogdialvalue == 270
                                ? -8
                                : jogdialvalue == 285
                                    ? -4
                                    : jogdialvalue == 300
                                        ? -2
                                        : jogdialvalue == 315
                                            ? -1
                                            : jogdialvalue == 330
                                                ? -0.5f
                                                : jogdialvalue == 345
                                                    ? -0.1f
                                                    : jogdialvalue == 0
                                                        ? 0
                                                        : jogdialvalue == 15
                                                            ? 0.1f
                                                            : jogdialvalue == 30
                                                                ? 0.5f
                                                                : jogdialvalue == 45
                                                                    ? 1
                                                                    : jogdialvalue == 60
                                                                        ? 2
                                                                        : jogdialvalue == 75
                                                                            ? 4
                                                                            : jogdialvalue == 90
                                                                                ? 8
                                                                                : jogdialvalue == 105
                                                                                    ? 15
                                                                                    : jogdialvalue == 120
                                                                                        ? 30
                                                                                        : jogdialvalue == 135
                                                                                            ? 60
                                                                                            : 0;
        }

        /// <summary>
        /// Changes speed value to an angle for jog dial grafic.
        /// </summary>
        /// <param name="value">The speed value as float.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Speed value as an angle for jog dial grafic.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null binding value yields UnsetValue, so the binding falls back to its default
            // instead of throwing on the unboxing cast below.
            if (value == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // The unboxing cast needs the boxed value to be exactly a float; a boxed double or int
            // throws InvalidCastException here. The angle is returned boxed as a double.
            return Convert((float) value);
        }

        /// <summary>
        /// Change jog dial value to speed value.
        /// </summary>
        /// <param name="value">The jog dial angle as double.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Speed value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is handled the same way as in the forward direction.
            if (value == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // The boxed value must be exactly a double. Because ConvertBack compares with exact
            // equality, an angle with any fractional drift maps to speed 0.
            return ConvertBack((double) value);
        }
    }
}
