/*
 * Refreshes the main window view model's installation-related properties whenever a connection
 * state, authorization or license changes. The constructor subscribes to three events and Dispose
 * removes them; each handler ends in the private Update, which moves to the dispatcher thread,
 * builds a facade and an info adapter for each installation, hands them to a new updater, and then
 * checks whether the configuration-mode installation has lost its main core service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels
{
    public class VmsMainWindowViewModelPropertiesUpdateHandler : IDisposable
    {
        private readonly IDispatcherWrapper _dispatcher;
        private readonly IDialogService _dialogService;
        private readonly VmsMainWindowViewModel _viewModel;
        /// <summary>
        /// Called on every refresh, so the warning check uses whichever installation is in
        /// configuration mode at that moment.
        /// </summary>
        private readonly Func<Guid> _getConfigModeInstallationId;
        private readonly IInstallationRepository _installationRepository;
        private readonly LicenseChangeNotification _licenseChangeNotification;

        public VmsMainWindowViewModelPropertiesUpdateHandler(IDispatcherWrapper dispatcher, IDialogService dialogService, IInstallationRepository installationRepository, LicenseChangeNotification licenseChangeNotification, VmsMainWindowViewModel viewModel, Func<Guid> getConfigModeInstallationId)
        {
            this._dispatcher = dispatcher;
            this._dialogService = dialogService;
            _installationRepository = installationRepository;
            this._licenseChangeNotification = licenseChangeNotification;
            this._viewModel = viewModel;
            this._getConfigModeInstallationId = getConfigModeInstallationId;

            // Until Dispose runs, these subscriptions let the repository and notification objects
            // keep this handler and its view model reachable.
            _installationRepository.ConnectionStateChanged += OnConnectionStateChanged;
            _installationRepository.AuthorizationChanged += OnAuthorizationChanged;
            _licenseChangeNotification.LicenseChanged += OnLicenseChanged;
        }

        public void Dispose()
        {
            _installationRepository.ConnectionStateChanged -= OnConnectionStateChanged;
            _installationRepository.AuthorizationChanged -= OnAuthorizationChanged;
            _licenseChangeNotification.LicenseChanged -= OnLicenseChanged;
        }

        /// <summary>
        /// Public refresh over every installation the repository reports, usable without any event.
        /// </summary>
        public void Update()
        {
            Update(_installationRepository.GetInstallationIDs());
        }

        /// <summary>
        /// The changed installation's ID is ignored; all installations are refreshed.
        /// </summary>
        private void OnLicenseChanged(Guid obj)
        {
            Update();
        }

        private void OnAuthorizationChanged(Guid obj)
        {
            Update();
        }

        /// <summary>
        /// While an installation is disconnecting it is left out of the refresh so it no longer
        /// shows as available. Connected and synced states, and states not named here, refresh
        /// with all installations; the other listed states cause no refresh.
        /// </summary>
        private void OnConnectionStateChanged(Guid installationId, ConnectionState newState)
        {
            switch (newState)
            {
                case ConnectionState.Disconnecting:
                    Update(_installationRepository.GetInstallationIDs().Where(id => id != installationId));
                    break;
                case ConnectionState.Connected:
                case ConnectionState.Synced:
                    Update(_installationRepository.GetInstallationIDs());
                    break;
                case ConnectionState.Disconnected:
                case ConnectionState.Initializing:
                case ConnectionState.Connecting:
                case ConnectionState.Syncing:
                    break;
                default:
                    Update(_installationRepository.GetInstallationIDs());
                    break;
            }
        }

        /// <summary>
        /// Called off the dispatcher thread, it re-invokes itself there with the same sequence and
        /// returns, so the view model is only touched on that thread.
        /// </summary>
        private void Update(IEnumerable<Guid> installationIDs)
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(new Action<IEnumerable<Guid>>(Update), installationIDs);
                return;
            }

            var updater = new VmsMainWindowViewModelPropertiesUpdater(_viewModel);

            var facades = new List<IInstallationFacade>();
            var allAdapters = new List<IInstallationInfo>();
            // A filtered sequence from the disconnecting case is evaluated here, after the ID list
            // was fetched; an empty sequence still runs the updater with empty lists.
            foreach (var installationId in installationIDs)
            {
                var facade = _installationRepository.GetInstallationFacade(installationId);
                facades.Add(facade);
                allAdapters.Add(CreateAdapter(facade));
            }

            updater.UpdateUserNameAndServerIP(facades);
            updater.UpdateAvailabilityAndToolTips(allAdapters);
            // Runs on every refresh, so the warning can appear again on each later event while the
            // service stays unavailable.
            ShowConfigModeWarning(allAdapters, _getConfigModeInstallationId());
        }

        private void ShowConfigModeWarning(List<IInstallationInfo> adapters, Guid configModeInstallationID)
        {
            // No warning when the configuration-mode installation is not in the list, such as one
            // that is disconnecting.
            var configurationAdapter = adapters.FirstOrDefault(a => a.InstallationId == configModeInstallationID);
            if (configurationAdapter != null && !configurationAdapter.MainCoreServiceAvailable)
            {
                _dialogService.ShowWarning(SolneDor.TextResources.Resource1.ConfigurationCSMNotAvailableMessage, SolneDor.TextResources.Resource1.ConfigurationCSMNotAvailableDescription);
            }
        }

        private IInstallationInfo CreateAdapter(IInstallationFacade facade)
        {
            var adapter = new InstallationInfoAdapter(facade);
            try
            {
                // A failing update is logged and the adapter still returned, so one bad
                // installation does not stop the refresh of the others.
                adapter.Update();
            }
            catch (Exception e)
            {
                Log.Error(nameof(CreateAdapter), e.GetType().Name + " " + e.Message + " " + Environment.NewLine + " " + e.StackTrace);
            }

            return adapter;
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 
    }
}
