using System;

namespace SolneDor.Export.Interfaces
{
    /// <summary>
    /// One camera's time range of an export; the handler moves StartTime and StopTime onto the
    /// recorded frames.
    /// </summary>
    public interface IExportCameraSettings
    {
        long CameraId { get; }
        Guid InstallationId { get; }
        int SequenceId { get; }
        long StartTime { get; set; }
        long StopTime { get; set; }
        long Duration { get; }
    }
}
