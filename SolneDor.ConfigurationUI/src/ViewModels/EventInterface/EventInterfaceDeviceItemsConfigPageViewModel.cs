/*
 * Presents the device's items and state triggers as one flat list of view models, built
 * depth-first from the device entity, with commands to expand or collapse a TreeListView. Each
 * entry reports edits through its Modified callback, which raises the page's Modified event.
 * GetModifiedItems yields the entities behind edited entries for the layer to save, and
 * UpdateEntity copies the enabled flag and icon back into them. Validation checks the license
 * before running base validation.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using EventInterfaceDeviceEntity = SolneDor.BusinessLogic.HeavyweightEntities.EventInterfaceDeviceEntity;

#endregion

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    //-------------------------------------------------------------------------------
    internal class EventInterfaceDeviceItemsConfigPageViewModel : ConfigPageViewModel
    {
        private readonly ILicenseChecker _licenseChecker;

        public ICommand ExpandAllCommand { get; }

        public ICommand CollapseAllCommand { get; }

        public GenericListViewModel<ImageIdentifier> AvailableIcons { get; }

        protected override IEntityAgent EntityAgent { get; }

        private bool _allowEditing = true;

        private List<EventInterfaceItemBaseViewModel> _itemViewModels;

        //--------------------------------------------------------
        public EventInterfaceDeviceItemsConfigPageViewModel(IEntityAgent entityAgent,
            GenericListViewModel<ImageIdentifier> availableIcons, ILicenseChecker licenseChecker)
        {
            // IgnoreModified is held true across the whole setup and cleared at the end, the same
            // bracket UpdateViewModel uses.
            IgnoreModified = true;
            _licenseChecker = licenseChecker;
            EntityAgent = entityAgent;
            PageCaption = Resource1.Items;
            ItemViewModels = new List<EventInterfaceItemBaseViewModel>();
            AvailableIcons = availableIcons;
            ExpandAllCommand = new RelayCommand(ExpandAll);
            CollapseAllCommand = new RelayCommand(CollapseAll);
            IgnoreModified = false;
        }

        //--------------------------------------------------------
        public override ScrollBarVisibility IsVerticalScrollable => ScrollBarVisibility.Disabled;

        /// <summary>
        /// Item view models are disposed after the base page; UpdateViewModel also disposes the old
        /// list before replacing it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ItemViewModels.ForEach(i => i.Dispose());
        }

        public bool AllowEditing
        {
            get => _allowEditing;
            set
            {
                // The change notification is raised only when the value actually changes.
                if (value != _allowEditing)
                {
                    _allowEditing = value;
                    OnPropertyChanged(false, nameof(AllowEditing));
                }
            }
        }

        public List<EventInterfaceItemBaseViewModel> ItemViewModels
        {
            get => _itemViewModels;
            set
            {
                _itemViewModels = value;
                OnPropertyChanged(true, nameof(ItemViewModels));
            }
        }

        /// <summary>
        /// The cast throws when the layer entity is not an event interface device.
        /// </summary>
        public EventInterfaceDeviceEntity EventInterfaceDevice =>
            (EventInterfaceDeviceEntity)LayerHeavyweightEntity;

        private void ExpandAll(object parameter)
        {
            // The command parameter must be a TreeListView; any other parameter does nothing.
            if (parameter is TreeListView treeView)
            {
                treeView.ExpandAllNodes();
            }
        }

        private void CollapseAll(object parameter)
        {
            if (parameter is TreeListView treeView)
            {
                treeView.CollapseAllNodes();
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = ignoreModified;
            // The old entries are disposed before the list is rebuilt from the device, with no
            // parent view model for the top level.
            ItemViewModels.ForEach(i => i.Dispose());
            ItemViewModels = UpdateItems(EventInterfaceDevice, null);
            base.UpdateViewModel(entityAgent, ignoreModified);
            // IgnoreModified ends as false whatever value was passed in.
            IgnoreModified = false;
        }

        public override DataValidResult DataValid()
        {
            // When the license check fails, its result is returned and base validation is skipped.
            DataValidResult isLicenseValid = _licenseChecker.Check(ItemViewModels);
            if (isLicenseValid.IsValid)
            {
                isLicenseValid = base.DataValid();
            }

            return isLicenseValid;
        }

        private string GetItemTypeName(int itemTypeId)
        {
            try
            {
                // Find returns null when no type matches, so reading Name throws and the catch
                // returns the fallback text with the ID.
                return EventInterfaceDevice.SupportedItemTypes.Find(type => type.Id == itemTypeId).Name;
            }
            catch (Exception)
            {
                return String.Format("Unknown ID + {0}", itemTypeId);
            }
        }

        public List<EventInterfaceItemBaseViewModel> UpdateItems(HeavyweightEntity parentEntity,
            EventInterfaceItemBaseViewModel parentItemViewModel)
        {
            var itemViewModels = new List<EventInterfaceItemBaseViewModel>();
            // The children are copied first, so the loop walks a snapshot of the child list.
            var children = new List<HeavyweightEntity>(parentEntity.Children);

            foreach (var itemEntity in children)
            {
                // Items in the device's unavailable list are skipped together with their whole
                // subtree; state triggers are not checked against that list, and other child types
                // are ignored.
                if (itemEntity is BusinessLogic.HeavyweightEntities.EventInterfaceItem item &&
                    !EventInterfaceDevice.UnavailableItems.Exists(i => i.EntityId == itemEntity.ID))
                {
                    EventInterfaceItemViewModel itemVm = new EventInterfaceItemViewModel(item, parentItemViewModel, EntityAgent.GetLightweightEntity(item.ID))
                       {
                            Modified = OnEventInterfaceItemViewModelModified,
                            Name = item.Name,
                            Id = item.ItemId,
                            Type = GetItemTypeName(item.TypeId),
                            IsEnabled = itemEntity.Enabled,
                            ParentEntityId = parentEntity.ID,
                            EntityId = item.ID,
                            SelectedIcon = new ImageIdentifier(itemEntity.InstallationID, itemEntity.MediaID, 16),
                            IsState = false
                        };
                    itemViewModels.Add(itemVm);
                    // Each entry is followed directly by its descendants, so an item A holding
                    // state S1, followed by item B, yields A, S1, B.
                    itemViewModels.AddRange(UpdateItems(item, itemVm));
                    // IsModified is cleared after the initializer and the children are built, so a
                    // freshly built entry starts out unmodified.
                    itemVm.IsModified = false;
                }
                else if (itemEntity is BusinessLogic.HeavyweightEntities.EventInterfaceStateTrigger stateTrigger)
                {
                    EventInterfaceStateTriggerViewModel stateVm = new EventInterfaceStateTriggerViewModel(stateTrigger, parentItemViewModel)
                        {
                            Modified = OnEventInterfaceItemViewModelModified,
                            Name = stateTrigger.Name,
                            Id = stateTrigger.StateId,
                            Type = Resource1.State,
                            IsEnabled = itemEntity.Enabled,
                            ParentEntityId = parentEntity.ID,
                            EntityId = stateTrigger.ID,
                            SelectedIcon = new ImageIdentifier(itemEntity.InstallationID, itemEntity.MediaID, 16),
                            IsState = true
                        };
                    itemViewModels.Add(stateVm);
                    itemViewModels.AddRange(UpdateItems(stateTrigger, stateVm));
                    stateVm.IsModified = false;
                }
            }
            return itemViewModels;
        }

        private void OnEventInterfaceItemViewModelModified()
        {
            // Any single entry's edit raises the page's Modified event with the page as sender.
            Modified(this, new EventArgs());
        }

        //--------------------------------------------------------
        public IEnumerable<HeavyweightEntity> GetModifiedItems()
        {
            // The sequence is lazy and reads ItemViewModels each time it is enumerated; SaveItems
            // enumerates it once through ToList.
            foreach (var item in ItemViewModels)
            {
                if (item.IsModified)
                {
                    if (item is EventInterfaceItemViewModel i)
                    {
                        yield return i.Item;
                    }
                    else if (item is EventInterfaceStateTriggerViewModel s)
                    {
                        yield return s.StateTrigger;
                    }
                }
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // A null list leaves the entities unchanged.
            if (ItemViewModels == null)
                return;

            foreach (var item in ItemViewModels)
            {
                // Only the enabled flag and icon are written back, and only for entries marked
                // modified.
                if (item.IsModified)
                {
                    switch (item)
                    {
                        case EventInterfaceItemViewModel evInterItem:
                            evInterItem.Item.Enabled = item.IsEnabled;
                            evInterItem.Item.MediaID = item.SelectedIcon.MediaID;
                            break;
                        case EventInterfaceStateTriggerViewModel stateItem:
                            stateItem.StateTrigger.Enabled = item.IsEnabled;
                            stateItem.StateTrigger.MediaID = item.SelectedIcon.MediaID;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the flag on every entry in the list.
        /// </summary>
        public void ResetModifierFlag()
        {
            foreach (var i in ItemViewModels)
            {
                i.IsModified = false;
            }
        }
    }
}
