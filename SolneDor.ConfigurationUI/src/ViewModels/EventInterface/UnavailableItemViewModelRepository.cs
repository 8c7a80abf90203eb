/*
 * Builds display rows for a device's unavailable items. Update clears the list and looks up each
 * listed entity ID by walking the device's entity tree. Each row records the item's name, its
 * parent's name, the time since which it is unavailable, and a count and the distinct type IDs of
 * everything below it, turned into a comma-separated list of type names. Update then raises
 * Updated. GetAll hands out the list itself, so callers see each later rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class UnavailableItemViewModelRepository : IUnavailableItemViewModelRepository
    {
        private readonly List<UnavailableItemViewModel> _items;

        public UnavailableItemViewModelRepository()
        {
            _items = new List<UnavailableItemViewModel>();
        }
        
        public void Update(EventInterfaceDeviceEntity eventInterfaceDevice)
        {
            _items.Clear();

            foreach (EventInterfaceUnavailableItem unavailableItem in eventInterfaceDevice.UnavailableItems)
            {
                var item = FindItem(unavailableItem.EntityId, eventInterfaceDevice);
                // IDs not found anywhere in the tree produce no row.
                if (item == null) continue;

                var parent = FindParent(unavailableItem.EntityId, eventInterfaceDevice);                
                // Materialized so the count and the type query below don't walk the tree again;
                // for example, sub-items with type IDs 3, 3 and 5 give a count of 3 and types 3
                // and 5.
                var subItems = GetAllSubItems(item).ToList();

                var viewModel = new UnavailableItemViewModel
                {
                    EntityId = unavailableItem.EntityId,
                    Name = item.Name,
                    Parent = parent.Name,
                    UnavailableSince = TimeConversion.LongToDateTime(unavailableItem.UnavaibleSinceTimeStamp),
                    SubItemCount = subItems.Count(),
                    SubItemTypes = subItems.Select(subItem => subItem.TypeId).Distinct()
                };
                
                UpdateSubItems(eventInterfaceDevice, viewModel);
                _items.Add(viewModel);
            }

            InvokeUpdated();
        }
    
        private void UpdateSubItems(EventInterfaceDeviceEntity eventInterfaceDevice,
            UnavailableItemViewModel viewModel)
        {
            var subItemTypeNames = new List<string>();
            foreach (var typeId in viewModel.SubItemTypes)
            {
                var type = eventInterfaceDevice.SupportedItemTypes.FirstOrDefault(itemType => itemType.Id == typeId);
                if(type != null) subItemTypeNames.Add(type.Name);
            }

            // Type IDs with no entry in SupportedItemTypes are dropped; if none match, the text is
            // empty.
            viewModel.SubItemsDisplayText = string.Join(", ", subItemTypeNames);
        }
        
        private IEnumerable<EventInterfaceItem> GetAllSubItems(HeavyweightEntity root)
        {
            return GetAllEntities(root)
                       .Where(entity => entity != root && entity is EventInterfaceItem)
                       .Select(entity => (EventInterfaceItem) entity);
        }

        private HeavyweightEntity FindParent(long id, HeavyweightEntity root)
        {
            return GetAllEntities(root)
                   .FirstOrDefault(entity => entity.Children.Any(child => child.ID == id));
        }
        
        private EventInterfaceItem FindItem(long id, HeavyweightEntity root)
        {
            return GetAllItems(root)
                .FirstOrDefault(item => item.ID == id);
        }

        private IEnumerable<EventInterfaceItem> GetAllItems(HeavyweightEntity root)
        {
            return GetAllEntities(root)
                .Where(entity => entity is EventInterfaceItem)
                .Select(entity => (EventInterfaceItem) entity);
        }

        /// <summary>
        /// Depth-first walk with a stack, yielded lazily: an entity's children are pushed before it
        /// is yielded, and the last child pushed is visited next. Each lookup above walks the whole
        /// tree again, and the Children graph must hold no cycles or the walk never ends.
        /// </summary>
        private IEnumerable<HeavyweightEntity> GetAllEntities(HeavyweightEntity root)
        {
            var allItems = new Stack<HeavyweightEntity>();
            allItems.Push(root);

            while (allItems.Count > 0)
            {
                var entity = allItems.Pop();
                entity.Children.ForEach(child => allItems.Push(child));
                yield return entity;
            }
        }
        
        public event global::System.Action Updated;
        
        public IEnumerable<UnavailableItemViewModel> GetAll()
        {
            return _items;
        }

        private void InvokeUpdated()
        {
            // Raised once per Update after the list is rebuilt, even when it is empty; with no
            // subscribers nothing happens.
            Updated?.Invoke();
        }
    }
}
