/*
 * Declares access to the map elements, a Changed event, and saving a replacement element set,
 * which returns an Error.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IMapElementProvider
    {
        IEnumerable<MapElement> MapElements { get; }

        event Action Changed;

        Error Save(IEnumerable<MapElement> newMapElements);
    }
}
