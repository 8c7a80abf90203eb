using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PatrolLayoutEntry : PatrolEntry
    {
        public long LayoutID;

        public int Window;

        public bool ShowInFocusTile;

        public PatrolLayoutEntry() :
            this(-1, 0)
        {
        }

        /// <summary>
        /// <param name="id" />
        ///     The unique ID of the Layout
        ///     <param name="window" />
        ///     The stream which is used for diplay of video
        /// </summary>
        public PatrolLayoutEntry(long id, int window) : this(id, window, false)
        {
        }
        /// <summary>
        /// Creates a new PatrolLayoutEntry.
        /// </summary>
        /// <param name="id">The unique ID of the Layout</param>
        /// <param name="window">The stream which is used for display of video</param>
        /// <param name="showInFocusTile">True if the camera stream is displayed in a focus tile, false otherwise</param>
        public PatrolLayoutEntry(long id, int window, bool showInFocusTile)
        {
            LayoutID = id;
            Window = window;
            ShowInFocusTile = showInFocusTile;
        }
    }
}
