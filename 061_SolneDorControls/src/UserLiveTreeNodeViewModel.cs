using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
  public class UserLiveTreeNodeViewModel : EntityTreeNodeViewModel
  {
    public UserLiveTreeNodeViewModel()
    {
    }

    protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
    {
      return (EntityTreeNodeViewModel) new UserLiveTreeNodeViewModel();
    }

    /// <summary>
    /// Live tree filter, which hides null and unlisted types. Order matters: a 219800 subtype is
    /// hidden even when it also matches 210.
    /// </summary>
    protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
    {
      if (entity == null)
        return false;
      // Types 30 and 3012 bypass the enabled check and need any one of the three live rights.
      if (entity.Type == (EntityType) 30L || (long) entity.Type == 3012L)
        return entity.CurrentUserHasRight(RightType.RT_SetTemporaryDiscardHour) || entity.CurrentUserHasRight(RightType.RT_SetVideoFilter) || entity.CurrentUserHasRight(RightType.RT_DisplayLiveVideo);
      if (!entity.InheritedEnabled)
        return false;
      if (entity.IsEqualOrSubtypeOf((EntityType) 65L))
        return entity.CurrentUserHasRight(RightType.RT_SetTemporaryDiscardHour);
      if (entity.IsEqualOrSubtypeOf((EntityType) 75L))
        return entity.CurrentUserHasRight(RightType.RT_SetVideoFilter);
      if (entity.IsEqualOrSubtypeOf((EntityType) 74L))
        return entity.CurrentUserHasRight(RightType.RT_DisplayLiveVideo);
      if (entity.IsEqualOrSubtypeOf((EntityType) 219800L))
        return false;
      if (entity.IsEqualOrSubtypeOf((EntityType) 210L))
        return entity.CurrentUserHasRight(RightType.RT_DisplayLiveVideo);
      return false;
    }
  }
}
