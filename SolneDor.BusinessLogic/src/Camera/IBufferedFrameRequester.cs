/*
 * Declares a requester of buffered media frames. It asks for a frame range with RequestFrames and
 * takes incoming frame packets. It hands frames to a settable callback and can read single frames
 * from a cache by mode, timestamp and transaction ID, with speed, loop, pause and stop controls.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Implement such a interface to request buffered Frames.
    /// </summary>
    public interface IBufferedFrameRequester
    {
        /// <summary>
        /// This is a settable delegate, not an event, so assigning it replaces any earlier handler.
        /// </summary>
        Action<MediaFrame> NewFrameEvent { get; set; }

        Boolean HardSynchronisation { get; set; }

        float PlaybackSpeed { get; set; }
        Boolean DirectDelivery { get; set; }

        float CurrentPlaybackSpeed { get; }

        DetailedAlarmviewType DetailedAlarmviewType { get; set; }

        Boolean Loop { get; set; }
        long PlaybackTimestamp { get; set; }

        long SynchronizedRunningTimestamp { get; }

        long SynchronizedFrameTimestamp { get; }

        int RequestedPacketTransactionID { get; }

        void Dispose();
        void Pause();
        MediaFrame ReadFrameFromCache(GotoMode gotoMode, long timestamp, UInt16 transactionID);
        void ReceiveFramePacket(MediaFrameList multipleFrames);
        void Stop();
        Error RequestFrames(List<FrameType> mediaTypes, int track, long from, long to, UInt16 transactionID, long milliFPS);
    }
}
