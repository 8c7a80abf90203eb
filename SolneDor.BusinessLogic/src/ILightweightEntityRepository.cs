using System.Collections.Generic;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{

    /// <summary>
    /// Represents a ILightweightEntity repository, that allows all entities to be retrieved.
    /// </summary>
    public interface ILightweightEntityRepository
    {
        /// <summary>
        /// Each call returns the full set of entities, not a filtered one.
        /// </summary>
        IEnumerable<ILightweightEntity> Get();
    }
}
