/*
 * Tracks per-camera streaming state: separate transaction IDs for live, buffered archive and
 * single-frame reads, plus archive playback parameters, speeds, and selection, alarm and audio
 * flags. NewestTransactionID picks the highest of the three IDs, and WasBackwardPlaying uses it to
 * tell whether the latest request was an archive stream run in reverse.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Camera
{
    public struct ServiceState
    {
        public bool WasBackwardPlaying
        {
            get
            {
                // Example: live 5, archive 7, frame -1 gives newest 7, so start 1000 and stop 500
                // yield true; with live 9 the result is false whatever the positions.
                if ( TransactionIDBufferedArchive == NewestTransactionID && BufferedArchiveStreamingStopPosition < BufferedArchiveStreamingStartPosition )
                {
                    return true;
                }

                return false;
            }
        }

        public int VideoClassification { get; set; }

        public int NewestTransactionID => Math.Max(TransactionIDReadFrame, Math.Max(TransactionIDLive, TransactionIDBufferedArchive));

        /// <summary>
        /// The int argument is not read; the constructor sets -1 markers for unset IDs, track,
        /// rate, bandwidth and classification, which default(ServiceState) would leave at 0 with a
        /// null list.
        /// </summary>
        public ServiceState(int dummy)
        {
            LiveStreaming = false;
            TransactionIDLive = -1;
            TransactionIDBufferedArchive = -1;
            TransactionIDReadFrame = -1;
            BufferedArchiveStreaming = false;
            BufferedArchiveStreamingReadOcularisGOP = false;
            BufferedArchiveStreamingTrack = -1;
            BufferedArchiveStreamingStartPosition = 0;
            BufferedArchiveStreamingStopPosition = 0;
            BufferedArchiveStreamingPacketSize = 0;
            BufferedArchiveStreamingFrameTypes = new List<FrameType>();
            BufferedArchiveStreamingMilliFPS = -1;
            GotoModeProperty = 0;
            ReadFramePosition = 0;
            ReadFramePrecision = 1;
            JpegSpeed = 0;
            MpegSpeed = 0;
            Selected = false;
            Alarm = false;
            SendAudio = false;
            BandwidthLimit = -1;
            VideoClassification = -1;
        }

        public bool LiveStreaming;
        public bool BufferedArchiveStreaming;
        public bool BufferedArchiveStreamingReadOcularisGOP;

        /// <summary>
        /// Transaction ID for live streaming.
        /// </summary>
        public int TransactionIDLive;

        /// <summary>
        /// Transaction Id for streaming archive.
        /// </summary>
        public int TransactionIDBufferedArchive;

        /// <summary>
        /// Transaction ID for single frame reading.
        /// </summary>
        public int TransactionIDReadFrame;

        public int BufferedArchiveStreamingTrack;
        public long BufferedArchiveStreamingStartPosition;
        public long BufferedArchiveStreamingStopPosition;
        public long BufferedArchiveStreamingPacketSize;
        /// <summary>
        /// This is a list reference, so copies of this struct share and change the same list.
        /// </summary>
        public List<FrameType> BufferedArchiveStreamingFrameTypes;
        public long BufferedArchiveStreamingMilliFPS;
        public GotoMode GotoModeProperty;
        public long ReadFramePosition;
        public long ReadFramePrecision;
        public int JpegSpeed;
        public StreamingMode MpegSpeed;
        public bool Selected;
        public bool Alarm;
        public bool SendAudio;
        public int BandwidthLimit;
    }
}
