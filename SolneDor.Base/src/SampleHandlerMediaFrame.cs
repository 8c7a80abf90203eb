/*
 * Pairs a MediaFrame with a SyncFrame flag and exposes the frame's timestamp, last-frame, continue
 * and type values through read-only properties.
 */
using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Encapsulate a frame and insert a flag to indicate that this
    /// frame is also a keyframe between two different mediastreams
    /// </summary>
    public struct SampleHandlerMediaFrame
    {
        public MediaFrame MediaFrame;
        public bool SyncFrame;

        public SampleHandlerMediaFrame(MediaFrame mediaFrame, bool syncFrame)
        {
            this.MediaFrame = mediaFrame;
            this.SyncFrame = syncFrame;
        }

		/// <summary>
		/// Builds an empty pseudo frame with no payload. With lastFrame true it is typed
		/// LastFramePseudoFrame and flagged LastFrame; otherwise its type is undefined. Continue
		/// and SyncFrame are always false.
		/// </summary>
		public SampleHandlerMediaFrame(bool lastFrame)
		{
			// Jpeg is only an initial type, overwritten just below.
			this.MediaFrame = new MediaFrame(new byte[0], 0, FrameType.Jpeg, Error.OK);
			if(lastFrame)
			{
				this.MediaFrame.FrameType = FrameType.LastFramePseudoFrame;
			} else
			{
				this.MediaFrame.FrameType = FrameType.undefined;
			}
			this.MediaFrame.Continue = false;
			this.MediaFrame.LastFrame = lastFrame;
			SyncFrame = false;
		}

        public Int64 TimeStamp
        {
            get
            {
                return MediaFrame.TimeStamp;
            }
        }

        public bool LastFrame
        {
            get
            {
                return MediaFrame.LastFrame;
            }
        }

        public bool Continue
        {
            get
            {
                return MediaFrame.Continue;
            }
        }

        public FrameType FrameType
        {
            get
            {
                return MediaFrame.FrameType;
            }
        }
    }
}
