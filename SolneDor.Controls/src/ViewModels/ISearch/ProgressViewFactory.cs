/*
 * Builds the progress window for a running image search. CreateViewModel initialises the view
 * model and hands its time, progress, cancel and cancelled-state members to the search engine.
 * CreateView takes a window from the caller's factory, centres it on its owner, makes it topmost
 * and sets the view model as its data context.
 */
using SolneDor.Base;
using SolneDor.Media;
using System;
using System.Windows;

namespace SolneDor.Controls.ViewModels.ISearch
{
    internal class ProgressViewFactory
    {
        /// <summary>
        /// Only bisection and full search engines are wired up. Any other engine type, or a null
        /// argument, leaves the search without progress callbacks.
        /// </summary>
        private void SetProgressViewModelForSearchEngine(ISearchProgressWindowViewModel viewModel, SolneDor.Media.ISearch iSearch)
        {
            if (iSearch == null || viewModel == null)
            {
                return;
            }
            var iSearchBisection = iSearch as ISearchBisection;
            if (iSearchBisection != null)
            {
                iSearchBisection.UpdateTimeLeft = viewModel.UpdateTimeLeft;
                iSearchBisection.UpdateProgressState = viewModel.UpdateProgressState;
                iSearchBisection.Cancel = viewModel.CancelCommandHandler;
                iSearchBisection.IsCancelled = viewModel.IsCancelled;
                return;
            }
            var iSearchFull = iSearch as ISearchFull;
            if (iSearchFull != null)
            {
                iSearchFull.UpdateTimeLeft = viewModel.UpdateTimeLeft;
                iSearchFull.UpdateProgressState = viewModel.UpdateProgressState;
                iSearchFull.Cancel = viewModel.CancelCommandHandler;
                iSearchFull.IsCancelled = viewModel.IsCancelled;
            }
        }

        internal ISearchProgressWindowViewModel CreateViewModel(SolneDor.Media.ISearch iSearch, Action closeAction)
        {
            var progressViewModel = new ISearchProgressWindowViewModel();
            progressViewModel.Init(closeAction, false);
            SetProgressViewModelForSearchEngine(progressViewModel, iSearch);
            return progressViewModel;
        }

        /// <summary>
        /// The caller supplies the window, so any Window type can serve as the progress view.
        /// </summary>
        internal Window CreateView(Func<Window> createProgressView, ISearchProgressWindowViewModel viewModel)
        {
            var result = createProgressView();
            result.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            result.DataContext = viewModel;
            result.Topmost = true;
            return result;
        }
    }
}
