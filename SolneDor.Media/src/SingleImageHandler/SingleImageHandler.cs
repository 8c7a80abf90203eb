/*
 * Disposable handler that Init binds to one video source within an installation.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media.SingleImageHandler
{
    public interface SingleImageHandler : IDisposable
    {
        Guid InstallationID { get; }

        long VideoSourceID { get; }

        Error Init(Guid installationID, long videosourceID);
    }
}
