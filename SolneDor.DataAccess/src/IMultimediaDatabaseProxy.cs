using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Interface for multimediadatmanr proxies
    /// </summary>
    public interface IMultimediaDatabaseProxy : IProxy
    {
        /// <summary>
        /// Gets the server host address
        /// </summary>
        string Host { get; }
        /// <summary>
        /// Gets the server host port
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Event for connection state change
        /// </summary>
        event Action<ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// Gets all automatic export errors from the server
        /// </summary>
        /// <returns>returns the result containng a list of exporterrors</returns>
        MethodResult<List<AutomaticExportError>> GetAutomaticExportErrors(VmsTimeout timeout);

        /// <summary>
        /// Retries an automatic export error
        /// </summary>
        /// <param name="automaticexporterror">the exporterror to retry</param>
        /// <returns>returns the error or if succeeded an ok error</returns>
        Error RetryAutomaticExportError(AutomaticExportError automaticexporterror, VmsTimeout timeout);

        /// <summary>
        /// Discards an automatic export error
        /// </summary>
        /// <param name="automaticexporterror">the exporterror to discard</param>
        /// <returns>returns the error or if succeeded an ok error</returns>
        Error DiscardAutomaticExportError(AutomaticExportError automaticexporterror, VmsTimeout timeout);

        /// <summary>
        /// Starts a manual export.
        /// </summary>
        /// <returns>returns the result containing the sequence and the additional field</returns>
        MethodResult<Tuple<long, string>> ManualExportStart(
            long id,
            bool standard,
            bool alarm,
            long start,
            long end,
            string password,
            string basePath,
            string subPath,
            long export,
            long maximumsize,
            byte[] additionalData,
            VmsTimeout timeout);

        /// <summary>
        /// Starts a manual export.
        /// </summary>
        /// <returns>returns the result containing the sequence and the additional field</returns>
        MethodResult<Tuple<long, string>> ManualExportStart(
            long id,
            string basePath,
            string subPath,
            byte[] additionalData,
            ManualExportInfo manualExportInfo,
            VmsTimeout timeout);

        /// <summary>
        /// Gets the status of manual exports
        /// </summary>
        /// <returns>Returns the ids that are created or confirmed</returns>
        MethodResult<Tuple<bool, long, long>> ManualExportStatus(VmsTimeout timeout);

        /// <summary>
        /// Downloads an export from the server and copies it to the local path
        /// </summary>
        /// <param name="sequenceID">Sequence ID of the export to download.</param>
        /// <remarks>
        /// Calls can take a couple of hours to finish.
        /// </remarks>
        MethodResult<ExportInfo> ManualExportDownload(string localBasePath, string localFullPath, long sequenceID,
            int bandwidthLimit, VmsTimeout timeout);

        /// <summary>
        /// Gets the Progress of the currently running ExportDownload in Percent
        /// </summary>
        MethodResult<long> ManualExportDownloadStatus();

        /// <summary>
        /// Cancels the currently running ManualExportPreperation
        /// </summary>
        Error ManualExportPreparationCancel(VmsTimeout timeout);

        /// <summary>
        /// Cancels the currently running ManualExportDownload
        /// </summary>
        Error ManualExportDownloadCancel(long sequence, VmsTimeout timeout);

        /// <summary>
        /// Returns a list of informations about selected metadir. File name must be "archivevideosources.list".
        /// </summary>
        /// <param name="path">Full path to metadir</param>
        /// <param name="pass">Password to check that exports are from the same solnedor environment</param>
        /// <returns>List of <see cref="ArchiveVideoSourceInfo"/>. </returns>
        MethodResult<List<ArchiveVideoSourceInfo>> GetImportInfo(string path, string pass, VmsTimeout timeout);

        /// <summary>
        /// Returns an list of paths to exports to import from selected folder.
        /// </summary>
        /// <param name="path">Full path to selected folder</param>
        /// <returns>List of strings containing file paths</returns>
        MethodResult<List<string>> GetImportPaths(string path, VmsTimeout timeout);

        /// <summary>
        /// Check a directory on the VMS server for permissions.
        /// </summary>
        /// <param name="path">Full path to metadir</param>
        /// <returns>MethodResult with error code.</returns>
        MethodResult<long> CheckDirectory(string path, VmsTimeout timeout);
    }
}
