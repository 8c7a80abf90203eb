/*
 * Builds the event manager layer: a general page and three system-event pages, for error, warning
 * and info. Each system-event page is given a caption resource and a key string. Dispose releases
 * the three system-event pages before the base cleanup. Saving runs the base save first. When that
 * succeeds and the general page reports a changed auto-deletion frequency, it announces an
 * EventStorageChanged event on the installation's event agent, tagged with the current user.
 */
using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class EventManagerConfigLayerViewModel : ConfigLayerViewModel
    {
        #region private members
        private EventManagerGeneralConfigPageViewModel _generalConfigPage;
        private EventManagerSystemEventsConfigPageViewModel _errorConfigPage;
        private EventManagerSystemEventsConfigPageViewModel _warningConfigPage;
        private EventManagerSystemEventsConfigPageViewModel _infoConfigPage;
        #endregion

        #region creating of config pages
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;
            _generalConfigPage = new EventManagerGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            // The three system-event pages share one class and differ only in caption and key
            // string.
            _errorConfigPage =
                new EventManagerSystemEventsConfigPageViewModel(
                    Resource1.Configuration_EventManager_SystemEvents_Error, "error");
            AddConfigPage(_errorConfigPage);

            _warningConfigPage = new EventManagerSystemEventsConfigPageViewModel(Resource1.Configuration_EventManager_SystemEvents_Warning, "warning");
            AddConfigPage(_warningConfigPage);

            _infoConfigPage =
                new EventManagerSystemEventsConfigPageViewModel(Resource1.Configuration_EventManager_SystemEvents_Info,
                    "info");
            AddConfigPage(_infoConfigPage);
        }

        /// <summary>
        /// This override disposes only the three system-event pages, and only when disposing is
        /// true; the base dispose always runs last.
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
            return new Tuple<RightType, RightType, RightType>(RightType.EMailSmtpRead, RightType.EMailSmtpWrite, RightType.EMailSmtpDelete);
        }

        #endregion

        protected override Error SaveConfiguration()
        {
            // The event is announced only after the base save returns OK.
            var error = base.SaveConfiguration();
            if (error == Error.OK && _generalConfigPage.AutoDeletionFrequencyChanged)
            {
                // The event gets its ID from the entity agent's NextId. It also carries the layer
                // entity's ID, the current user's ID, the local time and the Active Directory
                // name. The installation is looked up again by InstallationID for each value.
                var evt = new EventStorageChanged(InstallationManager
                   .GetInstance().GetInstallation(InstallationID).EntityAgent.NextId,
                    Entity.ID,
                    InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserID, DateTime.Now)
                {
                    InstallationID = InstallationID,
                    ActiveDirectoryUser =
                        InstallationManager.GetInstance()
                            .GetInstallation(InstallationID)
                            .AuthAgent.CurrentUserActiveDirectoryName
                };
                InstallationManager
                    .GetInstance()
                    .GetInstallation(InstallationID).EventAgent.Announce(evt);
            }
            // The base save's error is returned as is; announcing the event does not change it.
            return error;
        }
    }
}
