/*
 * Configures a TDSI device through a general page, an event-groups page and a trigger page that is
 * given the event-groups page. Saving runs on the UI thread and performs the base save. It then
 * reconciles the device's stored trigger children with the trigger page by ID: missing ones are
 * deleted, unknown IDs are added and attached to the device, and changed ones are written and
 * replace the old child object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.TDSI
{
    internal class TDSIConfigLayerViewModel : ConfigLayerViewModel
    {
        private TDSIGeneralConfigPageViewModel _generalConfigPage;
        private TDSIEventGroupsConfigPageViewModel _eventGroupsConfigPage;
        private TDSITriggerConfigPageViewModel _triggerConfigPage;

        public TDSIConfigLayerViewModel()
            : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }
        protected override void CreateConfigPages()
        {
            // Unlike the system layers, this one is filed under other hardware.
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new TDSIGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _eventGroupsConfigPage = new TDSIEventGroupsConfigPageViewModel();
            AddConfigPage(_eventGroupsConfigPage);

            // Built after the event-groups page, because it takes that page as its argument.
            _triggerConfigPage = new TDSITriggerConfigPageViewModel(_eventGroupsConfigPage);
            AddConfigPage(_triggerConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.CONFIG_Hardware_TDSI_Device,
               RightType.CONFIG_Hardware_TDSI_CreateDeleteTrigger,
                RightType.CONFIG_Hardware_TDSI_SetTrigger);
        }

        protected override Error SaveConfiguration()
        {
            // Marshals to the UI thread the same way as the e-mail list layer.
            if (Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
            {
                // Create a delegate
                Func<Error> saveConfigFunc = SaveConfiguration;

                // Invoke it
                return Application.Current.Dispatcher.Invoke(saveConfigFunc);
            }

            // Triggers are reconciled only after the base save succeeds.
            Error error = base.SaveConfiguration();
            if (error != Error.OK)
            {
                return error;
            }

            TDSIDevice tdsiDevice = (TDSIDevice) HeavyweightEntityProperty;

            // FindAll and ConvertAll build new lists, so the loops below can change
            // tdsiDevice.Children while the lazy finder methods are still enumerating these lists.
            List<TDSITrigger> existingTriggers =
                tdsiDevice.Children.FindAll(e => e is TDSITrigger).ConvertAll(e => (TDSITrigger) e);

            // Copying Triggers first takes a snapshot of the page's trigger view models at save
            // time.
            List<TDSITrigger> configuredTriggers =
                new List<TDSITriggerViewModel>(_triggerConfigPage.Triggers)
                    .ConvertAll(t => t.ToTrigger());

            // For example, existing IDs 1 and 2 against configured 2 (edited) and 3: trigger 1 is
            // deleted, 3 is added and 2 is updated.
            var deleteTriggers = FindTriggersToDelete(existingTriggers, configuredTriggers);
            foreach (TDSITrigger trigger in deleteTriggers)
            {
                EntityAgent.DeleteEntity(trigger.ID);
            }

            var addTriggers = FindTriggersToAdd(existingTriggers, configuredTriggers);
            // New triggers are stored with the device's ID and also attached to the in-memory
            // device.
            foreach (TDSITrigger trigger in addTriggers)
            {
                EntityAgent.AddEntity(trigger, HeavyweightEntityProperty.ID);
                tdsiDevice.AddChild(trigger);
            }

            var updateTriggers = FindTriggersToUpdate(existingTriggers, configuredTriggers);
            foreach (TDSITrigger trigger in updateTriggers)
            {
                EntityAgent.SetEntity(trigger);
                // The child with the same ID is swapped for the configured object, so Children
                // holds the updated trigger.
                tdsiDevice.Children.Remove(existingTriggers.Find(t => t.ID == trigger.ID));
                tdsiDevice.AddChild(trigger);
            }
            
            return Error.OK;
        }

        /// <summary>
        /// Iterator that yields existing triggers whose ID no configured trigger carries; it runs
        /// lazily inside the caller's foreach.
        /// </summary>
        private IEnumerable<TDSITrigger> FindTriggersToDelete(List<TDSITrigger> exisitingTriggers,
            List<TDSITrigger> configuredTriggers)
        {
            foreach (var trigger in exisitingTriggers)
            {
                if (configuredTriggers.FindIndex(t => t.ID == trigger.ID) < 0)
                {
                    yield return trigger;
                }
            }
        }
        /// <summary>
        /// Yields configured triggers whose ID matches no existing trigger, whatever that ID is.
        /// </summary>
        private IEnumerable<TDSITrigger> FindTriggersToAdd(List<TDSITrigger> exisitingTriggers,
            List<TDSITrigger> configuredTriggers)
        {
            foreach (var trigger in configuredTriggers)
            {
                if (exisitingTriggers.FindIndex(t => t.ID == trigger.ID) < 0)
                {
                    yield return trigger;
                }
            }
        }
        /// <summary>
        /// Yields the configured version for IDs present on both sides, but only when Equals
        /// reports a difference.
        /// </summary>
        private IEnumerable<TDSITrigger> FindTriggersToUpdate(List<TDSITrigger> exisitingTriggers,
            List<TDSITrigger> configuredTriggers)
        {
            foreach (var exisitingTrigger in exisitingTriggers)
            {
                var trigger = configuredTriggers.Find(t => t.ID == exisitingTrigger.ID);
                if (trigger != null && !exisitingTrigger.Equals(trigger))
                {
                    yield return trigger;
                }
            }
        }
    }
}
