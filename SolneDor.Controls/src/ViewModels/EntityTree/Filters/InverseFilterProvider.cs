using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree.Filters
{
    /// <summary>
    /// A filter provider which inverses the result of a given <see cref="IFilterProvider"/> object.
    /// </summary>
    public class InverseFilterProvider : IFilterProvider
    {
        private readonly IFilterProvider _filterProvider;

        /// <param name="filterProvider">The <see cref="IFilterProvider"/> object to inverse.</param>
        public InverseFilterProvider(IFilterProvider filterProvider)
        {
            _filterProvider = filterProvider;
        }

        /// <summary>
        /// Tests, if the given <see cref="ILightweightEntity"/> object passes the filter.
        /// </summary>
        /// <param name="entity">The <see cref="ILightweightEntity"/> which should be filtered.</param>
        /// <returns>True, if the <see cref="ILightweightEntity"/> object does pass the filter, otherwise false.</returns>
        public bool IsValid(ILightweightEntity entity)
        {
            // Passes exactly the entities the wrapped filter rejects, so inverting
            // NoFilterProvider rejects everything.
            return !_filterProvider.IsValid(entity);
        }
    }
}
