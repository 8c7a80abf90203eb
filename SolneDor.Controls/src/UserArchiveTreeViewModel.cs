/*
 * User-mode archive tree that builds its nodes as UserArchiveTreeNodeViewModel. On a click it
 * shows the selected entry's grid layer in the application's current display mode.
 */
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
  public class UserArchiveTreeViewModel : UserEntityTreeViewModel
  {
    public UserArchiveTreeViewModel(bool offlineMode) : base(offlineMode)
    {
    }

    protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
    {
      return (EntityTreeNodeViewModel) new UserArchiveTreeNodeViewModel();
    }

    protected override void OnMouseClick()
    {
      base.OnMouseClick();
      EntityTreeNodeViewModel selectedEntry = this.SelectedEntry;
      // A click with no selection does nothing.
      if (selectedEntry == null)
        return;
      ApplicationViewModel.ViewModel.ShowGridLayer(selectedEntry.InstallationID, selectedEntry.ID, ApplicationViewModel.ViewModel.CurrentDisplayMode, -1);
    }
  }
}
