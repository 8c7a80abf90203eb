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
    /// Live tree filter, which hides null and unlisted types. Order matters: a VideoSource_ARCHIVE
    /// subtype is hidden even when it also matches VideoSource.
    /// </summary>
    protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
    {
      if (entity == null)
        return false;
      // Path and PathBranch bypass the enabled check and need any one of the three live rights.
      if (entity.Type == EntityType.Path || entity.Type == EntityType.PathBranch)
        return entity.CurrentUserHasRight(RightType.RT_SetTemporaryDiscardHour) || entity.CurrentUserHasRight(RightType.RT_SetVideoFilter) || entity.CurrentUserHasRight(RightType.RT_DisplayLiveVideo);
      if (!entity.InheritedEnabled)
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.GridLayer))
        return entity.CurrentUserHasRight(RightType.RT_SetTemporaryDiscardHour);
      if (entity.IsEqualOrSubtypeOf(EntityType.Layout))
        return entity.CurrentUserHasRight(RightType.RT_SetVideoFilter);
      if (entity.IsEqualOrSubtypeOf(EntityType.WebPage))
        return entity.CurrentUserHasRight(RightType.RT_DisplayLiveVideo);
      if (entity.IsEqualOrSubtypeOf(EntityType.VideoSource_ARCHIVE))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.VideoSource))
        return entity.CurrentUserHasRight(RightType.RT_DisplayLiveVideo);
      return false;
    }
  }
}
