/*
 * Holds the grid layers of one window and decides which of them is visible. Whenever the selection
 * changes, a show/hide pass shows the selected layer and hides every other one. Layers come in
 * through AddGridLayerViewModel or by drag-and-drop. They leave through the removal methods, which
 * detach the layer's handlers from every window and from the application before taking it out of
 * the collection. Layers are matched by installation and entity id through GridLayerViewModel's
 * two-argument Equals overload. The IgnoreSelectedIndexChanged flag lets batch removal hold back
 * the show/hide pass until the batch ends, and the background image shows only while the
 * collection is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Implements the window-level view model and drop-target contracts, and owns the layer view
    /// models it disposes.
    /// </summary>
    public class GridLayersViewModel : ObservableObject, VmsViewModel, DropTarget, IDisposable
    {
        private string _caption;
        /// <summary>
        /// Backing field of SelectedGridLayerViewModel; RemoveGridLayerViewModel writes it directly
        /// so that clearing the selection skips the show/hide pass in the setter.
        /// </summary>
        private GridLayerViewModel _selectedGridLayerViewModel;

        public VmsWindowViewModel WindowViewModel { get; private set; }
        /// <summary>
        /// Order matters: new layers are appended at the end, and AddGridLayerViewModel and
        /// RemoveGridLayerViewModels select the last entry.
        /// </summary>
        public ObservableCollection<GridLayerViewModel> GridLayerViewModels { get; private set; }

        /// <summary>
        /// Raised after each show/hide pass and on every removal, passing this instance so
        /// listeners can read the new selection.
        /// </summary>
        public event Action<GridLayersViewModel> SelectedGridLayerViewModelChanged;

        /// <summary>
        /// While true, OnSelectedGirdLayerViewModelChanged does nothing; RemoveGridLayersViewModels
        /// sets it for the length of a batch.
        /// </summary>
        public bool IgnoreSelectedIndexChanged = false;

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                Set(ref _caption, value);
            }
        }

        public GridLayersViewModel(VmsWindowViewModel windowViewModel)
        {
            WindowViewModel = windowViewModel;
            GridLayerViewModels = new ObservableCollection<GridLayerViewModel>();
            // The background image id is fixed at construction and never changes afterwards.
            BackgroundImageID = new ImageIdentifier()
            {
                InstallationID = Guid.Empty,
                MediaID = 11004,
                Size = 800
            };
        }

        /// <summary>
        /// Subscribers are dropped first, so disposing and clearing the layers notifies no listener
        /// of this instance.
        /// </summary>
        public void Dispose()
        {
            SelectedGridLayerViewModelChanged = null;
            GridLayerViewModels.ForEach(gvm => gvm.Dispose());
            GridLayerViewModels.Clear();
        }

        private void RaiseSelectedGridLayerViewModelChanged()
        {
            SelectedGridLayerViewModelChanged?.Invoke(this);
        }
        /// <summary>
        /// gets or sets the selected grid view model
        /// </summary>
        public GridLayerViewModel SelectedGridLayerViewModel
        {
            set
            {
                // Set returns false when the new value equals the current one, so reselecting the
                // same layer runs no show/hide pass and raises no change event.
                if (Set(ref _selectedGridLayerViewModel, value))
                {
                    OnSelectedGirdLayerViewModelChanged();
                }
            }
            get
            {
                return _selectedGridLayerViewModel;
            }
        }

        /// <summary>
        /// returns the index of the currently selected map
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Returns -1 when nothing is selected or the selected layer is no longer in the
                // collection; with three layers and the second one selected, it returns 1.
                return GridLayerViewModels.IndexOf(_selectedGridLayerViewModel);
            }
        }

        public void HideAllLayer()
        {
            foreach (GridLayerViewModel gridLayerViewModel in GridLayerViewModels)
            {
                // Only hides the layers; the selection is kept, so SelectedLayerShow can bring the
                // selected layer back.
                gridLayerViewModel.LayerHide();
            }
        }

        public void SelectedLayerShow()
        {
            // With no selection this is a no-op rather than an error.
            if (SelectedGridLayerViewModel == null) return;
            SelectedGridLayerViewModel.LayerShow();
        }

        public void OnSelectedGirdLayerViewModelChanged()
        {
            //IgnoreSelectedIndexChanged is just set, if a number of layers are removed in RemoveGridLayerViewModels 
            //and at the end of the removing is set again the last layer as SelectedGridLayerViewModel, 
            //but we don't want to fire the event for every layer, which has to be deleted!
            if (!IgnoreSelectedIndexChanged)
            {
                // Visits every layer, so after the pass the selected layer is the one shown by
                // this pass and all others are hidden; with a null selection every layer is
                // hidden.
                foreach (GridLayerViewModel gridLayerViewModel in GridLayerViewModels)
                {
                    if (Equals(SelectedGridLayerViewModel, gridLayerViewModel))
                    {
                        gridLayerViewModel.LayerShow();
                    }
                    else
                    {
                        gridLayerViewModel.LayerHide();
                    }
                }
                // The event is raised only when the pass ran, never while the flag is set.
                RaiseSelectedGridLayerViewModelChanged();
            }
        }

        public bool ContainsGridLayer(Guid installationID, long id)
        {
            foreach (var item in GridLayerViewModels)
            {
                // Returns on the first match; an empty collection yields false.
                if (item.Equals(installationID,id))
                {
                    return true;
                }
            }
            return false;
        }
        public void BringToFront(Guid installationID, long id)
        {
            //GridLayerViewModels is a ObservableCollection, which doesn't forward the Equals of our Entity, therefore we need the index
            for (int i = 0; i < GridLayerViewModels.Count; i++)
            {
                GridLayerViewModel viewModel = GridLayerViewModels[i];
                if (viewModel.Equals(installationID,id))
                {
                    // Assigning through the property runs the show/hide pass, so the matched layer
                    // becomes the shown one; if it is already selected nothing changes, and if no
                    // layer matches the selection stays as it was.
                    SelectedGridLayerViewModel = viewModel;
                    break;
                }
            }
            
        }

        public void AddGridLayerViewModel(GridLayerViewModel viewModel)
        {
            // The single-argument form always selects the new layer.
            AddGridLayerViewModel(viewModel, true);
        }

        public void AddGridLayerViewModel(GridLayerViewModel viewModel, bool changeIndex)
        {
            // The layer is appended before the back-reference and display mode are set, so
            // collection-changed handlers see it before those two assignments.
            GridLayerViewModels.Add(viewModel);
            viewModel.GridLayersViewModel = this;
            // A layer that has no display mode takes the window's mode; a layer with an explicit
            // mode keeps it.
            if (viewModel.CurrentDisplayMode == DisplayMode.Undefined)
            {
                viewModel.CurrentDisplayMode = WindowViewModel.CurrentDisplayMode;
            }

            if (changeIndex)
            {
                // Last() is the layer just added, so it becomes selected and visible. With
                // changeIndex false the selection and the visibility of the layers stay as they
                // were.
                SelectedGridLayerViewModel = GridLayerViewModels.Last();
            }

            // Adding to an empty collection turns IsBackgroundVisible from true to false, so
            // bindings must be told.
            RaisePropertyChanged("IsBackgroundVisible");
            
        }

        public GridLayerViewModel RemoveGridLayerViewModel(Guid installationID, long id)
        {
            //GridLayerViewModels is a ObservableCollection, which doesn't forward the Equals of our Entity, therefore we need the index
            GridLayerViewModel viewModel = GridLayerViewModels.FirstOrDefault(gridLayerViewModel => gridLayerViewModel.Equals(installationID, id));
            if (viewModel != null)
            {
                // Only the first matching layer is removed, and it is not disposed; the caller
                // receives it and decides what to do with it.
                RemoveGridLayerViewModel(viewModel);
            }
            return viewModel;
        }
        
        public GridLayerViewModel GetGridLayerViewModel(Guid installationID, long id)
        {
            //GridLayerViewModels is a ObservableCollection, which doesn't forward the Equals of our Entity, therefore we need the index
            return GridLayerViewModels.FirstOrDefault(gridLayerViewModel => gridLayerViewModel.Equals(installationID, id));
        }

        public List<GridLayerViewModel> GetAllGridLayerViewModel(Guid installationID, long id)
        {
            // Unlike GetGridLayerViewModel, this returns every match, in collection order, and an
            // empty list when none match.
            return GridLayerViewModels.FindAll(x => x.Equals(installationID,id)).ToList();
           
        }

        public void RemoveGridLayerViewModels(Predicate<GridLayerViewModel> predicate)
        {
            // The matches are gathered first, so the loop below walks a separate collection while
            // layers are being removed from GridLayerViewModels.
            ObservableCollection<GridLayerViewModel> gridLayerViewModels = GridLayerViewModels.FindAll(predicate);
            if (gridLayerViewModels != null && gridLayerViewModels.Count == 0) return;

            // From here until the flag is cleared, changes to the selection skip the show/hide
            // pass. RaiseSelectedGridLayerViewModelChanged does not consult the flag, so each
            // RemoveGridLayerViewModel call below still raises the event.
            IgnoreSelectedIndexChanged = true;
            if (gridLayerViewModels != null)
            {
                foreach (GridLayerViewModel gridLayerViewModel in gridLayerViewModels)
                {
                    // Passing false skips the close-message question, so every matched layer is
                    // removed and disposed without asking the user.
                    RemoveAndDisposeGridLayerViewModel(gridLayerViewModel, false);
                }                
            }
            IgnoreSelectedIndexChanged = false;
            // Example: with layers A, B, C and a predicate matching A and C, only B remains and is
            // selected. If B was already selected, Set sees no change and no show/hide pass runs.
            if (GridLayerViewModels.Count != 0)
            {
                // Selecting the last remaining layer runs the show/hide pass once, after the flag
                // is cleared. When nothing remains, the removal has already cleared the selection.
                SelectedGridLayerViewModel = GridLayerViewModels.Last();
            }
           
        }        
        
        public void RemoveGridLayerViewModel(GridLayerViewModel viewModel)
        {
            // The layer is deselected before its handlers are detached, so listeners still get the
            // deselection.
            viewModel.LayerDeselect();
            //unregister all events
            foreach (VmsWindowViewModel aVmsWindowViewModel in ApplicationViewModel.ViewModel.AllWindows)
            {
                // Handlers are removed for all windows, because a layer that was moved between
                // windows may have been hooked to a window other than this one.
                viewModel.GridObjectSelectEvent -= aVmsWindowViewModel.OnGridObjectSelected;
                viewModel.GridObjectDeselectEvent -= aVmsWindowViewModel.OnGridObjectDeselected;
            }
            viewModel.LayerSelected -= ApplicationViewModel.ViewModel.OnLayerSelected;
            //remove
            GridLayerViewModels.Remove(viewModel);
            // The backing field is cleared without going through the setter, so no show/hide pass
            // runs for the remaining layers; only the property change is announced.
            if (Equals(_selectedGridLayerViewModel, viewModel))
            {
                _selectedGridLayerViewModel = null;
                RaisePropertyChanged("SelectedGridLayerViewModel");
            }
            // Raised on every call, whether or not the removed layer was the selected one.
            RaiseSelectedGridLayerViewModelChanged();
            RaisePropertyChanged("IsBackgroundVisible");
        }

        public void RemoveAndDisposeGridLayerViewModel(GridLayerViewModel viewModel, bool showLayerMessages)
        {
            if (showLayerMessages)
            {
                // The layer supplies its reasons against closing; an empty list means it can be
                // closed without asking.
                List<string> messages = viewModel.GetCloseMessages();
                if (messages.Count > 0)
                {
                    //there are problems with the removing
                    string caption = Resource1.GridLayerCloseQuestion;
                    StringBuilder sb = new StringBuilder();
                    // add each message in a new line
                    messages.ForEach(line => sb.AppendLine(line));
                    string sWarning = sb.ToString();

                    VmsDialogResult result = VmsDialogs.ShowQuestion(caption, sWarning, false);
                    // Only an explicit No cancels; the layer then stays in the collection and is
                    // not disposed. Any other result goes ahead with the removal.
                    if (result == VmsDialogResult.No)
                    {
                        return;
                    }
                }
            }
            RemoveGridLayerViewModel(viewModel);
            // Disposal happens after removal, so the layer is already out of the collection and
            // detached when it is torn down.
            viewModel.Dispose();
        }

        #region background image

        /// <summary>
        /// gets whether the background image is visible or not
        /// </summary>
        public bool IsBackgroundVisible
        {
            get
            {
                // True exactly when no layer is present; Add and Remove raise a change for this
                // property because it depends on the count.
                return GridLayerViewModels.Count == 0;
            }
        }

        /// <summary>
        /// gets the image id of the background image
        /// </summary>
        public ImageIdentifier BackgroundImageID { get; }

        #endregion

        #region IVmsViewModel Member

        public void Init(Configuration configuration)
        {
            // Always throws: this view model is not configured through Init.
            throw new NotSupportedException("Init is not supported in GridLayersViewModel");
        }

        /// <summary>
        /// updates the configuration
        /// </summary>
        /// <param name="configuration"></param>
        public void UpdateConfiguration(Configuration configuration)
        {
            // Always throws as well; configuration updates are not handled by this view model.
            throw new NotSupportedException("UpdateConfiguration is not supported in GridLayersViewModel");
        }
        #endregion

        #region DropTarget

        public void DragOver(DropInfo dropInfo)
        {
            if (dropInfo == null) return;

            if (dropInfo.IsText)
            {
                // Text is accepted as copy or move before any other check, because text drops
                // carry no drag source.
                dropInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                return;
            }
            

            // Without a drag source, or when dropping onto the element the drag started from, no
            // effect is set and the drop is not offered.
            if (dropInfo.DragInfo == null) return;
            if (Equals(dropInfo.VisualTarget, dropInfo.DragInfo.VisualSource)) return;

            //check which one was dragged
            if (dropInfo.Data is EntityTreeNodeViewModel || dropInfo.Data is GridLayerViewModel || dropInfo.Data is DragDropObject 
                || dropInfo.Data is GridObjectViewModel)
            {
                // Only these four payload types are accepted; anything else keeps the default
                // effect.
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        public void Drop(DropInfo dropInfo)
        {
            if (dropInfo == null) return;

            if (dropInfo.IsText)
            {
                // Text drops are handled as camera identifier strings and do not take the focus
                // step below.
                ShowAssignedCam(dropInfo.Text);
                return;
            }
            
            if (dropInfo.DragInfo == null) return;
            // Same guards as DragOver, so Drop acts only on drops that DragOver offered.
            if (Equals(dropInfo.VisualTarget, dropInfo.DragInfo.VisualSource)) return;

            //set the focus to the window we drop at.
            WindowViewModel.Window.Focus();

            //check which one was dragged           
            if (dropInfo.Data is EntityTreeNodeViewModel)
            {
                EntityTreeNodeViewModel droppedObject = (EntityTreeNodeViewModel)dropInfo.Data;
                
                //is the window already in Live - mode?
                if (WindowViewModel.StayInLiveMode)
                {
                    ApplicationViewModel.ViewModel.ShowGridLayer(droppedObject.InstallationID, droppedObject.ID, DisplayMode.Live,
                     WindowViewModel.WindowIndex, false);                   
                }
                else
                {
                    //determine the displaymode with which to show the layer      
                    ApplicationViewModel.ViewModel.ShowGridLayer(droppedObject.InstallationID, droppedObject.ID, ApplicationViewModel.ViewModel.CurrentDisplayMode,
                     WindowViewModel.WindowIndex, false);
                }
                
            
            }
            else if (dropInfo.Data is DragDropObject)
            {
                DragDropObject droppedObject = (DragDropObject)dropInfo.Data;
                
                //is the window already in Live - mode?
                if (WindowViewModel.StayInLiveMode)
                {
                    ApplicationViewModel.ViewModel.ShowGridLayer(droppedObject.InstallationID, droppedObject.EntityID, DisplayMode.Live,
                     WindowViewModel.WindowIndex, false);
                }
                else
                {
                    //determine the displaymode with which to show the layer      
                    ApplicationViewModel.ViewModel.ShowGridLayer(droppedObject.InstallationID, droppedObject.EntityID, ApplicationViewModel.ViewModel.CurrentDisplayMode,
                    WindowViewModel.WindowIndex, false);
                }
            
                
            }
            else if (dropInfo.Data is GridObjectViewModel)
            {
                GridObjectViewModel selectedGridObjectViewModel = dropInfo.Data as GridObjectViewModel;
                DigitalPresetPosition digitalPresetPosition = null;

                CameraGridObjectViewModel cameraGridObjectViewModel = selectedGridObjectViewModel as CameraGridObjectViewModel;

                // Only camera objects carry a digital preset; for other grid objects the preset
                // stays null and the layer opens without one.
                if (cameraGridObjectViewModel != null)
                {
                    // A camera with no render facade cancels the whole drop, because its dewarping
                    // and zoom state cannot be read.
                    if (cameraGridObjectViewModel.CameraGridObject.RenderFacade == null)
                    {
                        return;
                    }
                    //because right now the CameraGridObjectViewModel does not know on which layer it is located it can not save the position on it's own, therefore it is done here
                    digitalPresetPosition = new DigitalPresetPosition(cameraGridObjectViewModel.GetDewarpingPosition(), cameraGridObjectViewModel.GetZoomInfo());
                }

                //is the window already in Live - mode?
                if (WindowViewModel.StayInLiveMode)
                {
                    ApplicationViewModel.ViewModel.ShowGridLayer(selectedGridObjectViewModel.InstallationID, selectedGridObjectViewModel.EntityID, DisplayMode.Live,
                     WindowViewModel.WindowIndex, false, digitalPresetPosition);
                }
                else
                {
                    //determine the displaymode with which to show the layer      
                    ApplicationViewModel.ViewModel.ShowGridLayer(selectedGridObjectViewModel.InstallationID, selectedGridObjectViewModel.EntityID, ApplicationViewModel.ViewModel.CurrentDisplayMode,
                    WindowViewModel.WindowIndex, false, digitalPresetPosition);

                }
            }
            else if (dropInfo.Data is GridLayerViewModel)
            {
                GridLayerViewModel dropInfoData = dropInfo.Data as GridLayerViewModel;

                if (dropInfoData == null) return;
            
                //somebody dragged between windows with different display modes
                if (WindowViewModel.CurrentDisplayMode != dropInfoData.GridLayersViewModel.WindowViewModel.CurrentDisplayMode)
                {
                    //since two of them probably want to use the same isearch or something like that, we do actually create a new gridlayerviewmodel.
                    GridLayerEntity gridLayerEntity = dropInfoData.GridLayerEntity;

                    GridLayerViewModel newLayerViewModel;
                    // The grid object manager depends on the target window's mode: Archive and LPR
                    // use their controller's manager, Alarm uses none with the flag set to true,
                    // and every other mode uses none with the flag set to false.
                    if (WindowViewModel.CurrentDisplayMode == DisplayMode.Archive)
                    {
                        newLayerViewModel = GridLayerViewModel.CreateGridLayer(gridLayerEntity, 
                            ApplicationViewModel.ViewModel.ArchiveController.GetGridObjectManager(), false);
                    }
                    else if (WindowViewModel.CurrentDisplayMode == DisplayMode.LPR)
                    {
                        newLayerViewModel = GridLayerViewModel.CreateGridLayer(gridLayerEntity,
                            ApplicationViewModel.ViewModel.LPRController.GetGridObjectManager(), false);
                    }
                    else if (WindowViewModel.CurrentDisplayMode == DisplayMode.Alarm)
                    {
                        newLayerViewModel = GridLayerViewModel.CreateGridLayer(gridLayerEntity,
                            null, true);
                    }
                    else
                    {
                        newLayerViewModel = GridLayerViewModel.CreateGridLayer(gridLayerEntity, null, false);
                    }
                                        
                    // The copy is hooked to the main window's selection handlers and to the
                    // application's layer selection before it is shown.
                    newLayerViewModel.GridObjectSelectEvent += ApplicationViewModel.ViewModel.MainWindow.OnGridObjectSelected;
                    newLayerViewModel.GridObjectDeselectEvent += ApplicationViewModel.ViewModel.MainWindow.OnGridObjectDeselected;
                    
                    newLayerViewModel.LayerSelected += ApplicationViewModel.ViewModel.OnLayerSelected;
                    // Form records the index of the window that now holds the layer.
                    newLayerViewModel.Form = WindowViewModel.WindowIndex;
                    
                    ApplicationViewModel.ViewModel.ShowGridLayer(newLayerViewModel, WindowViewModel.CurrentDisplayMode, WindowViewModel.WindowIndex);                
                    return;
                }
                else
                {
                    //no copying - just moving the layerViewModel, so all search results are retained.
                    GridLayerViewModel dataAsGridLayerViewModel = dropInfoData as GridLayerViewModel;
                    if (dataAsGridLayerViewModel != null && dataAsGridLayerViewModel.SelectedGridObject is CameraGridObjectViewModel)
                    {
                        CameraGridObjectViewModel vemo = dataAsGridLayerViewModel.SelectedGridObject as CameraGridObjectViewModel;
                        if (vemo.ISearch.IsISearchEnabled)
                        {
                            // When the selected camera has iSearch enabled, the results are told
                            // to skip the delete question and keep their data once, for the
                            // removal from the source window just below.
                            vemo.ISearch.Results.SuppressAskForDeletionAndNoResultDeletionOnce = true;
                        }
                    }
                    // Removing through the source collection detaches the layer's handlers from
                    // every window and from the application, so the handlers re-added below are
                    // the only ones it has.
                    dataAsGridLayerViewModel.GridLayersViewModel.RemoveGridLayerViewModel(dataAsGridLayerViewModel);
                    dataAsGridLayerViewModel.GridObjectSelectEvent += ApplicationViewModel.ViewModel.MainWindow.OnGridObjectSelected;
                    dataAsGridLayerViewModel.GridObjectDeselectEvent += ApplicationViewModel.ViewModel.MainWindow.OnGridObjectDeselected;
                    
                    dataAsGridLayerViewModel.LayerSelected += ApplicationViewModel.ViewModel.OnLayerSelected;
                    
                    dataAsGridLayerViewModel.Form = WindowViewModel.WindowIndex;//set the new form
                    // Adding appends the layer here and selects it, so the moved layer becomes the
                    // shown layer in this window.
                    AddGridLayerViewModel(dataAsGridLayerViewModel);
                }                
            }                              
        }

        #endregion
        
        private void ShowAssignedCam(string identifierString)
        {
            ShowConfigureLogo(identifierString);
        }
        
        private void ShowConfigureLogo(string identifierString)
        {
            //prepare the search parameters
            Predicate<Guid> installationPredicate = candidateID =>
            {
                return true;
            };
            
            //ask for a valid id
            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, installationPredicate);
            // The choice yields Guid.Empty when no installation was picked, and then nothing is
            // shown.
            if (installationID.Equals(Guid.Empty)) return;

            //get the installation
            InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(installationID);
            //get the user
            long branchID = ((IEntityRepository)installationFacade.EntityAgent).GetLightweightEntity(installationFacade.AuthAgent.CurrentUserID).GetBranchID();

            CameraSelectionView cameraSelectionView = new CameraSelectionView();

            // Add the ViewModel to the View
            cameraSelectionView.DataContext = new CameraSelectionViewModel(installationID, branchID);
            cameraSelectionView.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // A mapping is looked up by exact match of the identifier string; the first match in
            // the configuration wins.
            StringCameraMapping stringCameraMapping =
                ConfigurationManager.Conf.StringCameraMappings.Find(p => p.IdentifierString == identifierString);
            
            if (stringCameraMapping != null)
            {
                //its been asigned before, just play the cam
                ApplicationViewModel.ViewModel.ShowGridLayer(stringCameraMapping.InstallationID,
                    stringCameraMapping.EntityID, ApplicationViewModel.ViewModel.CurrentDisplayMode, WindowViewModel.WindowIndex, false);
                return;
            }
            
            //if it's not already configures show the config dialog
            bool? result = VmsDialogs.ShowDialog(cameraSelectionView);
            // A cancelled or closed dialog gives false or null, and then nothing is stored or
            // shown.
            if (result == true)
            {
                stringCameraMapping = new StringCameraMapping();
                // The id of the camera picked in the dialog becomes the target of the new mapping.
                stringCameraMapping.EntityID = ((CameraSelectionViewModel) cameraSelectionView.DataContext).AvailableCameras.SelectedEntry.Entity.ID;
                stringCameraMapping.IdentifierString = identifierString;
                stringCameraMapping.InstallationID = installationID;

                // The new mapping is stored in the shared configuration, so the next drop of the
                // same string opens this camera without asking.
                ConfigurationManager.Conf.StringCameraMappings.Add(stringCameraMapping);
                ApplicationViewModel.ViewModel.ShowGridLayer(stringCameraMapping.InstallationID,
                    stringCameraMapping.EntityID, ApplicationViewModel.ViewModel.CurrentDisplayMode, WindowViewModel.WindowIndex, false);
            }
        }

    }
}
