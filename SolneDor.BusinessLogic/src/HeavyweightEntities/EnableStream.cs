/*
 * Action entity that enables a stream; the constructors chain to the base with this entity type,
 * defaulting to ID -1, "unnamed" and media ID 3004.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class EnableStream : ActionEntity
    {
        public EnableStream()
            : this(-1, "unnamed")
        {
        }

        public EnableStream(long id, string name)
            : this(id, name, 3004)
        {
        }

        public EnableStream(long id, string name, long mediaID)
            : base(id, name, EntityType.EnableStream, mediaID)
        {
        }
    }
}
