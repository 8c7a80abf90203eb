namespace SolneDor.Controls
{
    using System.Windows.Media;

    /// <summary>
    /// Extension method holder for the Color struct
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// Checks if the two provided colors EqualsRgbWithoutA
        /// </summary>
        /// <param name="colorA">First Color</param>
        /// <param name="colorB">Second Color</param>
        /// <returns>Returns true if they are identical except for the Alpha channel.</returns>
        public static bool EqualsRgbWithoutA(this Color colorA, Color colorB)
        {
            // Alpha is ignored, so a half-transparent red equals an opaque red.
            return colorA.R == colorB.R && colorA.G == colorB.G && colorA.B == colorB.B;
        }

        /// <summary>
        /// Checks if the two provided colors are identical.
        /// </summary>
        /// <param name="colorA">First Color</param>
        /// <param name="colorB">Second Color</param>
        /// <returns>Returns true if they are identical.</returns>
        public static bool EqualsArgb(this Color colorA, Color colorB)
        {
            return colorA.A == colorB.A && colorA.R == colorB.R && colorA.G == colorB.G && colorA.B == colorB.B;
        }
    }
}
