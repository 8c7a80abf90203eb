/*
 * Keeps an ordered set of configuration tabs for one window, tracks which tab is selected, and
 * derives the caption and mode type shown for it. Adding a tab selects it, and removing the
 * selected tab passes the selection to the last remaining one. Every real change of selection
 * tells the tabs which one is selected and then raises SelectedConfigLayerViewModelChanged. Drag
 * and drop moves a tab between windows by removing it through its current owner's window and
 * adding it through this window.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using SolneDor.TextResources;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolneDor.Controls
{
    /// <summary>
    /// Holds the configuration tabs of one window and accepts tabs dragged in from another window.
    /// </summary>
    public class ConfigLayersViewModel : ObservableObject, VmsViewModel, DropTarget, IDisposable
    {
        #region Private Members
        /// <summary>
        /// SelectedIndex looks this field up in the collection, so a tab that is not in the
        /// collection reads as index -1.
        /// </summary>
        private ConfigLayerViewModel _selectedConfigLayerViewModel;
        private string _configModeType = string.Empty;
        private string _layerCaptionText=string.Empty;
        /// <summary>
        /// Starts true to match the empty collection; only adding and removing tabs update it.
        /// </summary>
        private bool _isEmpty = true;
        #endregion
        #region Public Properties
        /// <summary>
        /// Kept in insertion order, so the last element is the most recently added tab.
        /// </summary>
        public ObservableCollection<ConfigLayerViewModel> ConfigLayerViewModels { get; private set; }
        /// <summary>
        /// -1 when nothing is selected.
        /// </summary>
        public int SelectedIndex { get { return ConfigLayerViewModels.IndexOf(_selectedConfigLayerViewModel); } }
        public ConfigLayerViewModel SelectedConfigLayerViewModel
        {
            get { return _selectedConfigLayerViewModel; }
            set {
                // Set returns false when the same tab is set again, so the select, deselect and
                // notify steps run only on a real change.
                if (Set(ref _selectedConfigLayerViewModel, value)) {
                    OnSelectedConfigLayerViewModelChanged();
                }
            }
        }
        public string ConfigModeType
        {
            get { return _configModeType;}
            set { Set(ref _configModeType, value); }
        }
        public string LayerCaptionText {
            get { return _layerCaptionText; }
            set { Set(ref _layerCaptionText, value); }
        }
        public bool IsEmpty
        {
            get { return _isEmpty;}
            set { Set(ref _isEmpty, value); }
        }
        /// <summary>
        /// Forwards to Exit, which acts on the selected tab only.
        /// </summary>
        public ICommand ButtonExitCommand { get; private set; }
        /// <summary>
        /// Created with the view model and disposed and set to null in Dispose.
        /// </summary>
        public ConfigWizardViewModel WizardViewModel { get; set; }
        public VmsWindowViewModel WindowViewModel { get; private set; }

        /// <summary>
        /// Receives the selected tab, or null when no tab is selected.
        /// </summary>
        public event Action<ConfigLayerViewModel> SelectedConfigLayerViewModelChanged;
        #endregion
        #region Constructor Destructor
        public ConfigLayersViewModel(VmsWindowViewModel windowViewModel) {
            WindowViewModel = windowViewModel;
            ConfigLayerViewModels = new ObservableCollection<ConfigLayerViewModel>();
            WizardViewModel = new ConfigWizardViewModel();
            ButtonExitCommand = new RelayCommand((param) => {
                Exit();
            });
        }
        /// <summary>
        /// Does not touch the tabs; a second call finds the wizard already null and only clears the
        /// event again.
        /// </summary>
        public void Dispose(){
            SelectedConfigLayerViewModelChanged = null;
            if(WizardViewModel != null){
                WizardViewModel.Dispose();
                WizardViewModel = null;
            }
        }
        #endregion
        #region DataChanged
        /// <summary>
        /// Marks the new tab as selected and all others as deselected before notifying listeners;
        /// with no listener attached, none of this happens.
        /// </summary>
        private void OnSelectedConfigLayerViewModelChanged()
        {
            // The caption and mode type are updated even when no listener is attached.
            UpdateLayerCaptionText();
            if (SelectedConfigLayerViewModelChanged != null) {
                if (SelectedIndex < 0) {
                    SelectedConfigLayerViewModelChanged.Invoke(null);
                }
                else {
                    // With three tabs and index 1 selected, tab 1 gets LayerSelected, tabs 0 and 2
                    // get LayerDeselected, and then listeners receive tab 1.
                    var configLayerViewModel = ConfigLayerViewModels[SelectedIndex];
                    configLayerViewModel.LayerSelected();
                    for (int i = 0; i < ConfigLayerViewModels.Count; i++) {
                        if (i != SelectedIndex) {
                            ConfigLayerViewModels[i].LayerDeselected();
                        }
                    }
                    SelectedConfigLayerViewModelChanged.Invoke(configLayerViewModel);
                }
            }
        }
        #endregion
        public bool ContainsConfigLayer(IConfigLayerViewModel configLayerViewModel)
        {
            // A null tab gives false without a lookup; tabs are matched by ID, so another instance
            // with the same ID also counts.
            return configLayerViewModel != null && ContainsConfigLayer(configLayerViewModel.ID);
        }
        public bool ContainsConfigLayer(long id)
        {
            bool contains = false;
            var find = ConfigLayerViewModels.Find(p => p.ID == id);
            if (find != null) {
                contains = true;
            }
            return contains;
        }
        public void BringToFront(ConfigLayerViewModel configLayerViewModel)
        {
            if (configLayerViewModel == null)
            {
                return;
            }
            BringToFront(configLayerViewModel.ID);
        }

        /// <summary>
        /// The first tab with a matching ID wins; an unknown ID leaves the selection unchanged.
        /// </summary>
        public void BringToFront(long id) {
            for (int i = 0; i < ConfigLayerViewModels.Count; i++) {
                ConfigLayerViewModel viewModel = ConfigLayerViewModels[i];
                if (viewModel.ID.Equals(id)) {
                    SelectedConfigLayerViewModel = viewModel;
                    break;
                }
            }
        }
        /// <summary>
        /// Empties both texts when the selection is not in the collection, otherwise copies them
        /// from the selected tab.
        /// </summary>
        public void UpdateLayerCaptionText()
        {
            if (SelectedIndex < 0)
            {
                LayerCaptionText = string.Empty;
                ConfigModeType = string.Empty;
                return;
            }
            LayerCaptionText = ConfigLayerViewModels[SelectedIndex].DisplayName;
            ConfigModeType = ConfigLayerViewModels[SelectedIndex].ConfigModeType;
        }
        #region Add/Remove views

        /// <summary>
        /// Sets the tab's owner and its dialog callbacks; the tab is added without checking whether
        /// it is already present.
        /// </summary>
        public void AddConfigLayerViewModel(ConfigLayerViewModel viewModel)
        {
            ConfigLayerViewModels.Add(viewModel);
            viewModel.ConfigLayersViewModel = this;
            viewModel.OnGetInput = VmsDialogs.ShowInput;
            // The callback's error and description arguments are handed to ShowError in swapped
            // positions.
            viewModel.OnShowError = (message, error, description) => VmsDialogs.ShowError(message, description, error);
            viewModel.OnShowInfo = (message, description) => VmsDialogs.ShowInfo(message, description);
            viewModel.OnShowQuestion = VmsDialogs.ShowQuestion;
            // A newly added tab always becomes the selected one.
            SelectedConfigLayerViewModel = ConfigLayerViewModels.Last();
            // Always false here, because a tab was just added.
            IsEmpty = ConfigLayerViewModels.Count == 0;
        }
        public void Exit() {
            // The Count check never fails for a valid index; SelectedIndex > -1 is what guards the
            // call.
            if (SelectedIndex > -1 && ConfigLayerViewModels.Count >= SelectedIndex) {
                ConfigLayerViewModels[SelectedIndex].Exit();
            }
        }
        /// <summary>
        /// Removing through a snapshot avoids changing the collection while it is being enumerated.
        /// </summary>
        public void RemoveConfigLayerViewModels(Predicate<ConfigLayerViewModel> predicate) {
            var configLayerViewModels = ConfigLayerViewModels.FindAll(predicate);
            foreach(var configLayerViewModel in configLayerViewModels) {
                RemoveConfigLayerViewModel(configLayerViewModel);
            }
        }

        public void RemoveConfigLayerViewModel(ConfigLayerViewModel viewModel)
        {
            // A tab that is not in the collection is ignored, and its callbacks are left
            // untouched.
            if (ConfigLayerViewModels.Contains(viewModel))
            {
                // Detaching the callbacks stops a removed tab from raising dialogs; a removed
                // selected tab passes the selection to the last remaining tab.
                viewModel.OnGetInput = null;
                viewModel.OnShowError = null;
                viewModel.OnShowInfo = null;
                viewModel.OnShowQuestion = null;

                ConfigLayerViewModels.Remove(viewModel);
                // IsEmpty is updated before the selection changes, so selection listeners already
                // see the new value.
                IsEmpty = ConfigLayerViewModels.Count == 0;
                if (_selectedConfigLayerViewModel == viewModel) {
                    // With tabs A, B and C and B selected, removing B selects C; removing the only
                    // tab sets the selection to null and listeners receive null.
                    SelectedConfigLayerViewModel = ConfigLayerViewModels.LastOrDefault();
                }
            }
        }

        #endregion
        #region DropTarget Implementation
        public void DragOver(DropInfo dropInfo) {
            if (dropInfo == null || dropInfo.DragInfo == null) {
                return;
            }
            // Dropping onto the same tab strip it came from is ignored; only a
            // ConfigLayerViewModel enables a move.
            if (dropInfo.VisualTarget == dropInfo.DragInfo.VisualSource) {
                return;
            }
            if (!(dropInfo.Data is ConfigLayerViewModel)) {
                return;
            }

            // In every other case Effects is left as it was, so no move is offered.
            dropInfo.Effects = DragDropEffects.Move;
        }

        public void Drop(DropInfo dropInfo) {
            if (dropInfo == null) {
                return;
            }
            // Drop assumes DragInfo is set, unlike DragOver, which checks it.
            if (dropInfo.VisualTarget == dropInfo.DragInfo.VisualSource) {
                return;
            }
            ConfigLayerViewModel configLayerViewModel = dropInfo.Data as ConfigLayerViewModel;
            if (configLayerViewModel == null) {
                return;
            }

            // Goes through the owning windows so each side updates its own state; the add sets the
            // tab's new owner.
            configLayerViewModel.ConfigLayersViewModel.WindowViewModel.RemoveConfigLayerViewModel(configLayerViewModel);
            // Adding through this window makes the tab the selected one here, as
            // AddConfigLayerViewModel selects each new tab.
            WindowViewModel.AddConfigLayerViewModel(configLayerViewModel);
        }
        #endregion
    }
}
