/*
 * Holds a list of map elements as a heavyweight entity; the list starts empty, not null.
 */
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AdvancedMapElementList : HeavyweightEntity
    {
        public List<MapElement> MapElements { get; set; } = new List<MapElement>();
    }
}
