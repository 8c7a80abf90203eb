namespace SolneDor.DataAccess
{
    /// <summary>
    /// Represents the export result
    /// </summary>
    public enum ExportResult
    {
        /// <summary>
        /// No error happened
        /// </summary>
        NoError = 0,

        /// <summary>
        /// An error happened and not other error is available
        /// </summary>
        ErrorUnknown
    };
}
