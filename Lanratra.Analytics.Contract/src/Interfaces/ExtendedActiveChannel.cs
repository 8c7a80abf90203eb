// The channel kind of the Lanratra analytics contract that takes the camera's original (encoded) frames instead of
// decoded pictures, as 070's generic VCA runtime feeds it.
using System;
using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Enums;

namespace Lanratra.Analytics.Contract.Enums
{
    /// <summary>The kind of an original frame (the numbers of the VMS frame types).</summary>
    public enum FrameType
    {
        JPEG = 0,
        MPEG4_I_FRAME = 33,
        MPEG4_B_FRAME = 34,
        MPEG4_P_FRAME = 35,
        UNKNOWN = 80,
        I_P_Frame = 1720
    }

    /// <summary>The codec of an original frame (the numbers of the VMS media codecs).</summary>
    public enum Codec
    {
        Undefined = 0
    }
}

namespace Lanratra.Analytics.Contract.DataClasses
{
    /// <summary>One original frame as the camera encoded it: size, kind, time, codec and its data (an I-frame before a
    /// P-frame in two segments).</summary>
    public class AnalyticsTransportFrame
    {
        public AnalyticsTransportFrame(int width, int height, FrameType frameType, long timeStamp, Codec codec,
            ArraySegment<byte> frame1, ArraySegment<byte> frame2)
        {
            Width = width;
            Height = height;
            FrameType = frameType;
            TimeStamp = timeStamp;
            Codec = codec;
            Frame1 = frame1;
            Frame2 = frame2;
        }

        public int Width { get; }
        public int Height { get; }
        public FrameType FrameType { get; }
        public long TimeStamp { get; }
        public Codec Codec { get; }
        public ArraySegment<byte> Frame1 { get; }
        public ArraySegment<byte> Frame2 { get; }
    }
}

namespace Lanratra.Analytics.Contract.Interfaces
{
    /// <summary>An active channel that may ask for the original frames (IsOriginalFrameNeeded) and then gets them
    /// through ProcessOriginalFrame instead of ProcessFrame.</summary>
    public abstract class ExtendedActiveChannel : ActiveChannel
    {
        public bool IsOriginalFrameNeeded { get; protected set; }

        public abstract void ProcessOriginalFrame(AnalyticsTransportFrame frame);
    }
}
