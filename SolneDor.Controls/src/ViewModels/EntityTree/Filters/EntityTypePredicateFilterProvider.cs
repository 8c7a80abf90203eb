using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree.Filters
{
    /// <summary>
    /// A <see cref="IFilterProvider"/> which asks a check of the entity's <see cref="EntityType"/>, the form in
    /// which the configuration pages hand their trigger and action filters to the activity trees.
    /// </summary>
    public class EntityTypePredicateFilterProvider : IFilterProvider
    {
        private readonly Func<EntityType, bool> _isValidType;

        private EntityTypePredicateFilterProvider(Func<EntityType, bool> isValidType)
        {
            _isValidType = isValidType;
        }

        /// <summary>
        /// The filter for the given check, or null (no filter) when no check is given.
        /// </summary>
        public static IFilterProvider From(Func<EntityType, bool> isValidType)
        {
            return isValidType == null ? null : new EntityTypePredicateFilterProvider(isValidType);
        }

        /// <inheritdoc />
        public bool IsValid(ILightweightEntity entity)
        {
            return _isValidType(entity.Type);
        }
    }
}
