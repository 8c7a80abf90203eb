using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// Every node of the tree can be checked; the filter decides which entities are shown at all.
    /// </summary>
    public class AllIsCheckableProvider : IIsCheckableProvider
    {
        public bool IsCheckable(ILightweightEntity entity)
        {
            return true;
        }
    }
}
