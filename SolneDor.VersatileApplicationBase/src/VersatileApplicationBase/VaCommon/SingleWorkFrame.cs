namespace SolneDor.VersatileApplicationBase.VaCommon
{
    using System;
    /// <summary>
    /// The predefined structure for frames to be worked on
    /// </summary>
    public class SingleWorkFrame
    {
        /// <summary>
        /// The image bytes
        /// </summary>
        public byte[]           Image;
        /// <summary>
        /// The videowidth
        /// </summary>
        public int              Videowidth;
        /// <summary>
        /// The videoheight
        /// </summary>
        public int              Videoheight;
        /// <summary>
        /// The timestamp in ms
        /// </summary>
        public long             Timestamp;
        /// <summary>
        /// The Flip information
        /// </summary>
        public bool             Flip;
        /// <summary>
        /// The static Areas of the image
        /// </summary>
        public SolneDor.Base.UniversalRegionTypeCollection StaticAreas;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleWorkFrame" /> class.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="videowidth">The videowidth.</param>
        /// <param name="videoheight">The videoheight.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="flip">if set to <c>true</c> [flip].</param>
        /// <param name="staticAreas">The static areas.</param>
        public SingleWorkFrame(byte[] image, int videowidth, int videoheight, long timestamp, bool flip, SolneDor.Base.UniversalRegionTypeCollection staticAreas)
        {
            // Takes a copy of the image, so later changes to the caller's buffer do not reach this
            // frame. A null image throws here.
            this.Image          = new byte[image.Length];
            image.CopyTo(this.Image, 0);
            this.Videoheight    = videoheight;
            this.Videowidth     = videowidth;
            this.Timestamp      = timestamp;
            this.Flip           = flip;
            // StaticAreas is kept as a reference, not copied.
            this.StaticAreas    = staticAreas;
        }
    }
}
