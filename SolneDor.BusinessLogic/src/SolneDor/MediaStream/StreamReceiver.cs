/*
 * Exposes a receiver's input queue together with its lock object and data-available event. It also
 * carries flags about received frames and the session, entity, multicast and transaction
 * identifiers of its stream.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.MediaStream
{
    public interface StreamReceiver
    {
        object QueueLock { get; }
        Queue<object> InputQueue { get; }
        AutoResetEvent DataAvailable { get; }
        bool AnyAudioFrameReceived { get; }
        bool WaitForNextFullFrame { get; set; }
        int MaximumSegmentsPerContentFrame { get; }
        UInt64 SessionID { get; }
        Int64 EntityID { get; }
        VsMulticast Multicast { get; }
        UInt16 TransactionID { get; set; }
                
    }
}
