using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree.Filters
{
    /// <summary>
    /// A <see cref="IFilterProvider"/> which checks the super types of an entity against a set of given
    /// <see cref="EntityType"/> object.
    /// </summary>
    public class EntityTypeFilterProvider : IFilterProvider
    {
        private readonly List<EntityType> _entityTypes;

        /// <summary>
        /// Initializes a new <see cref="EntityTypeFilterProvider"/> object.
        /// </summary>
        /// <param name="entityTypes">The <see cref="EntityType"/> objects to filter.</param>
        public EntityTypeFilterProvider(List<EntityType> entityTypes)
        {
            // The list is kept, not copied, so later changes by the caller affect filtering.
            _entityTypes = entityTypes;
        }

        /// <summary>
        /// Initializes a new <see cref="EntityTypeFilterProvider"/> object.
        /// </summary>
        /// <param name="entityType">The <see cref="EntityType"/> object to filter.</param>
        public EntityTypeFilterProvider(EntityType entityType)
        {
            _entityTypes = new List<EntityType> { entityType };
        }

        /// <summary>
        /// Tests, if the given <see cref="ILightweightEntity"/> object is of one of the given filter types.
        /// </summary>
        /// <param name="entity">The <see cref="ILightweightEntity"/> which should be filtered.</param>
        /// <returns>True, if the <see cref="ILightweightEntity"/> object is of one if the given filter types, otherwise false.</returns>
        public bool IsValid(ILightweightEntity entity)
        {
            // An entity passes if it is, or derives from, any listed type; an empty list lets
            // nothing pass.
            return _entityTypes.Any(entity.IsEqualOrSubtypeOf);
        }
    }
}
