using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
  public class UserArchiveTreeNodeViewModel : EntityTreeNodeViewModel
  {
    public UserArchiveTreeNodeViewModel()
    {
    }

    protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
    {
      return (EntityTreeNodeViewModel) new UserArchiveTreeNodeViewModel();
    }

    protected override void ProcessChildModels()
    {
      base.ProcessChildModels();
    }

    /// <summary>
    /// Archive tree filter. Null entities, type 91, disabled entities and any unlisted type are
    /// hidden. Each remaining type needs a specific user right.
    /// </summary>
    protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
    {
      if (entity == null)
        return false;
      if (entity.Type == EntityType.TraceRecording)
        return false;
      // Path and PathBranch are tested before the enabled check, so they are shown even when
      // disabled, provided the user holds any one of the three archive rights.
      if (entity.Type == EntityType.Path || entity.Type == EntityType.PathBranch)
        return entity.CurrentUserHasRight(RightType.RT_SetTemporaryDiscardHour) || entity.CurrentUserHasRight(RightType.RT_SetVideoFilter) || entity.CurrentUserHasRight(RightType.RT_DisplayPublicSequences);
      if (!entity.InheritedEnabled)
        return false;
      // VideowallLayout is tested before GridLayer, Layout, VideoSource and AudioSource, so a
      // VideowallLayout subtype stays hidden even when it also matches one of those.
      if (entity.IsEqualOrSubtypeOf(EntityType.VideowallLayout))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.GridLayer))
        return entity.CurrentUserHasRight(RightType.RT_SetTemporaryDiscardHour);
      if (entity.IsEqualOrSubtypeOf(EntityType.Layout))
        return entity.CurrentUserHasRight(RightType.RT_SetVideoFilter);
      if (entity.IsEqualOrSubtypeOf(EntityType.VideoSource))
        return entity.CurrentUserHasRight(RightType.RT_DisplayPublicSequences);
      if (entity.IsEqualOrSubtypeOf(EntityType.AudioSource))
        return entity.CurrentUserHasRight(RightType.RT_DisplayPublicSequences);
      return false;
    }
  }
}
