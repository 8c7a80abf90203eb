/*
 * User-mode live tree that builds its nodes as UserLiveTreeNodeViewModel. On a click it shows the
 * selected entry's grid layer in Live mode, whatever the current display mode.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
  public class UserLiveTreeViewModel : UserEntityTreeViewModel
  {
    protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
    {
      return (EntityTreeNodeViewModel) new UserLiveTreeNodeViewModel();
    }

    protected override void OnMouseClick()
    {
      base.OnMouseClick();
      EntityTreeNodeViewModel selectedEntry = this.SelectedEntry;
      if (selectedEntry == null)
        return;
      ApplicationViewModel.ViewModel.ShowGridLayer(selectedEntry.InstallationID, selectedEntry.ID, DisplayMode.Live, -1);
    }
  }
}
