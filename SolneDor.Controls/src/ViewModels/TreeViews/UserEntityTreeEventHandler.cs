/*
 * Refreshes a fixed set of tree view models when installation events concern the signed-in user.
 * It subscribes to HeavyweightEventReceived in the constructor and unsubscribes only in Dispose,
 * so updates continue until it is disposed. A sharing change triggers an update when the current
 * user's ID is among the affected users or groups, and an entity change when the current user is
 * its source. Both call Update on every view model with the installation ID and that user ID;
 * other event types are ignored.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class UserEntityTreeEventHandler : IDisposable
    {
        #region variables
        private readonly IInstallationRepository _installationRepository;
        private readonly List<IUpdateableTreeViewModel> _treeViewModels;
        #endregion

        #region constructor
        internal UserEntityTreeEventHandler(IInstallationRepository installationRepository, IEnumerable<IUpdateableTreeViewModel> treeViewModels)
        {
            _installationRepository = installationRepository;
            // Copied into a list, so later changes to the passed sequence do not alter which view
            // models are updated.
            _treeViewModels = treeViewModels.ToList();

            _installationRepository.HeavyweightEventReceived += OnHeavyweightEventReceived;
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            _installationRepository.HeavyweightEventReceived -= OnHeavyweightEventReceived;
        }
        #endregion

        #region private methods
        private void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            switch (evt.Type)
            {
                case EventType.EntitySharingChanged:
                    // The cast relies on every event of type EntitySharingChanged being an
                    // instance of that class.
                    HandleEntitySharingChanged((BusinessLogic.HeavyweightEvents.EntitySharingChanged)evt);
                    break;
                case EventType.EntityChanged:
                    HandleEntityChanged(evt);
                    break;
            }
        }

        private void HandleEntitySharingChanged(BusinessLogic.HeavyweightEvents.EntitySharingChanged entitySharingChanged)
        {
            // Events for installations the repository has no facade for are ignored.
            if (_installationRepository.GetInstallationFacade(entitySharingChanged.InstallationID) != null)
            {
                var currentUserID = _installationRepository.GetInstallationFacade(entitySharingChanged.InstallationID).AuthAgent.CurrentUserID;
                if (entitySharingChanged.AffectedUsersOrGroups.Contains(currentUserID))
                {
                    UpdateAll(entitySharingChanged.InstallationID, currentUserID);
                }
            }
        }

        private void HandleEntityChanged(HeavyweightEvent evt)
        {
            if (_installationRepository.GetInstallationFacade(evt.InstallationID) != null && evt.SourceID == _installationRepository.GetInstallationFacade(evt.InstallationID).AuthAgent.CurrentUserID)
            {
                UpdateAll(evt.InstallationID, evt.SourceID);
            }
        }

        private void UpdateAll(Guid installationID, long userID)
        {
            _treeViewModels.ForEach(vm => vm.Update(installationID, userID));
        }
        #endregion
    }
}
