/*
 * Builds the tile view model for an advanced map entity. It obtains the map control through the
 * factory locator, then assembles a map object handler over the installation's entity and event
 * agents. Config mode uses the full element repository with no clustering. View mode wraps that
 * repository in one filtered by what the map currently shows and clusters with DBSCAN. The grid
 * object, view model and AdvancedMapView are then linked, and in config mode the repository is
 * told to raise its change notification once.
 */
using System.Reflection;
using SolneDor.AdvancedMapBase;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Controls.Map;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;
using SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy;
using SolneDor.Media.GridObjects;
using MapObjectHandler = SolneDor.Media.GridObjects.MapObjectHandler;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public class GridObjectViewModelCreatorAdvancedMap : IGridObjectViewModelCreator
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly AdvancedMapFactoryLocator _advancedMapFactoryLocator;
        
        public EntityType SupportedEntityType { get { return EntityType.AdvancedMap; } }

        public GridObjectViewModelCreatorAdvancedMap()
        {
            _advancedMapFactoryLocator = new AdvancedMapFactoryLocator();
        }

        public GridObjectViewModel Create(HeavyweightEntity entity, IGridObjectManager gridObjectManager,
            bool configMode)
        {
            GridObjectViewModel newGridObjectViewModel;
            IAdvancedMap advancedMap = _advancedMapFactoryLocator.GetAdvancedMapFactory().Create();
            // InstallationManager is passed through an as-cast, so the factory receives null if
            // the instance does not implement IInstallationRepository.
            var mapObjectFactory = new MapObjectFactory(InstallationManager.GetInstance() as IInstallationRepository);
            var installationFacade = InstallationManager.GetInstance().GetInstallationFacade(entity.InstallationID);
            var mapElementProvider = new MapElementProvider(installationFacade.EntityAgent, installationFacade.EventAgent);
            var mapElementRepository = new MapElementRepository(mapElementProvider as IMapElementProvider);
            IMapObjectHandler mapObjectHandler;
            IClusterAlgorithm clusterAlgorithm;

            // In config mode every element goes to the handler and the cluster algorithm does
            // nothing.
            if (configMode)
            {
                mapObjectHandler = new MapObjectHandler(installationFacade.EntityAgent, mapElementRepository, mapObjectFactory);
                clusterAlgorithm = new DoNothingClusterAlgorithm();
            }
            else
            {
                // The visibility check and update notifier are both built over the same
                // advancedMap instance that the view model displays.
                var mapElementVisibilityCheck = new MapElementVisibilityCheck(new AdvancedScreenMapAdapter(advancedMap));
                var visibleMapElementRepository = new VisibleMapElementRepository(
                    mapElementRepository,
                    mapElementVisibilityCheck,
                    new MapUpdateNotifier(advancedMap),
                    new DefaultDispatcherWrapper()
                );
                mapObjectHandler = new MapObjectHandler(installationFacade.EntityAgent, visibleMapElementRepository, mapObjectFactory);
                clusterAlgorithm = new DbScanClusterAlgorithm();
            }

            var entityGridObject = new AdvancedMapGridObject(installationFacade, mapObjectHandler, entity);
            var vm = new AdvancedMapViewModel(new DefaultDialogService(), entityGridObject, advancedMap, clusterAlgorithm, configMode)
            {
                GridObjectManager = gridObjectManager
            };
            // Read after the view model is constructed, so the grid object takes whatever archive
            // mode the view model holds at that point.
            entityGridObject.IsArchiveMode = vm.IsArchiveMode;
            newGridObjectViewModel = vm;

            var userCntrl = new AdvancedMapView();
            vm.ContentWindow = userCntrl;

            Log.Debug(nameof(Create), "CreateGridObjectViewModel(" + entity.Name + "): Advanced Map loaded");
            // Only the unfiltered config-mode repository is told to raise Changed after the wiring
            // is done.
            if (configMode)
            {
                mapElementRepository.RaiseChanged();
            }

            return newGridObjectViewModel;
        }
    }
}
