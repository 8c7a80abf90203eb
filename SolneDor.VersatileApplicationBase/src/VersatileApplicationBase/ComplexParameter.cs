namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Class which contains a number and a value
    /// </summary>
    public class ComplexParameter
    {
        /// <summary>
        /// Value, meaning depends on context
        /// </summary>
        public double Value;
        /// <summary>
        /// Number, meaning depends on context
        /// </summary>
        public int Number = -1;

        /// <summary>
        /// Constructor of the class ComplexParameter.
        /// </summary>
        /// <param name="n">Number, meaning depends on context</param>
        /// <param name="v">Value, meaning depends on context</param>
        public ComplexParameter(int n, double v)
        {
            // Number starts at -1 by field initializer, but every construction path assigns it, so
            // -1 is only seen if a subclass or reflection bypasses this constructor.
            Number = n;
            Value = v;
        }
    }
}
