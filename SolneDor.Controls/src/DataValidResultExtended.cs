namespace SolneDor.Controls
{
    /// <summary>
    /// A plausibility warning of a configuration page that brings its own title for the question the layer asks
    /// before saving.
    /// </summary>
    public class DataValidResultExtended : DataValidResult
    {
        public DataValidResultExtended(bool isValid, string message, string title)
            : base(isValid, message, title)
        {
        }
    }
}
