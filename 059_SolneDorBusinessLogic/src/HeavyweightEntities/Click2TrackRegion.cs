using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// A region of a video source in which a click starts PTZ tracking; kept in the source's configuration.
    /// </summary>
    [Serializable]
    public class Click2TrackRegion
    {
    }
}
