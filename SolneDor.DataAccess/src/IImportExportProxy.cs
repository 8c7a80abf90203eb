/*
 * Proxy contract for exports and imports against one host and port. It lists, retries and discards
 * automatic export errors. It starts, monitors, downloads and cancels manual exports. It also
 * inspects import paths and directories, and it raises ConnectionStateChanged.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface IImportExportProxy : IProxy
    {
		#region Properties
		
		string Host { get; }

        int Port { get; }

		#endregion
		
		#region Events

        event Action<ConnectionState> ConnectionStateChanged;

        #endregion

        #region Automatic Export

        MethodResult<List<AutomaticExportError>> GetAutomaticExportErrors(VmsTimeout timeout);

        Error RetryAutomaticExportError(AutomaticExportError automaticExportError, VmsTimeout timeout);

        Error DiscardAutomaticExportError(AutomaticExportError automaticExportError, VmsTimeout timeout);

        #endregion

        #region Manual Export

        /// <summary>
        /// One ManualExportStart form spells out every option, and the other takes a
        /// ManualExportInfo instead. Both return a long paired with a string.
        /// </summary>
        MethodResult<Tuple<long, string>> ManualExportStart(long id, bool standard, bool alarm, long start, long end, string password, string basePath, string subPath, long serverSideExportTimestamp, long maximumSize, byte[] additionalData, VmsTimeout timeout);

        MethodResult<Tuple<long, string>> ManualExportStart(long id, string basePath, string subPath, byte[] additionalData, ManualExportInfo manualExportInfo, VmsTimeout timeout);

        MethodResult<Tuple<bool, long, long>> ManualExportStatus(VmsTimeout timeout);

        MethodResult<ExportInfo> ManualExportDownload(string localBasePath, string localFullPath, long sequenceID, int bandwidthLimit, VmsTimeout timeout);

        /// <summary>
        /// Unlike the other calls, ManualExportDownloadStatus takes no timeout.
        /// </summary>
        MethodResult<long> ManualExportDownloadStatus();

        Error ManualExportPreparationCancel(VmsTimeout timeout);

        /// <summary>
        /// Cancelling a download needs a sequence number, a long like the sequenceID given to
        /// ManualExportDownload. Cancelling preparation needs none.
        /// </summary>
        Error ManualExportDownloadCancel(long sequence, VmsTimeout timeout);

        #endregion

        #region Import

        MethodResult<List<ArchiveVideoSourceInfo>> GetImportInfo(string path, string pass, VmsTimeout timeout);

        /// <summary>
        /// GetImportPaths also takes the server Version, placed after the timeout.
        /// </summary>
        MethodResult<List<string>> GetImportPaths(string path, VmsTimeout timeout, Version serverVersion);

        MethodResult<long> CheckDirectory(string path, VmsTimeout timeout);

        #endregion Import
    }
}
