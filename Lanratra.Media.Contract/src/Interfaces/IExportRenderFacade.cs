/*
 * Receives export frames, reports frame times through a settable callback, and stops.
 */
using System;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportRenderFacade : IDisposable
    {
        void SoftStop();
        void Stop();
        Action<long> FrameTimeChanged { get; set; }
        void OnNewMediaFrame(IExportMediaFrame frame);
    }
}
