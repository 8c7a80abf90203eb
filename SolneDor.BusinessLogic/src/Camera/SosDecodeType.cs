using SolneDor.Base;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Frames a device manager sends at the start of a stream to tell how it is decoded: a stream played faster or slower
    /// than real time begins with one frame of this type, which carries no picture.
    /// </summary>
    public static class SosDecodeType
    {
        public const FrameType TrickAndSlowForward = (FrameType)1900;
    }
}
