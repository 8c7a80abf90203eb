using JetBrains.Annotations;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    /// Entity visibility check used by MapMainViewModel
    /// </summary>
    public interface IEntityVisibilityCheck
    {
        /// <summary>
        /// Checks whether the given lightweight entity is visible
        /// </summary>
        /// <param name="entity">lightweight entity which visibility will be checked</param>
        /// <returns>true if the given entity is visible otherwise false</returns>
        [Pure]
        bool IsVisible(ILightweightEntity entity);
    }
}
