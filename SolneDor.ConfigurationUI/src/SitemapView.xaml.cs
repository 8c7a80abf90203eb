/*
 * Window code-behind for a sitemap tree that runs an integrity check on a worker task, reports the
 * outcome, and forwards tree mouse clicks to the tree view model. DataContext is expected to be a
 * SitemapViewModel whose TreeViewModel is an EntityTreeViewModel. The check's continuation may run
 * off the UI thread, so the callback re-enters itself through the Dispatcher before touching the
 * cursor or dialogs.
 */
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaktionslogik für SitemapView.xaml
    /// </summary>
    public partial class SitemapView : ResizableWindowBase
    {
        public SitemapView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if DataContext is another type, and calling UpdateConfiguration throws
        /// if DataContext is null; the update runs before the base close.
        /// </summary>
        protected override void CloseWindow()
        {
            ((SitemapViewModel)DataContext).UpdateConfiguration();
            base.CloseWindow();
        }

        private void IntegrityCheck_Click(object sender, RoutedEventArgs e)
        {
            // The installation, agent and checker are resolved on the UI thread, so the task only
            // captures ready objects.
            Guid id = ApplicationViewModel.ViewModel.ConfigModeInstallationID;
            var inst = BusinessLogic.InstallationManager.GetInstance().GetInstallation(id);
            var agent = inst.EntityAgent;
            var check = new ConfigModeIntegrityCheck();

            // The wait cursor is reset only in the callback, on the success, empty and error
            // paths.
            Base.DelegateUtils.SetWaitCursor();
            // The task is created unstarted so the continuation can be attached before Start.
            var task = new System.Threading.Tasks.Task<System.Collections.Generic.List<ConfigModeIntegrityCheckResult>>(() =>
            {
                return check.Check(agent);
            });

            // The continuation runs whether the check returned or threw, hence the thread and
            // exception checks in the callback.
            task.ContinueWith(IntegrityCheck_Callback);
            task.Start();
        }

        private void IntegrityCheck_Callback(Task<System.Collections.Generic.List<ConfigModeIntegrityCheckResult>> task)
        {
            // Off the UI thread, this method runs again synchronously on the dispatcher, and the
            // outer call stops here.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action<Task<System.Collections.Generic.List<ConfigModeIntegrityCheckResult>>>)IntegrityCheck_Callback, task);
                return;
            }

            Base.DelegateUtils.ResetWaitCursor();

            // On a faulted task the exception message is shown and Result is never read, because
            // reading it would throw.
            if (task.Exception != null)
            {
                VmsDialogs.ShowError(this, Resource1.ErrorException, task.Exception.Message, null);
                return;
            }

            // An empty list gives only an info box; otherwise an owned, non-modal window lists the
            // results.
            if (task.Result.Count == 0)
            {
                VmsDialogs.ShowInfo(this, Resource1.IntegrityCheckNoProblems, string.Empty);
                return;
            }

            var view = new ConfigModeIntegrityCheckView
            {
                DataContext = new ConfigModeIntegrityCheckViewModel(task.Result),
                Owner = this
            };
            view.Show();
        }

        private void OnLeftButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The tree's current selection is copied into the view model before forwarding, so the
            // view model acts on the node selected in the UI.
            var viewModel = DataContext as SitemapViewModel;
            if (viewModel != null)
            {
                var treeViewModel = (EntityTreeViewModel)viewModel.TreeViewModel;
                treeViewModel.SelectedEntry = SitemapTreeView.SelectedItem as EntityTreeNodeViewModel;
                treeViewModel.OnMouseUp(sender, e);
            }
        }

        private void OnLeftButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as SitemapViewModel;
            if (viewModel != null)
            {
                var treeViewModel = (EntityTreeViewModel)viewModel.TreeViewModel;
                treeViewModel.SelectedEntry = SitemapTreeView.SelectedItem as EntityTreeNodeViewModel;
                treeViewModel.OnMouseDown(sender, e);
            }
        }

        /// <summary>
        /// Handling the preview (tunneling) event keeps the double-click from reaching the tree
        /// items.
        /// </summary>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Prevent from Expanding!
            e.Handled = true;
        }
    }
}
