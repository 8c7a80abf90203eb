/*
 * Declares a media source proxy for one entity of an installation, created and disposed on demand.
 */
using System;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    public interface IWriteProtection
    {
        IMediaSourceProxy Proxy { get; }

        Guid InstallationID { get; }
        long EntityID { get; }

        bool CreateProxy();
        void DisposeProxy();
    }
}
