namespace SolneDor.Media.ServerBasedMotionDetection
{
    using System.Collections.ObjectModel;

    using SolneDor.Media.ServerBasedMotionDetection.VcaFilters;

    /// <summary>
    /// The filter pipeline.
    /// </summary>
    public class FilterPipeline
    {
		/// <summary>
		/// Filters run in the order they were added, and each one gets the previous filter's
		/// output.
		/// </summary>
		private Collection<Filter> _filters;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterPipeline"/> class.
        /// </summary>
        public FilterPipeline()
        {
            _filters = new Collection<Filter>();
        }

        /// <summary>
        /// The add filter.
        /// </summary>
        /// <param name="filter">
        /// The filter.
        /// </param>
        public void Add(Filter filter)
        {
			this._filters.Add(filter);
        }

        /// <summary>
        /// The apply.
        /// </summary>
        /// <param name="image">
        /// The image.
        /// </param>
        /// <returns>
        /// The <see cref="FilterImage"/>.
        /// </returns>
        public FilterImage Apply(FilterImage image)
        {
            // With no filters the input image is returned unchanged.
            var currentImage = image;
            for (int i = 0; i < this._filters.Count; i++)
            {
				currentImage = this._filters[i].Apply(currentImage);
            }

            return currentImage;
        }
    }
}
