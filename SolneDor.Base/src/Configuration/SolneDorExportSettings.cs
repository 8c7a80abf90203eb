/*
 * Export options whose defaults export to the server with standard recording, alarm recording and
 * privacy mask included, a bandwidth limit of 1024 with UseBandwidthLimit off, and a split size of
 * 100 with Split off.
 */
using SolneDor.Base;

namespace SolneDor.Base.Configuration
{
    public class SolneDorExportSettings
    {
		#region Public Members

		public bool ExportToServer { get; set; } = true;

		public string ImageExportPathServer { get; set; } = string.Empty;

        public string ImageExportPathClient { get; set; } = string.Empty;

		public bool StandardRecording { get; set; } = true;

		public bool AlarmRecording { get; set; } = true;

		public bool IncludePrivacyMask { get; set; } = true;

        public int BandwidthLimit { get; set; } = 1024;

		public bool UseDefaultPassword { get; set; }

		public bool UseBandwidthLimit { get; set; }

		/// <summary>
		/// max file size in Megabyte
		/// </summary>
		public long SplitSize { get; set; } = 100;

		public bool CreateSubdirectories { get; set; }

		public bool Split { get; set; }

		public bool CreateNonExistingPath { get; set; }

		/// <summary>
		/// As a public field, Bounds is serialized together with the properties.
		/// </summary>
		public WindowBounds Bounds = new WindowBounds();

		#endregion Public Members
	}
}
