using System.Collections.Generic;

using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree.Filters
{
    /// <summary>
    /// A filter provider which filters an <see cref="ILightweightEntity"/> object against a set of filters.
    /// </summary>
    public class FilterProviderAndComposite : IFilterProvider
    {
        private readonly List<IFilterProvider> _filters;

        /// <param name="filters">The <see cref="IFilterProvider"/> objects used to filter a <see cref="ILightweightEntity"/>.</param>
        public FilterProviderAndComposite(List<IFilterProvider> filters)
        {
            // The list is kept, not copied.
            _filters = filters;
        }

        /// <summary>
        /// Tests, if the given <see cref="ILightweightEntity"/> object passes all filters.
        /// </summary>
        /// <param name="entity">The <see cref="ILightweightEntity"/> which should be filtered.</param>
        /// <returns>True, if the <see cref="ILightweightEntity"/> object does pass all filters, otherwise false.</returns>
        public bool IsValid(ILightweightEntity entity)
        {
            // Stops at the first failing filter, so later filters are not called; an empty list
            // lets everything pass.
            foreach (IFilterProvider borderFilter in _filters)
            {
                if (!borderFilter.IsValid(entity))
                    return false;
            }

            return true;
        }
    }
}
