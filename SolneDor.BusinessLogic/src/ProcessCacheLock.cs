namespace SolneDor.BusinessLogic
{
  using System;
  using SolneDor.Base;

  /// <summary>
  /// The ProcessCacheLock interface.
  /// </summary>
  public interface ProcessCacheLock
  {
    /// <summary>
    /// Gets or sets the timeout which specifies how long this process lock will be exclusive.
    /// </summary>
    TimeSpan Timeout { get; set; }

    /// <summary>
    /// Gets the owner process id who has locked the resource.
    /// </summary>
    int OwnerProcessID { get; }

    /// <summary>
    /// Protects the resource from concurrent access.
    /// If the resource is locked, the current thread waits until the resource has been unlocked.
    /// Then it locks the resource and returns immediately.
    /// </summary>
    /// <returns>An error object</returns>
    Error Lock();

    /// <summary>
    /// Renews the resource lock to avoid that the lock has been expired when a long term operation was executed.
    /// </summary>
    /// <returns>The result of lock renewal.</returns>
    Error Renew();

    /// <summary>
    /// Unlocks the resource from this thread so that other threads can access the resource.
    /// </summary>
    /// <returns>The result of unlock.</returns>
    Error Unlock();

    /// <summary>
    /// Unlocks the resource regardless of the owner, so that other threads can access the resource.
    /// </summary>
    /// <returns>The result of unlock.</returns>
    Error ForceUnlock();

    /// <summary>
    /// Determines whether the resource is locked.
    /// </summary>
    /// <returns>The result of the request.</returns>
    bool IsLocked();

    /// <summary>
    /// Determines whether the resource is locked by a different process.
    /// </summary>
    /// <returns>The result of the request.</returns>
    bool IsLockedByOtherProcess();

    /// <summary>
    /// Determines whether the resource is locked by this process.
    /// </summary>
    /// <returns>The result of the request.</returns>
    bool IsLockedByThisProcess();
  }
}
