/*
 * Brings a local media cache up to date with blobs fetched through the entity agent, and serves
 * cached data or file paths. Update takes a cross-process cache lock and keeps it alive from a
 * background task that renews it every RenewCacheInterval until the update ends. Readers refuse to
 * read while another process holds that lock. Cache, CacheLock and EntityAgent must be set before
 * any call, since every method dereferences them.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;

using System.IO;

using System.Threading.Tasks;

namespace SolneDor.BusinessLogic
{
    public class CustomMediaManager : ICustomMediaManager, IDisposable
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(CustomMediaManager));
        
        public IMediaCache Cache { get; set; }

        public IProcessCacheLock CacheLock { get; set; }

        public IEntityAgent EntityAgent { get; set; }

        public TimeSpan RenewCacheInterval { get; set; }

        public CustomMediaManager()
        {
            RenewCacheInterval = TimeSpan.FromSeconds(1);
        }

        public void Dispose()
        {
            EntityAgent = null;
        }

        /// <summary>
        /// Returns Error.OK on success, the lock's own error if locking fails, the last failing
        /// Cache.Set result, or MediaCacheImageNotFound for any exception.
        /// </summary>
        public Error Update(IEnumerable<CustomMediaEntry> entries)
        {
            if (CacheLock.IsLockedByOtherProcess())
            {
                return new Error(ErrorCode.MediaCacheLockedByOtherProcess);
            }
            var lockResult = CacheLock.Lock();
            if (lockResult == Error.OK)
            {
                var renewCacheSource = new CancellationTokenSource();
                CancellationToken ct = renewCacheSource.Token;
                // Renewal runs alongside the fetch below; cancelling in finally ends it after its
                // current sleep.
                Task.Factory.StartNew(() => RenewCacheLockUntilCancelled(ct), ct);

                try
                {
                    var blobsToGet = new List<long>();
                    var fileExtensions = new Dictionary<long, string>();
                    foreach (var entry in entries)
                    {
                        // Extensions are keyed by blob ID, so a duplicated ID keeps the last
                        // entry's extension.
                        fileExtensions[entry.BlobID] = Path.GetExtension(entry.OriginalName);
                        if (!Cache.Exists(entry.BlobID))
                        {
                            blobsToGet.Add(entry.BlobID);
                        }
                        else
                        {
                            var blobTimestamp = Cache.GetTimeStamp(entry.BlobID);
                            // A cached blob is refetched only when it is strictly older: a cache
                            // stamp of T against a change time of T+5s refetches, but equal stamps
                            // do not.
                            if (blobTimestamp < entry.ChangeTimeStamp)
                            {
                                blobsToGet.Add(entry.BlobID);
                            }
                        }
                    }

                    if (blobsToGet.Count > 0)
                    {
                        var blobsGetResult = EntityAgent.GetBlobs(blobsToGet);

                        if (blobsGetResult.Result == Error.OK)
                        {
                            foreach (var blob in blobsGetResult.ReturnValue)
                            {
                                // Only the first element of blob.Data is cached; a returned ID
                                // absent from fileExtensions throws and lands in the catch.
                                var result = Cache.Set(blob.ID, blob.Data[0], fileExtensions[blob.ID]);
                                if (result != Error.OK)
                                {
                                    lockResult = result;
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions are logged, not thrown; the caller then gets an error result.
                    Log.Info("Update", $"{ex.GetType().Name}: {ex.Message}");
                    lockResult = new Error(ErrorCode.MediaCacheImageNotFound);
                }
                finally
                {
                    // Renewal is cancelled before unlocking, and finally runs on both success and
                    // exception, so the lock is released either way.
                    renewCacheSource.Cancel();
                    CacheLock.Unlock();
                }
            }
            return lockResult;
        }

        private void RenewCacheLockUntilCancelled(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                CacheLock.Renew();
                // Each pass renews and then sleeps, so cancellation is noticed at most one
                // interval late.
                Thread.Sleep(RenewCacheInterval);
            }
        }

        public MethodResult<byte[]> GetMediaData(long blobID)
        {
            if (CacheLock.IsLockedByOtherProcess())
            {
                return new MethodResult<byte[]>(new Error(ErrorCode.MediaCacheLockedByOtherProcess));
            }
            if (!Cache.Exists(blobID))
            {
                return new MethodResult<byte[]>(new Error(ErrorCode.MediaCacheImageNotFound));
            }
            return new MethodResult<byte[]>(Cache.GetData(blobID));
        }

        /// <summary>
        /// Unlike GetMediaData, failures here collapse to an empty string, both for a lock held by
        /// another process and for a missing blob.
        /// </summary>
        public string GetMediaFile(long blobID)
        {
            if (CacheLock.IsLockedByOtherProcess() || !Cache.Exists(blobID))
            {
                return string.Empty;
            }
            return Cache.GetFullFilename(blobID);
        }
    }
}
