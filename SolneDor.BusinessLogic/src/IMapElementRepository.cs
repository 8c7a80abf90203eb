using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Save writes whatever its state is. SaveIfModified writes only after Modified has been
    /// called.
    /// </summary>
    public interface IMapElementRepository
    {
        IEnumerable<MapElement> GetAll();

        MapElement GetMapElementById(long entityId);

        /// <summary>
        /// Update, Add and Delete only record the change. Persisting it takes Save or
        /// SaveIfModified.
        /// </summary>
        Error Update(MapElement element);

        Error Add(MapElement element);

        Error Delete(MapElement element);

        Error Save();

        Error SaveIfModified();

        /// <summary>
        /// Marks the collection as tainted. The next call of <see cref="SaveIfModified"/>
        /// will call <see cref="Save"/>.
        /// </summary>
        void Modified();

        event System.Action Changed;
    }
}
