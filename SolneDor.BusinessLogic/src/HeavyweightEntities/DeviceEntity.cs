/*
 * Serializable heavyweight entity that adds a public REID value; the parameterless constructor
 * gives ID -1, name "unnamed", type Device and media ID -1.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class DeviceEntity : HeavyweightEntity
    {
        public long REID;

        public DeviceEntity() : this(-1, "unnamed", EntityType.Device, -1)
        {
        }

        public DeviceEntity(long id, string name, EntityType type, long mediaID) : base(id, name, type, mediaID)
        {
        }        
    }
}
