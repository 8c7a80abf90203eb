namespace SolneDor.Base
{
    using System;

    /// <summary>
    ///   This <see langword="class" />  represents a set of extension methods usefull for float and double comparison.
    /// </summary>
    public static class DoubleAndFloatExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Equals <see langword="double" /> with 3 digits precison from the right side of the decimal point 
        /// </summary>
        /// <param name="left">
        /// The left number
        /// </param>
        /// <param name="right">
        /// The right number
        /// </param>
        /// <returns>
        /// <see langword="true" /> if the values are equal, <see langword="false" /> otherwise
        /// </returns>
        public static bool Equals3DigitPrecision(this double left, double right)
        {
            // Strict less-than, so a gap equal to the tolerance counts as unequal. Example: 1.0
            // and 1.0005 are equal, 1.0 and 1.002 are not. NaN on either side always gives false.
            return Math.Abs(left - right) < P3;
        }

        /// <summary>
        /// Equals <see langword="double" /> with 4 digits precison from the right side of the decimal point 
        /// </summary>
        /// <param name="left">
        /// The left number
        /// </param>
        /// <param name="right">
        /// The right number
        /// </param>
        /// <returns>
        /// <see langword="true" /> if the values are equal, <see langword="false" /> otherwise
        /// </returns>
        public static bool Equals4DigitPrecision(this double left, double right)
        {
            // Same rule with a 0.0001 tolerance: 2.0 and 2.00005 are equal, 2.0 and 2.0002 are
            // not.
            return Math.Abs(left - right) < P4;
        }

        /// <summary>
        /// Equals <see langword="float" /> with 3 digits precison from the right side of the decimal point 
        /// </summary>
        /// <param name="left">
        /// The left number
        /// </param>
        /// <param name="right">
        /// The right number
        /// </param>
        /// <returns>
        /// <see langword="true" /> if the values are equal, <see langword="false" /> otherwise
        /// </returns>
        public static bool Equals3DigitPrecision(this float left, float right)
        {
            // The float difference is widened to double before the comparison with P3, so float
            // rounding decides values that lie right at the boundary.
            return Math.Abs(left - right) < P3;
        }

        /// <summary>
        /// Checks if the <see cref="double" /> is zero, with a tolerance of 1e-17
        /// </summary>
        /// <param name="number">
        /// The double
        /// </param>
        /// <returns>
        /// <see langword="true" /> if <see cref="double" /> is zero, <see langword="false" /> otherwise
        /// </returns>
        public static bool IsZero(this double number)
        {
            // NaN is never zero here, because every comparison with NaN is false.
            return Math.Abs(number) < 1e-17;
        }

        /// <summary>
        /// Equals <see langword="float" /> with 4 digits precison from the right side of the decimal point 
        /// </summary>
        /// <param name="left">
        /// The left number
        /// </param>
        /// <param name="right">
        /// The right number
        /// </param>
        /// <returns>
        /// <see langword="true" /> if the values are equal, <see langword="false" /> otherwise
        /// </returns>
        public static bool Equals4DigitPrecision(this float left, float right)
        {
            return Math.Abs(left - right) < P4;
        }

        /// <summary>
        /// Checks if the <see cref="float" /> is zero, with a tolerance of 1e-11
        /// </summary>
        /// <param name="number">
        /// The float
        /// </param>
        /// <returns>
        /// <see langword="true" /> if <see cref="float" /> is zero, <see langword="false" /> otherwise
        /// </returns>
        public static bool IsZero(this float number)
        {
            // This float overload uses its own tolerance of 1e-11f, not the double one.
            return Math.Abs(number) < 1e-11f;
        }
        #endregion

        /// <summary>
        /// Tolerances shared by the float and double overloads.
        /// </summary>
        private const double P3 = 0.001;
        private const double P4 = 0.0001;
    }
}
