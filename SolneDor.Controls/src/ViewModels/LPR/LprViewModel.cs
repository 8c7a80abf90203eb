/*
 * Wires the LPR result-list view model to the details view model: once Init runs, selecting an
 * event in the list updates the details, and the LPR controller's archive-time changes call the
 * details' ShowInfo. Both child view models are created in the constructor, so only Init and
 * Dispose change subscriptions.
 */
using System;
using SolneDor.Base;
using SolneDor.Base.Statistics;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.LPR;

namespace SolneDor.Controls.ViewModels.LPR
{
    public class LprViewModel : IDisposable
    {
        public LprResultViewModel LprResultViewModel { get; protected set; }

        public LprModeResultDetailsViewModel LprDetailsViewModel { get; protected set; }

        public LprViewModel()
        {
            // Start and Stop share the same category and label, so this pair times only the
            // creation of the two child view models.
            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel lpr");
            LprResultViewModel = new LprResultViewModel(InstallationManager.GetInstance(), new DefaultDialogService());
            LprDetailsViewModel = new LprModeResultDetailsViewModel();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel lpr");
        }

        public void Dispose()
        {
            // Mirrors Init: detaches both handlers so the controller does not keep this view model
            // alive.
            LprResultViewModel.SelectionChanged -= LprResultViewModel_EventSelectionChanged;
            if (ApplicationViewModel.ViewModel?.LPRController != null)
            {
                ApplicationViewModel.ViewModel.LPRController.CurrentArchiveTimeChanged -= LprDetailsViewModel.ShowInfo;
            }
        }

        public Error Init(Guid installationID)
        {
            // Both children are initialised before any handler is attached, so no forwarded event
            // reaches the details before it has the installation.
            LprResultViewModel.Init(installationID);
            LprDetailsViewModel.Init(installationID);
            // Removing before adding keeps a single subscription when Init is called more than
            // once.
            LprResultViewModel.SelectionChanged -= LprResultViewModel_EventSelectionChanged;
            LprResultViewModel.SelectionChanged += LprResultViewModel_EventSelectionChanged;
            // Unlike Dispose, ApplicationViewModel.ViewModel itself is not null-checked here.
            if (ApplicationViewModel.ViewModel.LPRController != null)
            {
                ApplicationViewModel.ViewModel.LPRController.CurrentArchiveTimeChanged -= LprDetailsViewModel.ShowInfo;
                ApplicationViewModel.ViewModel.LPRController.CurrentArchiveTimeChanged += LprDetailsViewModel.ShowInfo;
            }

            // Always returns Error.OK, whatever the child Init calls did.
            return Error.OK;
        }

        private void LprResultViewModel_EventSelectionChanged(LPREventData eventData)
        {
            LprDetailsViewModel.Update(eventData);
        }
    }
}
