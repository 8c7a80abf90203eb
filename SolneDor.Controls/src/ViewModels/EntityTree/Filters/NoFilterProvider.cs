using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree.Filters
{
    /// <summary>
    /// A filter provider which filters nothing.
    /// </summary>
    public class NoFilterProvider : IFilterProvider
    {
        /// <summary>
        /// Tests, if the given <see cref="ILightweightEntity"/> object passes the filter.
        /// </summary>
        /// <param name="entity">The <see cref="ILightweightEntity"/> which should be filtered.</param>
        /// <returns>True, if the <see cref="ILightweightEntity"/> object does pass the filter, otherwise false.</returns>
        public bool IsValid(ILightweightEntity entity)
        {
            // Used as the builder default, so every entity passes unless another filter is set.
            return true;
        }
    }
}
