/*
 * Checks that the enabled event interface items stay within the licensed item counts. Check counts
 * the enabled items shown for this device, then adds the enabled items of the same entity type
 * found under every other enabled SeiDevice in the repository. It compares the total with the
 * license limit for SeiItem or SeiAccessControl. The device state and the license are read through
 * delegates on each call, so they give current values rather than values from construction time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.License;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class LicenseChecker : ILicenseChecker
    {
        #region MEMBERS

        /// <summary>
        /// This device is left out of the repository walk, because its items are counted from the
        /// view models instead.
        /// </summary>
        private readonly long _deviceId;

        private readonly Func<bool> _deviceEnabledProvider;
        private readonly Func<License> _licenseProvider;
        private readonly IEntityRepository _repository;

        #endregion MEMBERS

        public LicenseChecker(long deviceId, Func<bool> deviceEnabledProvider, Func<License> licenseProvider, IEntityRepository repository)
        {
            _deviceId = deviceId;
            _deviceEnabledProvider = deviceEnabledProvider;
            _licenseProvider = licenseProvider;
            _repository = repository;
        }

        public DataValidResult Check(IEnumerable<EventInterfaceItemBaseViewModel> itemViewModels)
        {
            // If the device is disabled, no license is needed
            if (!_deviceEnabledProvider())
            {
                // A disabled device uses no licenses, so the list is not even enumerated.
                return new DataValidResult(true);
            }

            var itemViewModelsList = itemViewModels.ToList();

            if (!itemViewModelsList.Any())
            {
                return new DataValidResult(true);
            }

            // Only the first item's entity is looked up, and its type decides which license
            // counter applies to the whole list.
            var lightweightEntity = _repository.GetLightweightEntity(itemViewModelsList.First().EntityId);
            // If the repository does not know that entity, the check passes.
            if (lightweightEntity != null)
            {
                int enabledItemCount = CountEnabledItemsforThisDevice(itemViewModelsList);
                if (enabledItemCount == 0)
                {
                    // This device (et al) does not have any event interface items, so license checks are not necessary.
                    return new DataValidResult(true);
                }

                // Example: 3 enabled items here plus 5 on other devices give 8; against a SeiItem
                // count of 7, 7 < 8, so the check fails.
                enabledItemCount += CountEnabledItemsForOtherDevices(lightweightEntity.Type);
                var license = _licenseProvider();

                // Any other entity type has no limit here and falls through to a valid result.
                switch (lightweightEntity.Type)
                {
                    case EntityType.SeiItem:
                        if (license.SeiItemCount < enabledItemCount)
                        {
                            return new DataValidResult(false, Resource1.Error_20918);
                        }
                        break;

                    case EntityType.SeiAccessControl:
                        if (license.SeiAccessControlCount < enabledItemCount)
                        {
                            return new DataValidResult(false, Resource1.Error_20917);
                        }
                        break;
                }
            }

            return new DataValidResult(true);
        }

        private int CountEnabledItemsForOtherDevices(EntityType entityType)
        {
            int count = 0;

            // Search the enabled SeiDevices for the current item type
            var searchStack = new Stack<LightweightEntity>();
            // The walk starts from the other SeiDevices that are enabled through their ancestors.
            foreach (var lwEntity in _repository.GetLightweightEntitiesByType(EntityType.SeiDevice))
            {
                if (lwEntity.InheritedEnabled && lwEntity.ID != _deviceId)
                {
                    searchStack.Push(lwEntity);
                }
            }

            // Depth-first walk with an explicit stack; an entity that is not enabled is neither
            // counted nor descended into, so its whole subtree is skipped.
            while (searchStack.Count > 0)
            {
                var topEntity = searchStack.Pop();
                if (topEntity.InheritedEnabled)
                {
                    if (topEntity.Type == entityType)
                    {
                        count++;
                    }

                    topEntity.GetLogicalChildren().ForEach(child =>
                    {
                        searchStack.Push(child);
                    });
                }
            }

            return count;
        }

        private static int CountEnabledItemsforThisDevice(List<EventInterfaceItemBaseViewModel> itemViewModelsList)
        {
            int count = 0;
            foreach (var viewModel in itemViewModelsList)
            {
                var itemViewModel = viewModel as EventInterfaceItemViewModel;
                // Only EventInterfaceItemViewModel instances count, because the cast gives null
                // for state triggers and other base view models. An item counts only when both it
                // and all its ancestors are enabled.
                if (itemViewModel is { IsParentEnabled: true, IsEnabled: true })
                {
                    count++;
                }
            }

            return count;
        }
    }
}
