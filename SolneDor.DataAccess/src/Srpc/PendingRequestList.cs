/*
 * Tracks RPC requests awaiting a reply, each pairing a message ID with the handler that gets its
 * result. All list access happens under one lock, and the methods that notify handlers first copy
 * or detach entries, then call SetResult outside the lock. Replies are matched by message ID
 * content, expired requests fail with RPC_TIMEOUT, and SetResultForAll fails every request with a
 * given code.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Immutable pairing of a request's message ID with its result handler.
    /// </summary>
    internal class PendingRequest
    {
        internal readonly byte[] MessageID;
        internal readonly SrpcRequestResponseHandler RequestResponseHandler;

        internal PendingRequest(byte[] messageID, SrpcRequestResponseHandler requestResponseHandler)
        {
            MessageID = messageID;
            RequestResponseHandler = requestResponseHandler;
        }
    }

    internal class PendingRequestList
    {
        private readonly List<PendingRequest> _pendingRequests = new List<PendingRequest>();
        private readonly object _pendingRequestsLock = new object();

        internal bool IsEmpty
        {
            get
            {
                lock (_pendingRequestsLock)
                {
                    return !_pendingRequests.Any();
                }
            }
        }

        /// <summary>
        /// Copies and clears in one locked step, so each request either stays in the list or is
        /// failed here with the given code.
        /// </summary>
        internal void SetResultForAll(ErrorCode result)
        {
            var requests = new List<PendingRequest>();
            lock (_pendingRequestsLock)
            {
                requests.AddRange(_pendingRequests);
                _pendingRequests.Clear();
            }

            foreach (var pendingRequest in requests)
            {
                pendingRequest.RequestResponseHandler.SetResult(new MethodResult<GObject>(new Error(result)));
            }
        }

        /// <summary>
        /// Returns the smallest remaining timeout, capped at maximum. With maximum 1000 and
        /// requests at 300 and 1500 ms it gives 300, and an empty list gives maximum.
        /// </summary>
        internal int CalculateTimerTick(int maximum)
        {
            var tick = maximum;
            var requests = new List<PendingRequest>();
            lock (_pendingRequestsLock)
            {
                requests.AddRange(_pendingRequests);
            }

            foreach (var pendingRequest in requests)
            {
                var reminingMilliseconds = pendingRequest.RequestResponseHandler.Timeout.RemainingMilliseconds;
                if (reminingMilliseconds < tick)
                {
                    tick = reminingMilliseconds;
                }
            }
            return tick;
        }

        internal void CheckTimeout()
        {
            var requests = new List<PendingRequest>();
            lock (_pendingRequestsLock)
            {
                requests.AddRange(_pendingRequests);
            }
            // Elapsed checks run on the snapshot outside the lock; only those requests are then
            // removed and completed with RPC_TIMEOUT.
            var timeoutedRequests = requests.FindAll((request) => request.RequestResponseHandler.Timeout.IsElapsed);
            if (timeoutedRequests.Count > 0)
            {
                lock (_pendingRequestsLock)
                {
                    foreach (var item in timeoutedRequests)
                    {
                        _pendingRequests.Remove(item);
                    }
                }

                foreach (var item in timeoutedRequests)
                {
                    item.RequestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.RPC_TIMEOUT)));
                }
            }
        }

        /// <summary>
        /// Compares message IDs by content, not by array reference, and returns null when no
        /// request matches.
        /// </summary>
        internal PendingRequest Find(byte[] messageID)
        {
            PendingRequest result;
            lock (this._pendingRequestsLock)
            {
                result = _pendingRequests.Find(r => r.MessageID.EqualsContent(messageID));
            }
            return result;
        }

        internal void Remove(PendingRequest request)
        {
            lock (this._pendingRequestsLock)
            {
                _pendingRequests.Remove(request);
            }
        }

        internal void Add(PendingRequest request)
        {
            lock (_pendingRequestsLock)
            {
                _pendingRequests.Add(request);
            }
        }
    }
}
