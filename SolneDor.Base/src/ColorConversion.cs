using System.Drawing;
using System.Windows.Media;

namespace SolneDor.Base
{
    public static class ColorConversion
    {
        /// <summary>
        /// Converts a color constant to an integer.
        /// </summary>
        /// <param name="color">Is a color constant like Color.DarkBlue.</param>
        /// <returns>The argb of the given color.</returns>
        public static int ColorToArgb(System.Windows.Media.Color color)
        {
            // Packs the channels as 0xAARRGGBB; alpha 255 or above makes the result negative.
            return color.A << 24
                   | color.R << 16
                   | color.G << 8
                   | color.B;
        }

        /// <summary>
        /// Converts a color value(argb) to byte-values.
        /// </summary>
        /// <param name="argb">Is the color value, which should be converted to his r g b value.</param>
        /// <returns></returns>
        public static System.Windows.Media.Color ArgbToColor(int argb)
        {
            // Each channel is taken from the low byte after shifting, the reverse of ColorToArgb.
            return System.Windows.Media.Color.FromArgb((byte)(argb >> 24),(byte)(argb >> 16),(byte)(argb >> 8),(byte) argb);
        }
    }
}
