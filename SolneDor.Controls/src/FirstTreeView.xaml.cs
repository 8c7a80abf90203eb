/*
 * Code-behind for a tree user control: it scrolls each selected item into view, passes left-button
 * down and mouse-up to the EntityTreeViewModel held in DataContext, and swallows double-clicks.
 * While the mouse moves over the tree, a live preview window is shown for camera nodes under the
 * pointer when Ctrl is held and the preview setting is on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Helpers;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
    public partial class FirstTreeView : System.Windows.Controls.UserControl
    {
        public FirstTreeView()
        {
            this.InitializeComponent();
        }

        private void UserLiveTree_Selected(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the element that raised the selection; one that is not a
            // FrameworkElement has no BringIntoView, so it is skipped.
            var fe = e.OriginalSource as FrameworkElement;
            if (fe == null)
                return;

            fe.BringIntoView();
        }

        /// <summary>
        /// Both forwarding handlers do nothing when DataContext is not an EntityTreeViewModel.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as EntityTreeViewModel)?.OnMouseDown(sender, e);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as EntityTreeViewModel)?.OnMouseUp(sender, e);
        }

        private void UserLiveTree_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // With the setting off, each mouse move closes any open preview.
            if (!Base.Configuration.ConfigurationManager.Conf.EnablePreviewCameraGridObjectsInTree)
            {
                ApplicationViewModel.ViewModel.PreviewWindowHandling.HidePreviewWindow();
                return;
            }

            // No Preview if CTRL key is not pressed by default
            if (!KeyboardHelper.IsControlKeyDown())
            {
                ApplicationViewModel.ViewModel.PreviewWindowHandling.HidePreviewWindow();
                return;
            }

            // Only a TextBlock whose DataContext is an EntityTreeNodeViewModel can open a preview;
            // a TextBlock bound to anything else leaves the window as it is.
            TextBlock textblock = e.MouseDevice.DirectlyOver as TextBlock;

            if (textblock != null)
            {
                var treenode = textblock.DataContext as EntityTreeNodeViewModel;

                if (treenode != null)
                {
                    InstallationFacade ins = InstallationManager.GetInstance().GetInstallation(treenode.InstallationID);
                    if (ins == null)
                    {
                        ApplicationViewModel.ViewModel.PreviewWindowHandling.HidePreviewWindow();
                        return;
                    }

                    // Non-camera nodes return without hiding, so an open preview stays while the
                    // pointer rests on their text.
                    if (!treenode.EntityModel.IsEqualOrSubtypeOf(Base.EntityType.CAMERA))
                        return;

                    ApplicationViewModel.ViewModel.PreviewWindowHandling.PreviewWindowMouseMove(
                        new PlaybackSetting(treenode.EntityModel.ID, Base.StreamMode.LIVE, 0.0f, 0, 0), e.MouseDevice.GetPosition(UserLiveTree), this);
                }
            }
            else
            {
                ApplicationViewModel.ViewModel.PreviewWindowHandling.HidePreviewWindow();
            }
        }


        private void UserLiveTree_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the double-click from travelling further along its
            // route.
            e.Handled = true;
        }
    }
}
