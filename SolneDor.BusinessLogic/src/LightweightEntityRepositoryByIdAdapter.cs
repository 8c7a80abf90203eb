/*
 * Answers lookups by ID by passing each request straight to the entity agent's lightweight entity
 * lookup, with no caching or checks.
 */
namespace SolneDor.BusinessLogic
{
    public class LightweightEntityRepositoryByIdAdapter : ILightweightEntityRepositoryById
    {
        private readonly IEntityAgent _entityAgent;

        public LightweightEntityRepositoryByIdAdapter(IEntityAgent entityAgent)
        {
            _entityAgent = entityAgent;
        }

        public ILightweightEntity Get(long id)
        {
            return _entityAgent.GetLightweightEntity(id);
        }
    }
}
