/*
 * Talks to an import and export service at Host and Port, and CreateProxyEx reports its result as
 * an Error. Automatic export errors can be listed, retried or discarded. A manual export is
 * started, polled through ManualExportStatus, then downloaded to a local path. It can be cancelled
 * during preparation or during the download.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using System;

namespace SolneDor.BusinessLogic
{
	public interface IImportExportAgent : IDisposable
	{

		String Host { get; }
		Int32 Port { get; }

		Error CreateProxyEx();

		MethodResult<System.Collections.Generic.List<AutomaticExportError>> GetAutomaticExportErrors(VmsTimeout timeout);
		Error RetryAutomaticExportError(AutomaticExportError automaticExportError, VmsTimeout timeout);
		Error DiscardAutomaticExportError(AutomaticExportError automaticExportError, VmsTimeout timeout);

		/// <summary>
		/// Returns a long and a string; the download and its cancel each take a sequence as Int64.
		/// </summary>
		MethodResult<Tuple<Int64, String>> ManualExportStart(long id, ManualExportInfo manualExportInfo, string basePath, string subPath, byte[] additionalData, VmsTimeout timeout);
		MethodResult<Tuple<bool, Int64, Int64>> ManualExportStatus(VmsTimeout timeout);
		/// <summary>
		/// bandwidthLimit is an Int32; download progress is read separately through
		/// ManualExportDownloadStatus.
		/// </summary>
		MethodResult<ExportInfo> ManualExportDownload(string localBasePath, string localFullPath, Int64 sequenceID, Int32 bandwidthLimit, VmsTimeout timeout);

		MethodResult<Int64> ManualExportDownloadStatus();
		Error ManualExportPreparationCancel(VmsTimeout timeout);
		Error ManualExportDownloadCancel(Int64 sequence, VmsTimeout timeout);
		/// <summary>
		/// Reads archive video source info from a path with a password before an import.
		/// </summary>
		MethodResult<System.Collections.Generic.List<ArchiveVideoSourceInfo>> GetImportInfo(string path, string pass, VmsTimeout timeout);

		/// <summary>
		/// Checks a path on the service and returns a long inside a MethodResult.
		/// </summary>
		MethodResult<Int64> CheckDirectory(string path, VmsTimeout timeout);
	}
}
