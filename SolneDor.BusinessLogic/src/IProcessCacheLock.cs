/*
 * Declares a lock on a cache between processes, with a timeout, renewal, forced release and checks
 * for which process holds it.
 */
using System;
using SolneDor.Base;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IProcessCacheLock
    {
        TimeSpan Timeout { get; set; }
        int OwnerProcessID { get; }
        Error Lock();
        Error Renew();
        Error Unlock();
        Error ForceUnlock();
        bool IsLocked();
        bool IsLockedByOtherProcess();
        bool IsLockedByThisProcess();
    }
}
