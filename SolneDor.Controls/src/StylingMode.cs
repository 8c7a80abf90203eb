namespace SolneDor.Controls
{
    /// <summary>
    /// The client's colour scheme (stored in the client configuration as 0, 1, 2).
    /// </summary>
    public enum StylingMode
    {
        Day,
        Night,
        OEM,
        // Names the report and alarm lists use for the light (day) scheme.
        LIGHT = Day,
        White = Day
    }
}
