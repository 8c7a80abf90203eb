/*
 * Builds a fully wired advanced export view model, and turns on its analytics controller only when
 * a configured server can be reached and logged into. Every Create call first rebuilds the REST
 * data service in EnableDetectionMode, then blocks on ConnectToBviServer, which reads that
 * service, so the two must run in that order. The connect-and-login outcome is kept in
 * _detectionModeAvailable and decides whether analytics are activated. One archive grid controller
 * is created per call and shared by the archive wrapper, the camera factory, the player and the
 * shape control, so they all act on the same archive state.
 */
using DevExpress.Mvvm.POCO;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.UI.Controller;
using Lanratra.Export.Advanced.UI.ViewModels;
using Lanratra.Player.PlayerControl.ViewModels;
using Lanratra.Player.Player.ViewModels;
using Lanratra.Shared.UI.Contract.Dialogs.Interfaces;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.Controls.Export;
using SolneDor.Controls.Export.Wrappers;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VMS.Contract.Controller;
using BVI.DataAccess.Config;
using BVI.DataAccess.Interfaces;
using BVI.DataAccess.Interfaces.DataServices;
using BVI.DataAccess.REST;
using BVI.DataAccess.REST.Client;
using BVI.DataAccess.REST.Channels;
using BVI.DataAccess.REST.EntityMapping;
using BVI.DataAccess.REST.Config;
using SolneDor.Controls;

namespace SolneDor.Controls.ViewModels.Export
{
    public class AdvancedExportViewModelFactory : IAdvancedExportViewModelFactory, IDisposable
    {
        private readonly Lanratra.Shared.UI.Contract.Dialogs.Interfaces.IDialogService _dialogService;
        private readonly IEntityAgent _entityAgent;
        private readonly IExportController _exportController;
        private readonly IExportManagerViewModel _exportManagerViewModel;
        /// <summary>
        /// Not called here; it is handed unchanged to each created view model.
        /// </summary>
        private readonly Action _onOpenExportManager;

        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(AdvancedExportViewModelFactory));

        /// <summary>
        /// Overwritten by each Create call; it is true only when both connect and login succeeded.
        /// </summary>
        private bool _detectionModeAvailable;
        /// <summary>
        /// Chosen by the last ConnectToBviServer call; it is left unchanged when no server entities
        /// are returned.
        /// </summary>
        private BviServerConfig _bviServerEntity;
        /// <summary>
        /// Replaced by every EnableDetectionMode call; ConnectToBviServer and the created view
        /// model both use the instance current at that time.
        /// </summary>
        private IDataService _dataService;

        public AdvancedExportViewModelFactory(Lanratra.Shared.UI.Contract.Dialogs.Interfaces.IDialogService dialogService, IEntityAgent entityAgent,
            IExportController exportController, IExportManagerViewModel exportManagerViewModel, Action onOpenExportManager)
        {
            // Each dependency is checked, so a null argument fails at construction rather than
            // later in Create.
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _entityAgent = entityAgent ?? throw new ArgumentNullException(nameof(entityAgent));
            _exportController = exportController ?? throw new ArgumentNullException(nameof(exportController));
            _exportManagerViewModel = exportManagerViewModel ?? throw new ArgumentNullException(nameof(exportManagerViewModel));
            _onOpenExportManager = onOpenExportManager ?? throw new ArgumentNullException(nameof(onOpenExportManager));

            // Runs once per factory, before any view model exists, so SevenZip code used during
            // export finds 7z.dll in the bin folder under the application base directory.
            SevenZip.SevenZipBase.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "7z.dll"));
        }
        #region private Methods
        private void EnableDetectionMode()
        {
            var clientProxyFactory = new RESTClientProxyFactory();

            var restConfig = new RESTDataServiceConfig(10000, true, true);

            var restCallbackReceiver = new RESTCallbackReceiver(clientProxyFactory);

            var entityMapper = new RESTEntityMapper();

            IDataServiceFactory dataServiceFactory = new RESTDataServiceFactory(
                restConfig,
                clientProxyFactory,
                restCallbackReceiver,
                entityMapper,
                null);

            // The new service is stored in a field so ConnectToBviServer can connect it and Create
            // can pass it to the view model.
            _dataService = dataServiceFactory.Create();          
        }


        private async Task<bool> ConnectToBviServer()
        {
            var result = _entityAgent.GetHeavyweightEntitiesByType<BviServerConfig>(EntityType.BviServerConfig);
            // Returns false when the call gives no result or an empty list.
            if (result == null || result.ReturnValue.Count <= 0) return false;
            // Takes the first entity whose status is not an error; if the first is in error and
            // the second is not, the second is used.
            _bviServerEntity = result.ReturnValue.FirstOrDefault(x => !x.Status.IsStatusError());
            if (null == _bviServerEntity) return false;

            // This lookup runs before the try block, so a failure here is not turned into a logged
            // warning.
            var installation = InstallationManager.GetInstance().GetInstallation(_bviServerEntity.InstallationID);
            var loginInfo = installation.LoginInfo;

            try
            {
                Logger.Info(nameof(ConnectToBviServer), $"Try to connect to {_bviServerEntity.Host}:{_bviServerEntity.HttpPort}");
                // The connect result is kept but login is still attempted; the method returns true
                // only when both succeed.
                var connectResult = await _dataService.Connect(
                    new ConnectConfig(
                        _bviServerEntity.Host,
                        _bviServerEntity.HttpPort
                    )
                );

                // A null Password2 becomes an empty string, and a blank password turns on single
                // sign-on.
                var loginConfig = new LoginConfig(loginInfo.User, loginInfo.Password, loginInfo.Password2 ?? "",
                    loginInfo.UseActiveDirectory, string.IsNullOrWhiteSpace(loginInfo.Password),
                    installation.AuthAgent.CurrentUserActiveDirectoryDomain);

                Logger.Info(nameof(ConnectToBviServer), $"Try to login with useActiveDirectory {loginConfig.UseActiveDirectory} and useSingleSignOn {loginConfig.UseSingleSignOn}");
                // A failed login returns false at once, whatever the connect result was.
                if (!await _dataService.Login(loginConfig)) return false;

                return connectResult;
            }
            catch (Exception e)
            {
                // Any exception from connect or login is logged by type and message, and the
                // method falls through to return false.
                Logger.Warn(nameof(ConnectToBviServer), e.GetType().Name + ' ' + e.Message);
            }
            return false;
        }

        #endregion

        public IAdvancedExportViewModel Create()
        {

            var archiveController = new SingleGridObjectManager();

            // The wrapper starts at the current local time and is not synchronized.
            var archiveControllerEx = new ArchiveControllerEx(archiveController)
            {
                CurrentArchiveTime = TimeConversion.DateTimeToLong(DateTime.Now),
                Synchronized = false
            };

            var cayugaArchiveController = new ExportArchiveController(archiveControllerEx);
            var videoSourceFactory = new ExportCameraGridObjectViewModelFactory(_entityAgent, archiveController);

            var exportAccessController = new ExportAccessController(_entityAgent);

            // The default export target is Export.avi in the user's Videos folder.
            var exportFilepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Export.avi");

            var folderBrowserViewModel = ViewModelSource.Create(() => new FolderBrowserViewModel(exportFilepath));
            EnableDetectionMode();
            // .Result blocks the calling thread until connect and login finish; Task.Run keeps the
            // awaits off the caller's context.
            _detectionModeAvailable = Task.Run(async () => await ConnectToBviServer()).Result;

            var advancedExportViewModel = new CayugaAdvancedExportViewModel(_dataService, exportAccessController,
                cayugaArchiveController, videoSourceFactory, _exportController, _exportManagerViewModel,
                _onOpenExportManager, _dialogService, folderBrowserViewModel)
            {
                AnalyticsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() => { }, false)
            };

            advancedExportViewModel.ProtectedExportSettingsViewModel.IsDomainSpecificPasswordAvailable = false;
            var timelineViewModelFactory = new TimeLineViewModelFactory(_entityAgent, _exportController);

            // The player and its control get the same archive controller as the export view model,
            // so playback and export share one time position.
            advancedExportViewModel.PlayerViewModel = new PlayerViewModel(cayugaArchiveController,
                timelineViewModelFactory,
                new PlayerControlViewModel(cayugaArchiveController), new ExportRangeServiceFactory());

            advancedExportViewModel.SaveDialogViewModel =
                ViewModelSource.Create(() => new SaveDialogViewModel());
            advancedExportViewModel.CameraTreeViewModel = new ExportCameraTreeViewModel(_entityAgent);


            // The lambda captures the view model being built, so the clipboard action runs on this
            // instance once it is invoked.
            advancedExportViewModel.SetShapeControlViewModel(new ShapeControlViewModel(cayugaArchiveController,
                () => advancedExportViewModel.AddCurrentImageToClipboard()));

            // Analytics are activated only when _detectionModeAvailable is true for this call.
            if (_detectionModeAvailable)
            {
                advancedExportViewModel.ActivateAnalyticsController();
            }

            Logger.Info(nameof(Create), $"Click-2-Mask is available: {_detectionModeAvailable}");
            return advancedExportViewModel;
        }

        /// <summary>
        /// Reachable only through IDisposable, and its body is empty.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
