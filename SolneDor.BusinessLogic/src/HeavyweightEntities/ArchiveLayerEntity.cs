/*
 * Archive layer entity with no data of its own, built with ID -1 and MediaID -1.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class ArchiveLayerEntity : HeavyweightEntity
    {
        public ArchiveLayerEntity() : base(-1, "ArchiveLayer", EntityType.ARCHIVE_LAYER, -1)
        {
        }
    }
}
