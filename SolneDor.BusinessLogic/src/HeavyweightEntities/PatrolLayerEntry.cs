using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PatrolLayerEntry : PatrolEntry
    {
        public long LayerID;
        public int Window;

        public PatrolLayerEntry() :
            this(-1, 0)
        {
        }

        /// <summary>
        /// <param name="id" />
        ///     The unique ID of the map
        ///     <param name="window" />
        ///     The stream which is used for diplay of video
        /// </summary>
        public PatrolLayerEntry(long id, int window)
        {
            this.LayerID = id;
            this.Window = window;
        }
    }
}
