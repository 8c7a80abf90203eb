namespace SolneDor.BusinessLogic
{
  using System;
  using System.Collections.Generic;
  using SolneDor.Base;
  using SolneDor.DataAccess;

  /// <summary>
  /// Business logic for communication with the mmdb process to access the multimedia database and the mmdb filesystem
  /// </summary>
  public interface IMultimediaDatabaseAgent : IDisposable
  {
    /// <summary>
    /// Gets the host name used for this connection
    /// </summary>
    string Host { get; }

    /// <summary>
    /// Gets the port used for this connection
    /// </summary>
    int Port { get; }

    /// <summary>
    /// Connects to the multimedia database port
    /// </summary>
    /// <returns>An error object</returns>
    Error CreateProxyEx();

    /// <summary>
    /// Each result lists automatic exports that failed; an entry from this list is what
    /// RetryAutomaticExportError and DiscardAutomaticExportError take back.
    /// </summary>
    MethodResult<List<AutomaticExportError>> GetAutomaticExportErrors(VmsTimeout timeout);

    Error RetryAutomaticExportError(AutomaticExportError automaticexporterror, VmsTimeout timeout);

    Error DiscardAutomaticExportError(AutomaticExportError automaticexporterror, VmsTimeout timeout);

    /// <summary>
    /// Starts preparing a manual export on the mmdb side; ManualExportStatus polls it and
    /// ManualExportPreparationCancel aborts it.
    /// </summary>
    MethodResult<Tuple<long, string>> ManualExportStart(long id, ManualExportInfo manualExportInfo, string basePath, string subPath, byte[] additionalData, VmsTimeout timeout);

    MethodResult<Tuple<bool, long, long>> ManualExportStatus(VmsTimeout timeout);

    /// <summary>
    /// Copies a prepared export to the local path; the sequence ID ties this download to its cancel
    /// call, and ManualExportDownloadStatus reports its progress.
    /// </summary>
    MethodResult<ExportInfo> ManualExportDownload(string localBasePath, string localFullPath, long sequenceID, int bandwidthLimit, VmsTimeout timeout);

    MethodResult<long> ManualExportDownloadStatus(VmsTimeout timeout);

    Error ManualExportPreparationCancel(VmsTimeout timeout);

    Error ManualExportDownloadCancel(long sequence, VmsTimeout timeout);

    /// <summary>
    /// Reads the sources of an archive at the given path before importing it.
    /// </summary>
    MethodResult<List<ArchiveVideoSourceInfo>> GetImportInfo(string path, string pass, VmsTimeout timeout);

    MethodResult<long> CheckDirectory(string path, VmsTimeout timeout);
  }
}
