/*
 * Pure predicate telling whether a lightweight entity may be checked.
 */
using JetBrains.Annotations;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    public interface IIsCheckableProvider
    {
        [Pure]
        bool IsCheckable(ILightweightEntity entity);
    }
}
