/*
 * Builds an analytics transport frame from a media frame. It copies size and timestamp, casts the
 * codec and frame type into the analytics enums, and picks which data segments fill the two frame
 * slots.
 */
using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Enums;
using SolneDor.Base;
using System;

namespace SolneDor.VersatileApplicationBase.GenericAnalytics
{
    public class FrameConverter
    {
        public AnalyticsTransportFrame Convert(MediaFrame mediaFrame)
        {
            // The casts keep the numeric values unchanged. The two enum sets must therefore agree
            // value for value, or the analytics side will read a different codec or frame type.
            Codec codec = (Codec)mediaFrame.MediaCodec.Value;
            Lanratra.Analytics.Contract.Enums.FrameType frameType = (Lanratra.Analytics.Contract.Enums.FrameType)mediaFrame.FrameType;

            ArraySegment<byte> frame1;
            ArraySegment<byte> frame2;

            // For an I_P_Frame, the second segment goes into the first slot and the main segment
            // into the second slot. Every other frame type sends only the main segment.
            if (mediaFrame.FrameType == Base.FrameType.I_P_Frame)
            {
                frame1 = mediaFrame.MediaFrameDataArraySegment2;
                frame2 = mediaFrame.MediaFrameDataArraySegment;
            }
            else
            {
                frame1 = mediaFrame.MediaFrameDataArraySegment;
                // A default ArraySegment has a null array and a count of zero. This marks the
                // second slot as empty.
                frame2 = default;
            }

            return new AnalyticsTransportFrame(
                mediaFrame.Width,
                mediaFrame.Height,
                frameType,
                mediaFrame.TimeStamp,
                codec,
                frame1,
                frame2
                );
        }
    }
}
