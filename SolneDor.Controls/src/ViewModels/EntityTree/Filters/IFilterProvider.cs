/*
 * Predicate deciding whether a lightweight entity passes a filter; marked Pure, so it should have
 * no side effects.
 */
using JetBrains.Annotations;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree.Filters
{
    public interface IFilterProvider
    {
        [Pure]
        bool IsValid(ILightweightEntity entity);
    }
}
