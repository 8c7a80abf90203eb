/*
 * Holds the per-camera part of an export: which camera, its installation, a sequence number and
 * the time window to export, validated once at construction.
 */
using System;
using SolneDor.Export.Interfaces;
using Lanratra.Media.Contract.Interfaces;

namespace SolneDor.Export
{
    public class ExportCameraSettings : IExportCameraSettings, ICameraIdentifier
    {
        public ExportCameraSettings(int sequenceId, long cameraId, Guid installationId, long startTime, long stopTime)
        {
            // A window must be non-empty and forward, so start 1000 with stop 1000 throws; later
            // StartTime or StopTime assignments are not rechecked.
            if (cameraId <= 0 || startTime <= 0 || stopTime <= 0 || startTime >= stopTime)
                throw new ArgumentException("AviExportParameters not set appropriately!");

            this.CameraId = cameraId;
            this.InstallationId = installationId;
            this.StartTime = startTime;
            this.StopTime = stopTime;
            this.SequenceId = sequenceId;
        }

        public long CameraId { get;  }

        public string CameraName { get; set; }

        public Guid InstallationId { get; }

        public long StartTime { get; set; }

        public long StopTime { get; set; }

        /// <summary>
        /// Derived on each read, so start 1000 and stop 4500 give 3500 in the same unit as the
        /// times.
        /// </summary>
        public long Duration
        {
            get { return StopTime - StartTime; }
        }

        public int SequenceId { get; }
    }
}
