using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.GridObjects;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.TextResources;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls
{
    /// <summary>
    /// Implements actions on GridLayers.
    /// </summary>
    internal class GridLayerHandling
    {
        private readonly ApplicationViewModel _appViewModel;

        internal GridLayerHandling(ApplicationViewModel appViewModel)
        {
            _appViewModel = appViewModel;
        }

        /// <summary>
        /// Gets the containing window for the gridlayer.
        /// </summary>
        /// <param name="installationID">The installation ID.</param>
        /// <param name="entityID">The entity ID.</param>
        /// <param name="mode">The mode.</param>
        /// <returns>The containing window or null if the grid layer has not been loaded.</returns>
        internal VmsWindowViewModel GetContainingWindowForGridLayer(Guid installationID, long entityID, DisplayMode mode)
        {
            // Each public entry point re-invokes itself on the UI thread when called from another
            // thread, because it reads view models bound to the UI.
            if (!DelegateUtils.CheckAccess())
                return DelegateUtils.Invoke(new Func<Guid, long, DisplayMode, VmsWindowViewModel>(GetContainingWindowForGridLayer), installationID, entityID, mode) as VmsWindowViewModel;

            // Returns the first window that reports holding the layer in this mode.
            foreach (VmsWindowViewModel wndViewModel in _appViewModel.AllWindows)
            {
                if (wndViewModel.ContainsGridLayer(installationID, entityID, mode))
                {
                    return wndViewModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the Layer if it containing the video source.
        /// </summary>
        /// <param name="installationID">The installation ID of the video source.</param>
        /// <param name="entityID">The entity ID of the video source.</param>
        /// <param name="mode">The mode.</param>
        /// <returns>The grid layer view model for the given InstallationId</returns>
        internal GridLayerViewModel GetContainingGridLayerForVideoSource(Guid installationID, long entityID, DisplayMode mode)
        {
            if (!DelegateUtils.CheckAccess())
                return DelegateUtils.Invoke(new Func<Guid, long, DisplayMode, GridLayerViewModel>(GetContainingGridLayerForVideoSource), installationID, entityID, mode) as GridLayerViewModel;

            GridLayersViewModel layers = null;
            // Only surveillance and archive layers in the main window are searched. For any other
            // mode, nothing is searched and the result is null.
            if (mode.Equals(DisplayMode.Survelliance))
                layers = _appViewModel.MainWindow.SurveillenceModeGridLayers;
            else if (mode.Equals(DisplayMode.Archive))
                layers = _appViewModel.MainWindow.ArchiveModeGridLayers;
            // ignore LPR..

            if (layers != null)
            {
                foreach (GridLayerViewModel gridLayer in layers.GridLayerViewModels)
                {
                    foreach (var gridObject in gridLayer.GridObjects)
                    {
                        // Returns the first layer that has a cell showing the source, even if
                        // other layers show it too.
                        if (gridObject.InstallationID == installationID && gridObject.EntityID == entityID)
                            return gridLayer;
                    }
                }
            }
            return null;
        }
       
        /// <summary>
        /// Shows the grid layer with the given lightweight entities.
        /// </summary>
        /// <param name="entities">The light weight entities.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="windowIndex">Index of the window.</param>
        internal void ShowGridLayer(List<LightweightEntity> entities, DisplayMode mode, int windowIndex)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<List<LightweightEntity>, DisplayMode, int>(ShowGridLayer), entities, mode, windowIndex);
                return;
            }

            // An empty list does nothing. The code below relies on this, because it reads
            // entities[0].
            if (entities.Count == 0)
            {
                return;
            }

            // A single entity opens its own layer directly. Two to four entities get a generated
            // 2x2 grid, and five or more get a 3x3 grid.
            if (entities.Count == 1)
            {
                ShowGridLayer(entities[0].InstallationID, entities[0].ID, mode, windowIndex);
            }
            else if (entities.Count < 5)
            {
                var installationID = entities[0].InstallationID;
                var layerEntities = new List<GridElement>();
                for (int i = 0; i < entities.Count; i++)
                {
                    // Cells fill row by row in a 2x2 grid, with column i % 2 and row i / 2. For
                    // example, the third camera (i = 2) lands at column 0, row 1, and the fourth
                    // (i = 3) at column 1, row 1.
                    layerEntities.Add(new GridElement(entities[i].InstallationID, entities[i].ID, i % 2, i / 2));
                }
                // Unfilled cells are padded with entity ID 0 on the first entity's installation,
                // so the layer always has exactly four elements to match its 2x2 size.
                for (int i = entities.Count; i < 4; i++)
                {
                    layerEntities.Add(new GridElement(installationID, 0L, i % 2, i / 2));
                }

                // The new layer's ID is drawn from the first entity's installation, and the layer
                // is assigned to that installation, even when later entities belong to other
                // installations.
                var layerEntity = new GridLayerEntity(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.NextId,
                    Resource1.NewLayerName, 
                    38L, 
                    layerEntities,
                    2,
                    2)
                {
                    Name = string.Format(Resource1.GenericRegularGrid, 2, 2),
                    InstallationID = installationID
                };

                var gridLayer = new GridLayer(layerEntity);
                GridLayerViewModel gridLayerViewModel;

                // Only archive layers get the archive controller's grid object manager. Live
                // layers get null.
                if (mode == DisplayMode.Archive)
                {
                    gridLayerViewModel = new GridLayerViewModel(gridLayer, ApplicationViewModel.ViewModel.ArchiveController.GetGridObjectManager());
                }
                else
                {
                    gridLayerViewModel = new GridLayerViewModel(gridLayer, null);
                }

                gridLayerViewModel.IsConfigMode = false;
                gridLayerViewModel.IsDragDropAllowed = true;
                var view = new GridLayerView();
                gridLayerViewModel.ContentWindow = view;

                ShowGridLayer(gridLayerViewModel, mode, windowIndex);
            }
            else
            {
                var installationID = entities[0].InstallationID;
                var layerEntities = new List<GridElement>();
                // Only the first nine entities get a cell. Their positions follow i % 3 and i / 3,
                // so i = 5 lands at column 2, row 1, and i = 8 at column 2, row 2.
                for (int i = 0; i < entities.Count && i < 9; i++)
                {
                    layerEntities.Add(new GridElement(entities[i].InstallationID, entities[i].ID, i % 3, i / 3));
                }
                // When there are more than nine entities, this loop runs zero times. Otherwise it
                // pads the grid with ID 0 cells up to nine.
                for (int i = entities.Count; i < 9; i++)
                {
                    layerEntities.Add(new GridElement(installationID, 0L, i % 3, i / 3));
                }

                var layerEntity = new GridLayerEntity(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.NextId,
                    Resource1.NewLayerName,
                    39L,
                    layerEntities,
                    3,
                    3)
                {
                    InstallationID = installationID,
                    Name = string.Format(Resource1.GenericRegularGrid, 3, 3)
                };
                var gridLayer = new GridLayer(layerEntity);
                GridLayerViewModel gridLayerViewModel;

                if (mode.Equals(DisplayMode.Archive))
                {
                    gridLayerViewModel = new GridLayerViewModel(gridLayer, ApplicationViewModel.ViewModel.ArchiveController.GetGridObjectManager());
                }
                else
                {
                    gridLayerViewModel = new GridLayerViewModel(gridLayer, null);
                }

                gridLayerViewModel.IsConfigMode = false;
                gridLayerViewModel.IsDragDropAllowed = true;
                var gridLayerView = new GridLayerView();
                gridLayerViewModel.ContentWindow = gridLayerView;

                ShowGridLayer(gridLayerViewModel, mode, windowIndex);
                // The message appears only after the truncated 3x3 layer is shown, so the user
                // sees the first nine cameras and learns that the others were dropped.
                if (entities.Count > 9)
                {
                    VmsDialogs.ShowInfo(Resource1.LassoTooManyCamerasMessage, string.Format(Resource1.LassoTooManyCamerasDescription, 9));
                }
            }
        }

        /// <summary>
        /// Shows a grid layer with the given installation id and entity id.
        /// </summary>
        /// <param name="installationID"><see cref="Guid"/> of the installation.</param>
        /// <param name="entityID">ID of the entity.</param>
        /// <param name="mode">The <see cref="DisplayMode"/> in which the layer should be displayed.</param>
        /// <param name="windowIndex">The index of the window in which the layer should be displayed.</param>
        internal void ShowGridLayer(Guid installationID, long entityID, DisplayMode mode, int windowIndex)
        {
            // -1 stands for "no digital preset" and null for "no zoom position", matching the
            // checks in the full overload.
            ShowGridLayer(installationID, entityID, mode, windowIndex, false, -1L, null);
        }

        /// <summary>
        /// Shows a grid layer with the given installation id and entity id.
        /// </summary>
        /// <param name="installationID"><see cref="Guid"/> of the installation.</param>
        /// <param name="entityID">ID of the entity.</param>
        /// <param name="mode">The <see cref="DisplayMode"/> in which the layer should be displayed.</param>
        /// <param name="windowIndex">The index of the window in which the layer should be displayed.</param>
        /// <param name="suppressLayerSelectionChange">Suppresses the new layer to be selected in the selection view.</param>
        /// <param name="digitalPresetID">Digital preset to be applied on the DigitalZoomPosition</param>
        /// <param name="digitalZoomPosition">Digital zoom position to be shown on the grid cell</param>
        internal void ShowGridLayer(Guid installationID, long entityID, DisplayMode mode, int windowIndex, bool suppressLayerSelectionChange, long digitalPresetID, DigitalPresetPosition digitalZoomPosition)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, long, DisplayMode, int, bool, long, DigitalPresetPosition>(ShowGridLayer),
                    installationID, entityID, mode, windowIndex, suppressLayerSelectionChange, digitalPresetID, digitalZoomPosition);
                return;
            }

            // In archive mode, an audio source opens no grid layer. Its audio is handed to the
            // archive audio player instead, and the method returns early.
            if (mode == DisplayMode.Archive)
            {
                LightweightEntity lightweightEntity = InstallationManager.GetLightweightEntity(installationID, entityID);
                if (lightweightEntity != null && lightweightEntity.IsEqualOrSubtypeOf(ArchiveAudioPanel.VirtualAudioID))
                {
                    // This runs before SetAudio is called. SetAudio is skipped when no audio
                    // archive control exists, but the method still returns.
                    ApplicationViewModel.ViewModel.EnsureSipIsInitialized();
                    if (_appViewModel.AudioArchiveControl != null)
                        _appViewModel.AudioArchiveControl.SetAudio(installationID, entityID);
                    return;
                }
            }

            // The layer is found by its identity across all windows. A layer that is already open
            // is never added twice; it is either brought forward or moved.
            VmsWindowViewModel containingWindow = GetContainingWindowForGridLayer(installationID, entityID, mode);
            if (containingWindow == null)
            {
                // layer nicht geöffnet?
                if (windowIndex <= 0)
                {
                    _appViewModel.MainWindow.AddGridLayerViewModel(installationID, entityID, mode, suppressLayerSelectionChange, digitalPresetID, digitalZoomPosition);
                }
                else
                {
                    _appViewModel.GetWindowViewModel(windowIndex).AddGridLayerViewModel(installationID, entityID, mode, suppressLayerSelectionChange, digitalPresetID, digitalZoomPosition);
                }
            }
            else
            {
                // A negative index means "wherever it already is", so the layer is only raised
                // there. With suppressLayerSelectionChange set, even the raise is skipped.
                if (windowIndex < 0 || containingWindow.WindowIndex == windowIndex)
                {
                    // Layer in window bringen
                    if(!suppressLayerSelectionChange)
                        containingWindow.BringToFrontGridLayer(installationID, entityID, mode);
                }
                else
                {
                    // Layer in andere Window verschieben.
                    GridLayerViewModel removedLayer = containingWindow.RemoveGridLayerViewModel(installationID, entityID, mode);
                    _appViewModel.GetWindowViewModel(windowIndex).AddGridLayerViewModel(removedLayer, mode);
                }

                // A digital preset or zoom is applied only to a layer that was already open, and
                // only when that layer is 1x1. A newly added layer instead gets both values passed
                // to AddGridLayerViewModel.
                if ((digitalPresetID > -1L || digitalZoomPosition != null))
                {
                    // After a move, the lookup still asks the old window. If the layer is no
                    // longer found there, the result is null and no position is applied.
                    GridLayerViewModel gridLayer = containingWindow.GetGridLayerViewModel(installationID, entityID, mode);
                    if (gridLayer != null && gridLayer.Is1x1Layer)
                    {
                        var gridObject = gridLayer.GridObjects[0] as CameraGridObjectViewModel;
                        if (gridObject != null)
                        {
                            gridObject.ApplyDigitalCameraPosition(digitalPresetID, digitalZoomPosition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the given grid layer.
        /// </summary>
        /// <param name="gridLayerViewModel">The grid layer.</param>
        /// <param name="mode">Display mode</param>
        /// <param name="windowIndex">Index of the window in which the layer should be displayed.</param>
        internal void ShowGridLayer(GridLayerViewModel gridLayerViewModel, DisplayMode mode, int windowIndex)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<GridLayerViewModel, DisplayMode, int>(ShowGridLayer), gridLayerViewModel, mode, windowIndex);
                return;
            }

            if (gridLayerViewModel == null)
                return;

            // In embedded mode, the layer is added straight to the window for that index. The
            // search for an existing copy and the move logic are both skipped.
            if (ConfigurationManager.Conf.IsEmbedded)
            {
                _appViewModel.GetWindowViewModel(windowIndex).AddGridLayerViewModel(gridLayerViewModel, mode);
                return;
            }

            // Form records the target window index on the layer before it is placed.
            gridLayerViewModel.Form = windowIndex;

            VmsWindowViewModel containingWindow = GetContainingWindowForGridLayer(gridLayerViewModel.InstallationID, gridLayerViewModel.EntityID, mode);
            if (containingWindow == null)
            {
                // layer nicht geöffnet?
                if (windowIndex <= 0)
                {
                    _appViewModel.MainWindow.AddGridLayerViewModel(gridLayerViewModel, mode);
                }
                else
                {
                    _appViewModel.GetWindowViewModel(windowIndex).AddGridLayerViewModel(gridLayerViewModel, mode);
                    gridLayerViewModel.Form = windowIndex;
                }
            }
            else
            {
                if (windowIndex < 0 || containingWindow.WindowIndex == windowIndex)
                {
                    // Layer in window bringen
                    containingWindow.BringToFrontGridLayer(gridLayerViewModel.InstallationID, gridLayerViewModel.EntityID, mode);
                }
                else
                {
                    // Verschieben
                    _appViewModel.GetWindowViewModel(windowIndex).AddGridLayerViewModel(gridLayerViewModel, mode);
                    GridLayerViewModel gridLayerViewModelToRemove = containingWindow.GetGridLayerViewModel(gridLayerViewModel.InstallationID, gridLayerViewModel.EntityID, mode);
                    if (gridLayerViewModelToRemove != null)
                    {
                        containingWindow.RemoveGridLayerViewModel(gridLayerViewModelToRemove, mode);
                        // The old window may hold a different instance with the same identity.
                        // Only that other instance is disposed, because the one passed in now
                        // lives in the target window.
                        if (gridLayerViewModelToRemove != gridLayerViewModel)
                            gridLayerViewModelToRemove.Dispose();
                    }
                }
            }
        }
       
        /// <summary>
        /// Removes and dispose the grid layer with the specified id.
        /// </summary>
        /// <param name="installationID">The installation ID.</param>
        /// <param name="entityID">The entity ID.</param>
        /// <param name="mode">The mode.</param>
        internal void RemoveAndDisposeGridLayer(Guid installationID, long entityID, DisplayMode mode)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, long, DisplayMode>(RemoveAndDisposeGridLayer), installationID, entityID, mode);
                return;
            }

            VmsWindowViewModel containingWindow = GetContainingWindowForGridLayer(installationID, entityID, mode);
            if (containingWindow != null)
            {
                var gridLayer = containingWindow.GetGridLayerViewModel(installationID, entityID, mode);
                // This removes and disposes. RemoveGridLayer, by contrast, only detaches the layer
                // and hands it back for reuse.
                containingWindow.RemoveAndDisposeGridLayerViewModel(gridLayer, mode);
            }
        }

        /// <summary>
        /// Removes the grid layer from the user interface.
        /// </summary>
        /// <param name="installationID">The installation ID.</param>
        /// <param name="entityID">The entity ID.</param>
        /// <param name="mode">The mode.</param>
        /// <returns>Returns the removed layer</returns>
        internal GridLayerViewModel RemoveGridLayer(Guid installationID, long entityID, DisplayMode mode)
        {
            if (!DelegateUtils.CheckAccess())
                return DelegateUtils.Invoke(new Func<Guid, long, DisplayMode, GridLayerViewModel>(RemoveGridLayer), installationID, entityID, mode) as GridLayerViewModel;

            VmsWindowViewModel containingWindow = GetContainingWindowForGridLayer(installationID, entityID, mode);
            GridLayerViewModel removedLayer = null;
            if (containingWindow != null)
                removedLayer = containingWindow.RemoveGridLayerViewModel(installationID, entityID, mode);
            return removedLayer;
        }

        internal GridLayerViewModel GetVideowallGridLayer(Guid videowallInstallationID, long videowallScreenModuleID, DisplayMode mode, int windowIndex)
        {
            if (!DelegateUtils.CheckAccess())
                return DelegateUtils.Invoke(new Func<Guid, long, DisplayMode, int, GridLayerViewModel>(GetVideowallGridLayer), videowallInstallationID, videowallScreenModuleID, mode, windowIndex) as GridLayerViewModel;

            VmsWindowViewModel windowViewModel = _appViewModel.GetWindowViewModel(windowIndex);
            if (windowViewModel != null)
            {
                GridLayersViewModel gridLayers;
                // Any mode other than Archive or LPR falls back to the surveillance layers.
                if (mode == DisplayMode.Archive)
                    gridLayers = windowViewModel.ArchiveModeGridLayers;
                else if (mode == DisplayMode.LPR)
                    gridLayers = windowViewModel.LPRModeGridLayers;
                else
                    gridLayers = windowViewModel.SurveillenceModeGridLayers;
                // Matches on the video-wall screen module the layer is bound to, not on the
                // layer's own ID. Find returns the first match, or null.
                return gridLayers.GridLayerViewModels.Find(layer => layer.GridLayerEntity.VideowallScreenModuleInstallationID == videowallInstallationID && layer.GridLayerEntity.VideowallScreenModuleID == videowallScreenModuleID);
            }
            return null;
        }

        /// <summary>
        /// Returns the first videowall grid layer for the specified videowall screen module.
        /// </summary>
        /// <param name="videowallInstallationID">Installation of the videowall screen module.</param>
        /// <param name="videowallScreenModuleID">ID of the videowall screen module.</param>
        /// <param name="mode">Display mode to resolve the grid.</param>
        internal GridLayerViewModel GetVideowallGridLayer(Guid videowallInstallationID, long videowallScreenModuleID, DisplayMode mode)
        {
            if (!DelegateUtils.CheckAccess())
                return DelegateUtils.Invoke(new Func<Guid, long, DisplayMode, GridLayerViewModel>(GetVideowallGridLayer), videowallInstallationID, videowallScreenModuleID, mode) as GridLayerViewModel;

            // Windows are searched in the order AllWindows gives, and the first match wins.
            foreach (VmsWindowViewModel wndViewModel in _appViewModel.AllWindows)
            {
                var videowallLayer = GetVideowallGridLayer(videowallInstallationID, videowallScreenModuleID, mode, wndViewModel.WindowIndex);
                if (videowallLayer != null)
                    return videowallLayer;
            }
            return null;
        }

        /// <summary>
        /// Returns the grid layer view model for the given id.
        /// </summary>
        internal GridLayerViewModel GetGridLayer(Guid installationID, long layerID, DisplayMode mode, int windowIndex)
        {
            if (!DelegateUtils.CheckAccess())
                return DelegateUtils.Invoke(new Func<Guid, long, DisplayMode, int, GridLayerViewModel>(GetGridLayer), installationID, layerID, mode, windowIndex) as GridLayerViewModel;

            VmsWindowViewModel windowViewModel = _appViewModel.GetWindowViewModel(windowIndex);
            if (windowViewModel != null)
            {
                GridLayersViewModel gridLayers;
                if (mode == DisplayMode.Archive)
                    gridLayers = windowViewModel.ArchiveModeGridLayers;
                else if (mode == DisplayMode.LPR)
                    gridLayers = windowViewModel.LPRModeGridLayers;
                else
                    gridLayers = windowViewModel.SurveillenceModeGridLayers;
                // Matches by the layer's own installation and ID in a single window, unlike
                // GetContainingWindowForGridLayer, which searches every window.
                return gridLayers.GridLayerViewModels.Find(layer => layer.Equals(installationID, layerID));
            }
            return null;
        }

        /// <summary>
        /// Brings the grid layer view model for the given id to front (if the layer exists).
        /// </summary>
        /// <param name="installationID">The installation ID.</param>
        /// <param name="entityID">The entity ID.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="windowIndex">Index of the window.</param>
        internal void BringToFrontGridLayer(Guid installationID, long entityID, DisplayMode mode, int windowIndex)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, long, DisplayMode, int>(BringToFrontGridLayer), installationID, entityID, mode, windowIndex);
                return;
            }

            VmsWindowViewModel containingWindow = GetContainingWindowForGridLayer(installationID, entityID, mode);
            if (containingWindow != null)
            {
                // A layer in some other window is left as it is. This method only raises it and
                // never moves it.
                if (windowIndex < 0 || containingWindow.WindowIndex == windowIndex)
                {
                    // Layer in window bringen
                    containingWindow.BringToFrontGridLayer(installationID, entityID, mode);
                }
            }
        }
    }
}
