/*
 * Settings for a manual export: which recordings to include, the time range, password choice,
 * server and client paths, bandwidth and size limits, privacy masks, and the cameras as (Guid,
 * long) pairs.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace SolneDor.Base
{
	public class ManualExportInfo
	{
		/// <summary>
		/// Callback shape for fetching extra bytes for one video source over a start–end range.
		/// </summary>
		public delegate MethodResult<byte[]> GetAdditionalDataHandler(long videoSourceID, long start, long end);

		/// <summary>
		/// This is a public field rather than an event, and it stays null until a caller assigns
		/// it.
		/// </summary>
		public GetAdditionalDataHandler GetAdditionalData;
		public bool StandardRecording { get; set; }
		public bool AlarmRecording { get; set; }
		public long Start { get; set; }
		public long End { get; set; }
		/// <summary>
		/// CopyTools can be set only through a constructor.
		/// </summary>
		public bool CopyTools { get; }
		public bool UseStandardPassword { get; set; }
		public string Password { get; set; }
		public string ServerExportPath { get; set; }
		public long ServerSideExportTimestamp { get; set; }
		public string ClientExportPath { get; set; }
		public bool TransferDataToClient { get; set; }
		public int BandwidthLimit { get; set; }
		public bool CreateSubDirectories { get; set; }
		public long MaximumSize { get; set; }
		public bool IncludePrivacyMasks { get; set; }

		/// <summary>
		/// Starts as an empty list, ready for the cameras to be added.
		/// </summary>
		public List<Tuple<Guid, Int64>> Cameras = new List<Tuple<Guid, long>>();

		/// <summary>
		/// The parameterless constructor enables tool copying by default.
		/// </summary>
		public ManualExportInfo() { CopyTools = true; }
		public ManualExportInfo(bool copyTools) { CopyTools = copyTools; }
	}
}
