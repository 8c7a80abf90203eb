using System;
using System.Collections.Generic;
using SolneDor.Base;


namespace SolneDor.DataAccess
{
    /// <summary>
    /// Paths passed to the export-status and import calls refer to the server side (GetImportInfo
    /// says so explicitly). Only ManualExportDownload takes local paths, and its parameter names
    /// say so.
    /// </summary>
    public interface MultimediaDatabaseProxy : IProxy
    {
        /// <summary>
        /// Host that this proxy is connected to (or trying to connect to)
        /// </summary>
        string Host { get; }

        /// <summary>
        /// Port that this proxy is connected to (or trying to connect to)
        /// </summary>
        int Port { get; }

        /// <summary>
        /// An event that is trigegred whenever the state of the connection is changed.
        /// </summary>
        event Action<ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// Get Automatic Exports from the VideoServer
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        MethodResult<List<AutomaticExportError>> GetAutomaticExportErrors(VmsTimeout timeout);

        /// <summary>
        /// Retry a single automatic export
        /// </summary>
        /// <param name="automaticexporterror"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        Error RetryAutomaticExportError(AutomaticExportError automaticexporterror, VmsTimeout timeout);

        /// <summary>
        /// Discard Automatic Export
        /// </summary>
        /// <param name="automaticexporterror"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        Error DiscardAutomaticExportError(AutomaticExportError automaticexporterror, VmsTimeout timeout);

        /// <summary>
        /// Start a manual export
        /// </summary>
        /// <param name="id"></param>
        /// <param name="standard"></param>
        /// <param name="alarm"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="password"></param>
        /// <param name="basePath"></param>
        /// <param name="subPath"></param>
        /// <param name="export"></param>
        /// <param name="maximumsize"></param>
        /// <param name="additionalData"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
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
        /// Get Status of manual export
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        MethodResult<Tuple<bool, long, long>> ManualExportStatus(VmsTimeout timeout);

        /// <summary>
        /// Download all manual exports
        /// </summary>
        /// <param name="localBasePath"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        MethodResult<ExportInfo> ManualExportDownload(string localBasePath, string localFullPath, long sequenceID, int bandwidthLimit, VmsTimeout timeout);

        /// <summary>
        /// This call has no sequence argument, while ManualExportDownloadCancel takes one. It
        /// reports on whatever download the proxy is currently running, not on a chosen sequence.
        /// </summary>
        MethodResult<long> ManualExportDownloadStatus(VmsTimeout timeout);

        /// <summary>
        /// Cancel the ongoinf manual export preparation
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        Error ManualExportPreparationCancel(VmsTimeout timeout);

        /// <summary>
        /// Cancel the ongoing manual export download
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        Error ManualExportDownloadCancel(long sequence, VmsTimeout timeout);

        /// <summary>
        /// Get the ArchiveVideoSourceInfos from an export or database by path on EXP server
        /// </summary>
        /// <param name="path">Server local path on the export server</param>
        /// <param name="pass"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        MethodResult<List<ArchiveVideoSourceInfo>> GetImportInfo(string path, string pass, VmsTimeout timeout);
        /// <summary>
        /// This call takes no password, while GetImportInfo does, so listing paths and reading the
        /// sources behind them are separate calls.
        /// </summary>
        MethodResult<List<string>> GetImportPaths(string path, VmsTimeout timeout);
        /// <summary>
        /// The outcome arrives as a long inside MethodResult, so success must be read from the
        /// returned result, not inferred from the call returning.
        /// </summary>
        MethodResult<long> CheckDirectory(string path, VmsTimeout timeout);
    }
}
