namespace Lanratra.Media.Contract.Enums
{
    /// <summary>
    /// Where to fetch the next frame from.
    /// </summary>
    public enum ExportGotoMode
    {
        /// <summary>
        /// Direction for RequestArchiveFrame relative to the given timestamp.
        /// </summary>
        Next = 0,
        Previous = 1,
        Nearest = 2,
        ExactMatch = 3
    }
}
