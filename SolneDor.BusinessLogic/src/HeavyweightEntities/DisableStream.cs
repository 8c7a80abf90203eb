/*
 * Action entity that disables a stream; the constructors chain to the base with this entity type,
 * defaulting to ID -1, the name "unnamed" and media ID 3004.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class DisableStream : ActionEntity
    {
        public DisableStream()
            : this(-1, "unnamed")
        {
        }

        public DisableStream(long id, string name)
            : this(id, name, 3004)
        {
        }

        public DisableStream(long id, string name, long mediaID)
            : base(id, name, EntityType.DisableStream, mediaID)
        {
        }
    }
}
