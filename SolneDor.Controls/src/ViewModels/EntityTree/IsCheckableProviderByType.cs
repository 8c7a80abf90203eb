using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// A command which checks if an entity type matches a <see cref="EntityType"/>.
    /// </summary>
    public class IsCheckableProviderByType : IIsCheckableProvider
    {
        private readonly EntityType _type;

        /// <summary>
        /// Creates a new <see cref="IsCheckableProviderByType"/>.
        /// </summary>
        /// <param name="type">The <see cref="EntityType"/> to check for when asking to a <see cref="ILightweightEntity"/>
        /// if it is checkable using <see cref="IsCheckable(ILightweightEntity)"/>.</param>
        public IsCheckableProviderByType(EntityType type)
        {
            // The type is fixed at construction and cannot change later.
            _type = type;
        }

        /// <inheritdoc/>
        public bool IsCheckable(ILightweightEntity entity)
        {
            // Subtypes also match, so one provider for a base type makes every derived type
            // checkable.
            return entity.IsEqualOrSubtypeOf(_type);
        }
    }
}
