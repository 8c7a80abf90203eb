namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// One reference found by a search: the searched entity that was found, and the entity whose configuration refers to it.
    /// </summary>
    public class EntityReferenceSearchResult
    {
        public EntityReferenceSearchResult(EntityReferenceSearchResultType type, LightweightEntity foundEntity, LightweightEntity referenceEntity)
        {
            Type = type;
            FoundEntity = foundEntity;
            ReferenceEntity = referenceEntity;
        }

        public EntityReferenceSearchResultType Type { get; }

        public EntityReferenceSearchResultType ResultType => Type;

        public LightweightEntity FoundEntity { get; }

        public LightweightEntity ReferenceEntity { get; }
    }
}
