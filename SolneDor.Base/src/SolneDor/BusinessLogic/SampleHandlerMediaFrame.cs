using SolneDor.Base;
namespace SolneDor.BusinessLogic 
{
    /// <summary>
    /// Combines MediaFrame with additional properties for seeking and saving.
    /// </summary>
    public struct SampleHandlerMediaFrame 
    {
        #region Public Fields

        /// <summary>
        /// Contains the MediaFrame
        /// </summary>
        public MediaFrame MediaFrame;

        /// <summary>
        /// Detects if the frame contains a time discontinuity
        /// </summary>
        public bool Discontinuitiy;

        /// <summary>
        /// Detects if the frame is a synchronizing Frame
        /// </summary>
        public bool SyncFrame;

        /// <summary>
        /// Detects if a time discontinuity has to be set explicit.
        /// </summary>
        public bool SetDiscontinuityExplicit;

        #endregion Public Fields

        #region Public Constructors

        /// <summary>
        /// Generates a SampleHandlerMediaFrame with a explicit time discontinuity
        /// </summary>
        public SampleHandlerMediaFrame(MediaFrame mediaFrame, bool discontinuitiy, bool syncFrame, bool setDiscontinuityExplicit) 
        {
            // Flags are stored as given; nothing checks that the discontinuity flags agree with
            // each other.
            this.MediaFrame = mediaFrame;
            Discontinuitiy = discontinuitiy;
            SyncFrame = syncFrame;
            SetDiscontinuityExplicit = setDiscontinuityExplicit;
        }

        public SampleHandlerMediaFrame(bool lastFrame) 
        {
            // Placeholder frame with no payload and timestamp zero, used to signal end of stream
            // or an empty slot. The Jpeg type only satisfies the constructor and is replaced
            // below.
            this.MediaFrame = new MediaFrame(new byte[0], 0, FrameType.Jpeg, Error.OK);
            if (lastFrame)
               {
                // Marks the end of the stream so consumers can stop reading once this frame
                // arrives.
                this.MediaFrame.FrameType = FrameType.LastFramePseudoFrame;
                   }
               else
               {
                   // Not the last frame, so the placeholder gets no real type and carries no data
                   // to decode.
                   this.MediaFrame.FrameType = SolneDor.Base.FrameType.undefined;
               }
            // Placeholder frames never ask the consumer to keep going, whatever the type.
            this.MediaFrame.Continue = false;
            this.MediaFrame.LastFrame = lastFrame;
            // A placeholder is never a sync point or a time gap, so seeking and saving skip it.
            Discontinuitiy = false;
            SyncFrame = false;
            SetDiscontinuityExplicit = false;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Read-only views onto the wrapped frame, so callers need not reach into MediaFrame.
        /// </summary>
        public long TimeStamp 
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
                return this.MediaFrame.LastFrame;
            }
        }
        public bool Continue
        {
            get
            {
                return this.MediaFrame.Continue;
            }
        }

        public SolneDor.Base.FrameType FrameType
        {
            get
            {
                return this.MediaFrame.FrameType;
            }
        }

        #endregion Public Properties
    }
}
