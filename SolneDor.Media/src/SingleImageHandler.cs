/*
 * Single-image source that Init binds to one installation and one video source; it is disposable.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
    public interface SingleImageHandler : IDisposable
    {
        Guid InstallationID { get; }
        long VideoSourceID { get; }

        Error Init(Guid installationID, long videosourceID);
    }
}
