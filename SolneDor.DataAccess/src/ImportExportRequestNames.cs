namespace SolneDor.DataAccess
{
    /// <summary>
    /// Request names to interact with the back up server component.
    /// </summary>
    internal static class ImportExportRequestNames
    {
        /// <summary>
        /// Request name to get failed backups.
        /// </summary>
        internal const string GET_AUTOMATIC_EXPORT_ERRORS = @"GetFailedBackups";

        /// <summary>
        /// Request name to retry a failed backup request.
        /// </summary>
        internal const string RETRY_AUTOMATIC_EXPORT_ERROR = @"RetryBackup";

        /// <summary>
        /// Request name to discard a failed backup request.
        /// </summary>
        internal const string DISCARD_AUTOMATIC_EXPORT_ERROR = @"DiscardFailedBackup";

        /// <summary>
        /// Request name to start a manual export.
        /// </summary>
        internal const string MANUAL_EXPORT_START = @"StartExport";

        /// <summary>
        /// Request name to get the status of a manual export.
        /// </summary>
        internal const string MANUAL_EXPORT_STATUS = @"GetStatusExport";

        /// <summary>
        /// Request name to start the download of an export.
        /// </summary>
        internal const string MANUAL_EXPORT_DOWNLOAD = @"StartExportDownload";

        /// <summary>
        /// Request name to cancel a manual export which is currently prepared.
        /// </summary>
        internal const string MANUAL_EXPORT_PREPARATION_CANCEL = @"CancelExport";

        /// <summary>
        /// Request name to cancel the download of a manual export.
        /// </summary>
        internal const string MANUAL_EXPORT_DOWNLOAD_CANCEL = @"CancelExportDownload";

        /// <summary>
        /// Request to get requirements to start an export, for example free space on the backup server.
        /// </summary>
        internal const string GET_DATABASE_INFO = @"GetDatabaseInfo";

        /// <summary>
        /// Request name to get import information.
        /// </summary>
        internal const string GET_IMPORT_INFO = @"GetImportInfo";

        /// <summary>
        /// Request name to get import paths in specific target directories.
        /// </summary>
        internal const string GET_IMPORT_PATHS = @"GetImportPaths";

        /// <summary>
        /// Request name to check a directory.
        /// </summary>
        internal const string CHECK_DIRECTORY = @"CheckTemporaryDirectory";
    }
}
