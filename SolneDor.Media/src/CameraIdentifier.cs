using System;
using Lanratra.Media.Contract.Interfaces;

namespace SolneDor.Media
{
    /// <summary>
    /// Names the camera of an export sequence: its ID, its name and its installation.
    /// </summary>
    public class CameraIdentifier : ICameraIdentifier
    {
        public CameraIdentifier(long cameraId, string cameraName, Guid installationId)
        {
            CameraId = cameraId;
            CameraName = cameraName;
            InstallationId = installationId;
        }

        public long CameraId { get; }

        public string CameraName { get; }

        public Guid InstallationId { get; }
    }
}
