/*
 * Builds the event manager's configuration layer from a general page and three system-event pages
 * (error, warning, info), guarded by the system-configuration rights. The three system-event pages
 * share one type and differ only in caption and key string, and this layer disposes them. Saving
 * runs the base save first. Only when that save succeeds and the general page reports a changed
 * auto-deletion frequency does it announce an EventStorageChanged event through the installation's
 * event agent.
 */
using System;
using SolneDor.Base;
using SolneDor.ConfigurationUI.ViewModels;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ConfigurationViewModel for the event manager.
    /// </summary>
    public class EventManagerConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Member
        /// <summary>
        /// Kept as a field so SaveConfiguration can ask it whether the auto-deletion frequency
        /// changed.
        /// </summary>
        private EventManagerGeneralConfigPageViewModel _generalConfigPage;
        /// <summary>
        /// The system-event page fields are kept so Dispose can release them.
        /// </summary>
        private EventManagerSystemEventsConfigPageViewModel _errorConfigPage;
        private EventManagerSystemEventsConfigPageViewModel _warningConfigPage;
        private EventManagerSystemEventsConfigPageViewModel _infoConfigPage;
        #endregion

        #region ConfigSectionViewModel implementation
        /// <summary>
        /// Implementation of the abstract method to create the configs pages required for the ConfigLayer
        /// </summary>        
        protected override void CreateConfigPages()
        {
            // always set the mode here!
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            // now create the config pages
            _generalConfigPage = new EventManagerGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            // Each system-event page gets a translated caption and a fixed key string, here
            // "error"; the warning and info pages follow the same pattern.
            _errorConfigPage = new EventManagerSystemEventsConfigPageViewModel(Resource1.Configuration_EventManager_SystemEvents_Error, "error");
            AddConfigPage(_errorConfigPage);

            _warningConfigPage = new EventManagerSystemEventsConfigPageViewModel(Resource1.Configuration_EventManager_SystemEvents_Warning, "warning");
            AddConfigPage(_warningConfigPage);

            _infoConfigPage = new EventManagerSystemEventsConfigPageViewModel(Resource1.Configuration_EventManager_SystemEvents_Info, "info");
            AddConfigPage(_infoConfigPage);
        }

        /// <summary>
        /// Only on explicit disposal (disposing true) are the three system-event pages disposed,
        /// before the base class releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _errorConfigPage.Dispose();
                _warningConfigPage.Dispose();
                _infoConfigPage.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.ViewSystemConfiguration,
                RightType.EditSystemConfiguration,
                RightType.DeleteSystemConfiguration);
        }

        protected override Error SaveConfiguration()
        {
            Error error = base.SaveConfiguration();
            // Nothing is announced after a failed base save, so a save error never reports a
            // storage change.
            if (error == Error.OK)
            {
                if (_generalConfigPage.AutoDeletionFrequencyChanged)
                {
                    // The event takes the entity agent's NextId, this layer's entity ID, the
                    // current user's ID and the local time, plus the user's Active Directory name
                    // and the installation ID; each value comes from the installation looked up by
                    // InstallationID.
                    EventStorageChanged eventStorageChanged =
                        new EventStorageChanged(InstallationManager.GetInstance().GetInstallation(
                        InstallationID).EntityAgent.NextId,
                            Entity.ID,
                        InstallationManager.GetInstance().GetInstallation(
                        InstallationID).AuthAgent.CurrentUserID,
                        DateTime.Now)
                        {
                            ActiveDirectoryUser = InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserActiveDirectoryName,
                            InstallationID = InstallationID
                        };
                    InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(eventStorageChanged);
                }
            }
            // The base save's result is returned unchanged, whether or not an event was announced.
            return error;
        }
        #endregion
    }
}
