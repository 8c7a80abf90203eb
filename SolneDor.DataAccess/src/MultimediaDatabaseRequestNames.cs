/*
 * Maps each multimedia database operation to the string used as its request name. The constant
 * names and their string values differ, so searching for a request by the text it carries must use
 * the value, not the constant name.
 */
namespace SolneDor.DataAccess
{
    /// <summary>
    /// Contains request names like <see cref="GET_AUTOMATIC_EXPORT_ERRORS"/> to identify the calls of the multimediadatamanager
    /// </summary>
    static class MultimediaDatabaseRequestNames
    {
        internal const string GET_AUTOMATIC_EXPORT_ERRORS = "GetFailedBackups";
        internal const string RETRY_AUTOMATIC_EXPORT_ERROR = "RetryBackup";
        internal const string DISCARD_AUTOMATIC_EXPORT_ERROR = "DiscardFailedBackup";
        internal const string MANUAL_EXPORT_START = "StartExport";
        internal const string MANUAL_EXPORT_STATUS = "GetStatusExport";
        internal const string MANUAL_EXPORT_DOWNLOAD = "StartExportDownload";
        internal const string MANUAL_EXPORT_PREPARATION_CANCEL = "CancelExport";
        internal const string MANUAL_EXPORT_DOWNLOAD_CANCEL = "CancelExportDownload";
        internal const string GET_DATABASE_INFO = "GetDatabaseInfo";
        internal const string GET_IMPORT_INFO = "GetImportInfo";
        internal const string GET_IMPORT_PATHS = "GetImportPaths";
        /// <summary>
        /// The value names a temporary directory check, so the string differs from the
        /// CheckDirectory name used by the proxy interface.
        /// </summary>
        internal const string CHECK_DIRECTORY = "CheckTemporaryDirectory";
    }
}
