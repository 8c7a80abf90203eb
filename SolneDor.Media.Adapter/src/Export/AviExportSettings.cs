/*
 * Settings bag the AVI exporter reads for an export: the camera by installation and entity ID, the
 * time range, overlay, privacy, tracking and rotation options, the encoder, and the callbacks for
 * progress and the final ErrorCode.
 */
using System;
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.Enums;
using SolneDor.Base;

namespace SolneDor.Media.Adapter.Export
{
    public class AviExportSettings
    {
        public Guid InstallationID { get; set; }

        public long ID { get; set; }

        public string ExportFile { get; set; }

        public DateTime Start { get; set; }

        public DateTime Stop { get; set; }

        public bool InsertDateTimeAndTitle { get; set; }

        public bool ExportPrivacyMask { get; set; }

        public bool ExportTrackingData { get; set; }

        public bool ExportTrackingClassification { get; set; }

        public bool ExportTrackingPath { get; set; }

        public bool ExportTrackingRules { get; set; }

        public bool ExportOnlyIFrames { get; set; }

        public bool ExportAudio { get; set; }

        public ImageRotation ImageRotation { get; set; }

        /// <summary>
        /// Unless set, the encoder is NothingCompressedRGB, not UncompressedRGB, which is the value
        /// the exporter refuses without the privacy right.
        /// </summary>
        public AviEncoder Encoder { get; set; } = AviEncoder.NothingCompressedRGB;

        /// <summary>
        /// Besides the final result, the exporter also calls this with an error code just before it
        /// throws on an early failure.
        /// </summary>
        public Action<ErrorCode> OnExportEnded { get; set; }

        public Action<IExportSummary> OnProgressUpdate { get; set; }
    }
}
