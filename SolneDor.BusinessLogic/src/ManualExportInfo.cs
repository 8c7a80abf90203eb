/*
 * Collects the settings for a manual export: recording kinds, cameras as Guid and long pairs, a
 * long start and end, password options, server and client paths, bandwidth and size limits. The
 * constructor sets CopyTools to true.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public class ManualExportInfo
	{
		public bool CopyTools { get; set; }

		public bool StandardRecording;

		public bool AlarmRecording;

		public List<Tuple<Guid, long>> Cameras = new List<Tuple<Guid, long>>();

		public long Start;

		public long End;

		public bool UseStandardPassword;

		public string Password;

		public string ServerExportPath;

		public long Export;

		public string ClientExportPath;

		public bool TransferDataToClient;

		public int BandwidthLimit;

		public bool CreateSubDirectories;

		public long MaximumSize;

		public ManualExportInfo()
		{
			CopyTools = true; 
		}

		/// <summary>
		/// A caller can supply GetAdditionalData to return extra bytes, wrapped in MethodResult,
		/// for a video source ID and time span.
		/// </summary>
		public delegate MethodResult<byte[]> GetAdditionalDataHandler(long videoSourceID, long start, long end);

		public GetAdditionalDataHandler GetAdditionalData;
	}
}
