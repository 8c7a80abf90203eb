/*
 * Pure function returning tooltip text for a lightweight entity.
 */
using JetBrains.Annotations;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    public interface IToolTipProvider
    {
        [Pure]
        string GetToolTip(ILightweightEntity entity);
    }
}
