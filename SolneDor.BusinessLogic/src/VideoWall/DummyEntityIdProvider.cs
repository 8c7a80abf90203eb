using SolneDor.Base;

namespace SolneDor.BusinessLogic.VideoWall
{
    /// <summary>
    /// Dummy EntityIdProvider which returns always the same id
    /// </summary>
    public class DummyEntityIdProvider : IEntityIdProvider
    {
        /// <summary>
        /// The same value is handed out on every call, so all callers receive one ID.
        /// </summary>
        private readonly long _entityId;

        /// <summary>
        /// ctor
        /// </summary>
        public DummyEntityIdProvider(long entityId)
        {
            _entityId = entityId;
        }

        /// <inheritdoc />
        public ErrorCode GetEntityId(out long entityId)
        {
            entityId = _entityId;
            // Always succeeds; no ID source is consulted.
            return ErrorCode.OK;
        }
    }
}
