/*
 * Keeps the map's object view models and their WPF controls in step with added, removed and
 * changed map objects. Each entry point first checks DelegateUtils.CheckAccess; when that fails,
 * it re-invokes itself through DelegateUtils.Invoke and returns, so the work only runs where
 * access is granted. Add and remove bracket their changes with SetIgnoreModified and
 * ResetIgnoreModified, then request the delayed execution. A change is handled as a remove
 * followed by an add, and the selection is carried over by entity ID.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Map.Advanced;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    internal class MapObjectHandler
    {
        private readonly AdvancedMapViewModel _mapViewModel;
        private readonly IDelayedExecution _delayedExecution;

        public MapObjectHandler(AdvancedMapViewModel mapViewModel, IDelayedExecution delayedExecution)
        {
            _mapViewModel = mapViewModel;
            _delayedExecution = delayedExecution;
        }

        internal void OnMapObjectChanged(IMapObject mapObject)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke((Action<IMapObject>)OnMapObjectChanged, mapObject);
                return;
            }
            // The value returned here goes back to ResetIgnoreModified at the end; the nested
            // remove and add calls do the same with their own saved value.
            bool ignoreModified = _mapViewModel.SetIgnoreModified();
            // The selection is copied before clearing because the remove discards the old view
            // models. Each old entry is later matched by entity ID against the rebuilt list, and
            // the match is reselected and highlighted; unmatched entries drop out.
            System.Collections.Generic.List<IMapObjectViewModel> previousSelectedObjects = new System.Collections.Generic.List<IMapObjectViewModel>(_mapViewModel.SelectedObjects);
            _mapViewModel.SelectedObjects.Clear();
            OnMapObjectRemoved(mapObject);
            OnMapObjectAdded(mapObject);
            foreach (IMapObjectViewModel previousSelectedObject in previousSelectedObjects)
            {
                IMapObjectViewModel newObjectWithSameEntity = _mapViewModel.MapObjectViewModels.Find(
                    mapObjectViewModel => IsSameEntityId(mapObjectViewModel, previousSelectedObject));
                if (newObjectWithSameEntity != null)
                {
                    _mapViewModel.SelectedObjects.Add(newObjectWithSameEntity);
                    newObjectWithSameEntity.IconViewModel.Highlight = true;
                }
            }
            // The selection list was changed directly, so the properties derived from it are
            // raised by hand.
            _mapViewModel.RaisePropertyChanged("FirstSelectedObject");
            _mapViewModel.RaisePropertyChanged("FirstSelectedObjectExists");
            _mapViewModel.RaisePropertyChanged("IsSingleSelection");
            _mapViewModel.ResetIgnoreModified(ignoreModified);
        }

        internal void OnMapObjectAdded(IMapObject newMapObject)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke((Action<IMapObject>)OnMapObjectAdded, newMapObject);
                return;
            }
            bool ignoreModified = _mapViewModel.SetIgnoreModified();
            AdvancedMapObjectViewModel newMapObjectViewModel = new AdvancedMapObjectViewModel(_mapViewModel, newMapObject, new ViewFactoryCircleSegment(), InstallationManager.GetInstance());
            AddMapObjectViewModel(newMapObjectViewModel);
            newMapObjectViewModel.SetMapObjectVisibility();
            _mapViewModel.CheckIfFieldOfViewShouldBeDisplayed(newMapObjectViewModel);
            _mapViewModel.OnWindowSizeChanged();
            _mapViewModel.ResetIgnoreModified(ignoreModified);
            _delayedExecution.RequestExecution();
        }

        private void AddMapObjectViewModel(AdvancedMapObjectViewModel newMapObjectViewModel)
        {
            // Outside config mode, an object that would push the count over the license is not
            // added and gets no controls; in config mode the limit is not checked here.
            if (!_mapViewModel.IsConfigMode && (_mapViewModel.IsAdvancedMapLicenseExceeded(_mapViewModel.MapObjectViewModels.Count + 1)))
            {
                return;
            }
            _mapViewModel.MapObjectViewModels.Add(newMapObjectViewModel);
            // Later changes to the object are reported to the map view model through this
            // delegate.
            newMapObjectViewModel.Modified = _mapViewModel.OnAdvancedMapObjectViewModelModified;

            foreach (Control control in newMapObjectViewModel.GetControls())
            {
                _mapViewModel.MapObjects.Add(control);
            }
        }

        internal void OnMapObjectRemoved(IMapObject removedMapObject)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke((Action<IMapObject>)OnMapObjectRemoved, removedMapObject);
                return;
            }
            bool ignoreModified = _mapViewModel.SetIgnoreModified();
            // Controls are removed from MapObjects before the view models go, because after
            // RemoveAll they could no longer be found. Both steps match on MapElement.ID, so every
            // view model for that element is dropped.
            _mapViewModel.MapObjectViewModels.FindAll(vm => vm.MapObject.MapElement.ID == removedMapObject.MapElement.ID)
                         .ForEach(vm => vm.GetControls().ToList().ForEach(control => _mapViewModel.MapObjects.Remove(control)));
            _mapViewModel.MapObjectViewModels.RemoveAll(vm => vm.MapObject.MapElement.ID == removedMapObject.MapElement.ID);
            _mapViewModel.OnWindowSizeChanged();
            _mapViewModel.ResetIgnoreModified(ignoreModified);
            _delayedExecution.RequestExecution();
        }

        /// <summary>
        /// Compares by Entity.ID, whereas removal matches on MapElement.ID.
        /// </summary>
        private static bool IsSameEntityId(IMapObjectViewModel viewModelA, IMapObjectViewModel viewModelB)
        {
            return viewModelA.MapObject.Entity.ID == viewModelB.MapObject.Entity.ID;
        }
    }
}
