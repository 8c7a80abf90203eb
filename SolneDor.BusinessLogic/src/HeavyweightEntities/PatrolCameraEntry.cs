using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PatrolCameraEntry : PatrolEntry
    {
        public long CameraID;

        public int Window;

        public bool ShowInFocusTile;

        public PatrolCameraEntry() :
            this(-1, 0)
        {
        }

        /// <summary>
        /// <param name="id" />
        ///     The unique ID of the Camera
        ///     <param name="window" />
        ///     The stream which is used for diplay of video
        /// </summary>
        public PatrolCameraEntry(long id, int window) : this(id, window, false)
        {
        }

        /// <summary>
        /// Creates a new PatrolCameraEntry.
        /// </summary>
        /// <param name="id">The unique ID of the Camera</param>
        /// <param name="window">The stream which is used for display of video</param>
        /// <param name="showInFocusTile">True if the camera stream is displayed in a focus tile, false otherwise</param>
        public PatrolCameraEntry(long id, int window, bool showInFocusTile)
        {
            CameraID = id;
            Window = window;
            ShowInFocusTile = showInFocusTile;
        }
    }
}
