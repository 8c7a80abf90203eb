/*
 * Coordinates the video wall for the desktop client: it keeps one lazily created dispatcher
 * instance, a static list of screen modules, and the layout currently selected in the dispatcher
 * view. StartVideowallDispatcher loads the view-permitted screen layouts and the modules they
 * reference, then hooks the installation event and the VideoWallInterface callbacks;
 * StopVideowallDispatcher removes those hooks and tears the modules' grid layers down. Content
 * changes reported by the wall come back through OnVideowallScreenModuleEntityChanged and update
 * the matching grid layer. Entities are sent to a module on background tasks, and clicking a
 * module either raises its existing layer or fetches the module's current layer from the wall and
 * shows it. GetInstance must run before the static members that read Instance directly.
 */
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Controls.ViewModels.TreeViews;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SolneDor.Controls
{
    public class VideowallDispatcherViewModel : ObservableObject
    {
        private static readonly Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Single shared dispatcher; it is created on the first GetInstance call and is never
        /// reset.
        /// </summary>
        private static VideowallDispatcherViewModel Instance = null;
        /// <summary>
        /// Modules known to the running dispatcher, with no duplicate pair of installation ID and
        /// entity ID. StartVideowallDispatcher fills it, StopVideowallDispatcher empties it, and
        /// content-change callbacks for modules not in it are ignored.
        /// </summary>
        public static List<VideowallScreenModuleEntity> VideowallScreenModuleEntitys = new List<VideowallScreenModuleEntity>();
        /// <summary>
        /// Layout shown in the dispatcher's own view; it is separate from the grid layers shown on
        /// the wall itself.
        /// </summary>
        GridLayerViewModel _selectedVideoWallLayout;
        public GridLayerViewModel SelectedVideowallLayout
        {
            get
            {
                return _selectedVideoWallLayout;
            }
            set
            {
                // Set raises PropertyChanged only when the reference actually changes.
                Set(ref _selectedVideoWallLayout, value);
            }
        }

        public VideowallDispatcherViewModel()
        {
            Videowalls = new VideowallsTreeViewModel();
        }

        /// <summary>
        /// Lazy creation that is not guarded by a lock; the constructor call is timed under the
        /// startup statistics category.
        /// </summary>
        public static VideowallDispatcherViewModel GetInstance()
        {
            if (Instance == null)
            {
                Base.Statistics.StaticStopwatch.Start(Base.Statistics.StaticStopwatch.CategoryStartup, "ViewModel dispatcher");
                Instance = new VideowallDispatcherViewModel();
                Base.Statistics.StaticStopwatch.Stop(Base.Statistics.StaticStopwatch.CategoryStartup, "ViewModel dispatcher");
            }
            return Instance;
        }
        /// <summary>
        /// Requires GetInstance to have been called first, because it goes through Instance
        /// directly.
        /// </summary>
        public static void BringToFrontVideowallLayoutLayer(Guid installationID, long id)
        {
            Instance.SelectVideowallLayout(installationID, id);
        }

        /// <summary>
        /// Clears and disposes the selected layout only when its first grid object shows the given
        /// entity. For example, calling with (inst, 7) while layout 7 of inst is selected sets the
        /// property to null and disposes that layout; any other pair leaves the layout untouched.
        /// </summary>
        public static void RemoveAndDisposeVideowallLayoutLayerViewModel(Guid installationID, long id)
        {
            GridLayerViewModel currentSelectedVideowallLayout = Instance.SelectedVideowallLayout;
            if (currentSelectedVideowallLayout != null)
            {
                // Indexes the first grid object without a count check, so the selected layout must
                // have at least one grid object.
                GridObjectViewModel gridObjectViewModel = currentSelectedVideowallLayout.GridObjects[0];
                if (gridObjectViewModel != null)
                {
                    if (gridObjectViewModel.InstallationID == installationID && gridObjectViewModel.EntityID == id)
                    {
                        // The property is nulled before Dispose, so bindings drop the layout
                        // before it is torn down.
                        Instance.SelectedVideowallLayout = null;
                        currentSelectedVideowallLayout.Dispose();
                    }
                }
            }
        }

        public VideowallsTreeViewModel Videowalls { get; private set; }

        private void SelectVideowallLayout(LightweightEntity entity)
        {
            SelectVideowallLayout(entity.InstallationID, entity.ID);
        }

        /// <summary>
        /// Builds a 1x1 layer around the requested entity and makes it the selection. If the
        /// installation or the entity cannot be found, nothing changes and the previous layout
        /// stays selected.
        /// </summary>
        private void SelectVideowallLayout(Guid installationID, long id)
        {
            HeavyweightEntity heavyweightEntityToSend = GetVideowallLayout(installationID, id);
            GridLayerViewModel gridLayerViewModel = CreateGridLayerViewModel(heavyweightEntityToSend);
            if (gridLayerViewModel != null)
            {
                GridLayerViewModel previousVideowallLayout = SelectedVideowallLayout;
                // The new layout is assigned before the old one is disposed, so the property never
                // refers to a disposed view model.
                SelectedVideowallLayout = gridLayerViewModel;
                if (previousVideowallLayout != null)
                {
                    previousVideowallLayout.Dispose();
                }
            }
        }

        private GridLayerViewModel CreateGridLayerViewModel(HeavyweightEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            return GridLayerViewModel.CreateGridLayer(entity, null);
        }

        private HeavyweightEntity GetVideowallLayout(Guid installationID, long id)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation != null)
            {
                LightweightEntity lightweightEntity = installation.EntityAgent.GetLightweightEntity(id);
                if (lightweightEntity != null)
                {
                    return GridLayerEntity.Create1X1Layer(lightweightEntity);
                }
            }

            return null;
        }

        /// <summary>
        /// No null check: an unknown installation ID fails on the EntityAgent access rather than
        /// returning null.
        /// </summary>
        public static IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
        }

        /// <summary>
        /// Reads Instance directly, so GetInstance must already have run. Calling it again without
        /// StopVideowallDispatcher in between adds another subscription to
        /// HeavyweightEventReceived.
        /// </summary>
        public static void StartVideowallDispatcher()
        {
            VideowallScreenModuleEntitys.Clear();
            Instance.SelectedVideowallLayout = null;

            foreach (LightweightEntity lightweightEntityLayout in InstallationManager.GetLightweightEntitiesByType(Base.EntityType.VideowallScreenLayout))
            {
                // Layouts the current user may not view are skipped entirely, so their modules are
                // never loaded.
                if (!lightweightEntityLayout.CurrentUserHasRight(Base.RightType.ACT_VIEW))
                {
                    continue;
                }

                var result = InstallationManager.GetInstance().GetInstallation(lightweightEntityLayout.InstallationID).EntityAgent.GetHeavyweightEntityByID<VideowallScreenLayoutEntity>(lightweightEntityLayout.ID);

                if (result.Result != Base.Error.OK)
                {
                    // A layout that fails to load is logged and skipped; the remaining layouts are
                    // still processed.
                    Log.Error("StartVideowallDispatcher", String.Concat("Could not load VideowallScreenLayoutEntity with ID:", lightweightEntityLayout.ID, result.Result));
                    continue;
                }

                foreach (MapElement layoutElement in result.ReturnValue.LayoutElements)
                {
                    // Deduplicates across layouts. If layouts A and B in the same installation
                    // both contain module 5, the module is read once and added once.
                    if (VideowallScreenModuleEntitys.Find(a => a.InstallationID == result.ReturnValue.InstallationID && a.ID == layoutElement.ID) == null)
                    {
                        var resultRead = InstallationManager.GetInstance().GetInstallation(result.ReturnValue.InstallationID).EntityAgent.GetHeavyweightEntityByID<VideowallScreenModuleEntity>(layoutElement.ID);
                        if (resultRead.Result == Base.Error.OK)
                        {
                            VideowallScreenModuleEntitys.Add(resultRead.ReturnValue);
                            // Called for each module that is newly loaded; its return value is not
                            // used here.
                            VideoWallInterface.GetInstance(resultRead.ReturnValue);
                        }
                        else
                        {
                            Log.Error("StartVideowallDispatcher", String.Concat("Could not load VideowallScreenModuleEntity with ID:", layoutElement.ID, resultRead.Result));
                        }
                    }
                }
            }
            // Hooks are attached only after every layout has been processed.
            InstallationManager.GetInstance().HeavyweightEventReceived += new Action<HeavyweightEvent>(OnHeavyweightEvent);
            VideoWallInterface.OnVideowallScreenContentChanged = new Action<GridLayerEntity>(OnVideowallScreenModuleEntityChanged);
            VideoWallInterface.OnScreenModuleNotReachable = new Action<VideowallScreenModuleEntity>(OnScreenModuleNotReachable);
        }

        /// <summary>
        /// The wall callbacks are detached before the interfaces are disposed and the layers
        /// removed.
        /// </summary>
        public static void StopVideowallDispatcher()
        {
            VideoWallInterface.OnVideowallScreenContentChanged = null;
            VideoWallInterface.OnScreenModuleNotReachable = null;
            VideoWallInterface.MyDispose();

            // Needs the module list still filled, which is why Clear comes after this loop.
            foreach (VideowallScreenModuleEntity videowallScreenModuleEntity in VideowallScreenModuleEntitys)
            {
                GridLayerViewModel gridLayerViewModel = GetGridLayerViewModel(videowallScreenModuleEntity.InstallationID, videowallScreenModuleEntity.ID);

                if (gridLayerViewModel != null)
                {
                    ApplicationViewModel.ViewModel.RemoveGridLayer(gridLayerViewModel.Entity.InstallationID, gridLayerViewModel.Entity.ID,
                                                 Base.DisplayMode.Videowall);
                }
            }

            VideowallScreenModuleEntitys.Clear();
            GetInstance().SelectedVideowallLayout = null;
            // Removing a new delegate for the same static method detaches the handler added in
            // StartVideowallDispatcher, because delegates compare equal by target and method.
            InstallationManager.GetInstance().HeavyweightEventReceived -= new Action<HeavyweightEvent>(OnHeavyweightEvent);
            ApplicationViewModel.ViewModel.RemoveVideowallGridLayers();
        }

        private static void OnHeavyweightEvent(HeavyweightEvent evt)
        {
        }

        private static void OnScreenModuleNotReachable(VideowallScreenModuleEntity videowallScreenModuleEntity)
        {
        }

        /// <summary>
        /// Callback from the wall. It is dropped when the application is not in dispatcher mode or
        /// the entity is null.
        /// </summary>
        private static void OnVideowallScreenModuleEntityChanged(GridLayerEntity newGridLayerEntity)
        {
            if (!ApplicationViewModel.ViewModel.IsVideowallDispatcherMode)
            {
                return;
            }
            if (newGridLayerEntity == null)
            {
                return;
            }

            // When the current thread fails the access check, the same call is re-posted through
            // DelegateUtils.Invoke and this invocation returns. The lookup and update below run
            // only on a thread that passes the check.
            if (!Base.DelegateUtils.CheckAccess())
            {
                Base.DelegateUtils.Invoke(new Action<GridLayerEntity>(OnVideowallScreenModuleEntityChanged), newGridLayerEntity);
                return;
            }

            // The layer is matched by the screen module's installation and ID, not by the grid
            // layer entity's own ID.
            if (VideowallScreenModuleEntitys.Find(a => a.InstallationID == newGridLayerEntity.VideowallScreenModuleInstallationID && a.ID == newGridLayerEntity.VideowallScreenModuleID) != null)
            {
                GridLayerViewModel gridLayerViewModel = GetGridLayerViewModel(newGridLayerEntity.VideowallScreenModuleInstallationID, newGridLayerEntity.VideowallScreenModuleID);

                if (gridLayerViewModel != null)
                {
                    gridLayerViewModel.Update(newGridLayerEntity);
                }
            }
        }

        /// <summary>
        /// Wraps the entity in a new view model and shows it in Videowall mode on the given form
        /// index.
        /// </summary>
        private static void ShowGridLayer(GridLayerEntity gridLayerEntity, int formIndex)
        {
            if (gridLayerEntity == null)
            {
                return;
            }

            GridLayerViewModel gridLayerViewModel = GridLayerViewModel.CreateGridLayer(gridLayerEntity);
            ApplicationViewModel.ViewModel.ShowGridLayer(gridLayerViewModel, Base.DisplayMode.Videowall, formIndex);
        }

        private static GridLayerViewModel GetGridLayerViewModel(Guid videowallInstallationID, long videowallScreenModuleID)
        {
            GridLayerViewModel gridLayerViewModel = ApplicationViewModel.ViewModel.GetVideowallGridLayer(videowallInstallationID, videowallScreenModuleID, Base.DisplayMode.Videowall);

            return gridLayerViewModel;
        }

        private static void BringToFrontGridLayer(GridLayerViewModel myLayer, int formIndex)
        {
            if (myLayer == null)
            {
                return;
            }
            ApplicationViewModel.ViewModel.BringToFrontGridLayer(myLayer.Entity.InstallationID, myLayer.Entity.ID, Base.DisplayMode.Videowall, formIndex);
        }

        internal static void SendLightweightEntityToVideowall(VideowallScreenModuleEntity videowallScreenModuleEntity, LightweightEntity lightweightEntity)
        {
            // Reads the full entity first; on a failed read the error is logged and nothing is
            // sent.
            var resultReadHeavyEntity = GetEntityAgent(lightweightEntity.InstallationID).GetHeavyweightEntityByID<HeavyweightEntity>(lightweightEntity.ID);

            if (resultReadHeavyEntity.Result == Base.Error.OK)
            {
                SendHeavyweightEntityToVideowall(videowallScreenModuleEntity, resultReadHeavyEntity.ReturnValue);
            }
            else
            {
                Log.Error("SendLightweightEntityToVideowall", "Error loading HeavyweightEntity" + resultReadHeavyEntity.Result);
            }
        }

        /// <summary>
        /// Returns without sending when the module is null or no interface is returned for it.
        /// GridLayer entities are sent as whole layers; any other entity is sent by installation ID
        /// and entity ID.
        /// </summary>
        internal static void SendHeavyweightEntityToVideowall(VideowallScreenModuleEntity videowallScreenModuleEntity, HeavyweightEntity heavyweightEntity)
        {
            if (videowallScreenModuleEntity != null)
            {
                VideoWallInterface videoWallInterface = VideoWallInterface.GetInstance(videowallScreenModuleEntity);
                if (videoWallInterface != null)
                {
                    if (heavyweightEntity.Type == Base.EntityType.GridLayer)
                    {
                        // The task is started and not awaited, so the caller returns before the
                        // send completes.
                        var task = new System.Threading.Tasks.Task(() => videoWallInterface.SendLayerToVideowall((GridLayerEntity)heavyweightEntity));
                        task.Start();
                    }
                    else
                    {
                        var task = new System.Threading.Tasks.Task(() => videoWallInterface.SendEntityToVideowall(heavyweightEntity.InstallationID, heavyweightEntity.ID));
                        task.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the interface by the module IDs stored on the layer entity and, if one exists,
        /// resends the whole layer in the background.
        /// </summary>
        internal static void UpdateGridLayerEntityOnVideowall(GridLayerEntity gridLayerEntity)
        {
            VideoWallInterface videoWallInterface = VideoWallInterface.GetInstanceByModuleID(gridLayerEntity.VideowallScreenModuleInstallationID, gridLayerEntity.VideowallScreenModuleID);
            if (videoWallInterface != null)
            {
                var task = new System.Threading.Tasks.Task(() => videoWallInterface.SendLayerToVideowall(gridLayerEntity));
                task.Start();
            }
        }

        /// <summary>
        /// A module that already has a grid layer is brought to front with form index -1. Otherwise
        /// its current layer is read from the wall and shown on form 0.
        /// </summary>
        internal static void VideowallScreenModuleClicked(VideowallScreenModuleEntity videowallScreenModuleEntity)
        {
            GridLayerViewModel gridLayerViewModel = GetGridLayerViewModel(videowallScreenModuleEntity.InstallationID, videowallScreenModuleEntity.ID);

            if (gridLayerViewModel != null)
            {
                BringToFrontGridLayer(gridLayerViewModel, -1);
                return;
            }

            VideoWallInterface videoWallInterface = VideoWallInterface.GetInstance(videowallScreenModuleEntity);
            if (videoWallInterface != null)
            {
                // May yield null, in which case ShowGridLayer returns without showing anything.
                GridLayerEntity gridLayerEntity = videoWallInterface.GetLayerFromVideowall();

                ShowGridLayer(gridLayerEntity, 0);
            }
        }
    }
}
