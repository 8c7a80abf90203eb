/*
 * Prepares video for AVI export. The media type it builds carries a fixed per-frame duration. Each
 * delivered non-pre-roll frame has its timestamp shifted by the setup's offset and passed to a
 * tracker, whose AVI position becomes the sample's start and stop time. The last frame's timestamp
 * is reported through the setup's callback.
 */
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class ExportImageHandler : ImageHandler
    {
        // Construction

        public ExportImageHandler(VideoGraphSetupData videoGraphSetupData, GraphAgent graphAgent)
            : base(videoGraphSetupData, graphAgent)
        {
        }
        // Overrides
        protected override AMMediaType GetVideoMediaType(Guid mediaSubType, short bitCount, int width, int height, int bmiHeaderHeight)
        {
            // The caller's bmiHeaderHeight is replaced with height, so the header height always
            // equals the frame height.
            var mt = base.GetVideoMediaType(mediaSubType, bitCount, width, height, height);
            var vih = new VideoInfoHeader();
            Marshal.PtrToStructure(mt.formatPtr, vih);
            vih.AvgTimePerFrame = MediaConstants.AviFrameDurationTicks;
            // The edited header is written to a newly allocated block, not back into the base
            // block.
            mt.formatPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(vih));
            Marshal.StructureToPtr(vih, mt.formatPtr, false);
            return mt;
        }

        private void SetTimeStampsForAvi(IMediaSample sample, long frametime)
        {
            long ts = frametime + VideoGraphSetupData.TimeOffset;
            // The first timestamp seen seeds the tracker.
            if (TimestampTracker == null)
            {
                TimestampTracker = new TimeStampTracker(ts);
            }
            TimestampTracker.TrackFrame(ts);

            if (sample != null)
            {
                // The stop time is one tick before the next frame's start, so consecutive samples
                // never overlap.
                sample.SetTime(TimestampTracker.AviTimeStampTicksPosition, TimestampTracker.AviTimeStampTicksPosition + MediaConstants.AviFrameDurationTicks - 1);
            }
        }

        internal override void TrackTimestamp(IMediaSample mediaSample, MediaFrame peekEntry)
        {
            // Pre-roll frames get no timestamps and are never reported as decoded.
            if (!peekEntry.IsPreRoll)
            {
                TimestampTracker.LastDeliveredTimestamp = peekEntry.TimeStamp;
            
                SetTimeStampsForAvi(mediaSample, peekEntry.TimeStamp);
                if (peekEntry.LastFrame)
                {
                    VideoGraphSetupData.UpdateDecodedFrameTime?.Invoke(peekEntry.TimeStamp);
                }
            }
        }
    }
}
