/*
 * Identifies a camera by numeric id, display name and installation Guid.
 */
using System;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface ICameraIdentifier
    {
        long CameraId { get; }
        string CameraName { get; }
        Guid InstallationId { get; }
    }
}
