/*
 * Reads a camera's archived media for export and reports its status through an event. Single
 * frames are requested by timestamp and goto mode, and pseudo frames are built for a timestamp. A
 * span of undecoded frames between start and stop time goes to a callback one frame at a time.
 * Stop ends the work, and Dispose releases the object.
 */
using System;
using Lanratra.Media.Contract.Enums;

namespace Lanratra.Media.Contract.Interfaces
{
    /// <summary>
    /// Fake camera grid object with minimal needed properties.
    /// </summary>
    public interface IExportCameraGridObject : IDisposable
    {
        event EventHandler<ExportCameraStatus> StatusChanged;
        IExportMediaFrame RequestArchiveFrame(ExportGotoMode gotoMode, long timestamp);
        IExportMediaFrame CreatePseudoFrame(long timestamp);
        void RequestUndecodedCameraArchiveFrames(Action<IExportMediaFrame> callback, int i, long startTime, long stopTime, bool partialFrames, bool includeAudio);
        void Stop();
    }
}
