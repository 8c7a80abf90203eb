using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// Provides comment for display mode change
    /// </summary>
    internal class ChangeModeCommentProvider
    {
        private readonly IInstallationRepository _installationRepository;
        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly IDialogService _dialogService;

        internal ChangeModeCommentProvider(
            IInstallationRepository installationRepository,
            IDispatcherWrapper dispatcherWrapper,
            IDialogService dialogService)
        {
            _installationRepository = installationRepository;
            _dispatcherWrapper = dispatcherWrapper;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Creates Dialog if user comment provider is required.
        /// Returns user comment from dialog.
        /// Returns Empty string if no user comment is required or users cancels dialog.
        /// </summary>
        /// <param name="displayMode">Target display mode change</param>
        /// <returns>user comment</returns>
        internal string GetCommentFromDialog(DisplayMode displayMode)
        {
            // Modes other than archive, export and machine mode never show the dialog.
            if (!IsUserCommentRequired(displayMode))
            {
                return string.Empty;
            }

            var inputResult = GetUserComment();
            // A cancelled dialog returns an empty string, the same as when no comment is needed,
            // so callers cannot tell the two cases apart.
            if (inputResult.Result != VmsDialogResult.OK)
            {
                return string.Empty;
            }

            return inputResult.Input;
        }

        /// <summary>
        /// Creates and shows dialog if user comment should be provided.
        /// </summary>
        /// <returns>InputResult with result and entered user comment</returns>
        internal InputResult GetUserComment()
        {
            // Callers may be on a worker thread. The dialog is then created and shown on the
            // dispatcher thread, and the caller waits for its result.
            if (!this._dispatcherWrapper.CheckAccess())
            {
                return (InputResult)this._dispatcherWrapper.Invoke(
                    (System.Func<InputResult>)this.GetUserComment);
            }

            GetCommentViewModel viewModel = new GetCommentViewModel();

            GetCommentView changeModeComment = new GetCommentView()
            {
                DataContext = viewModel,
                Owner = _dialogService.DefaultOwnerWindow,
            };
            // Only an explicit true counts as OK; false and null both map to Cancel. The entered
            // comment is returned even on Cancel.
            return new InputResult(
                this._dialogService.ShowDialog(changeModeComment) == true
                    ? VmsDialogResult.OK
                    : VmsDialogResult.Cancel, 
                viewModel.Comment);
        }

        /// <summary>
        /// Determines if user should be asked for a comment, when activating archive/export/machine mode.
        /// </summary>
        /// <param name="newMode">target mode</param>
        /// <returns></returns>
        internal bool IsUserCommentRequired(DisplayMode newMode)
        {
            if (!(newMode.Equals(DisplayMode.archive) || 
                  newMode.Equals(DisplayMode.exportMode) || 
                  newMode.Equals(DisplayMode.machineMode)))
            {
                return false;
            }

            // A single installation that requires a comment is enough. Installations without a
            // facade are skipped.
            return _installationRepository.GetInstallationIDs()
                .Select(id => _installationRepository.GetInstallationFacade(id))
                .Any(i => i != null && i.AuthAgent.CurrentUserCommentNecessaryForArchiveMode());
        }
    }
}
