namespace SolneDor.ConfigurationUI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls;
    using SolneDor.Controls.ViewModels.Configuration;
    using SolneDor.TextResources;

    /// <summary>
    /// The config layer for a TDSI device.
    /// </summary>
    internal class TDSIConfigLayerViewModel : ConfigLayerViewModel
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(TDSIConfigLayerViewModel));

        private TDSIGeneralConfigPageViewModel _generalConfigPage;

        private TDSIEventGroupsConfigPageViewModel _eventGroupsConfigPage;

        private TDSITriggerConfigPageViewModel _triggerConfigPage;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public TDSIConfigLayerViewModel()
        {
            // Set in the constructor and set again after the pages are created, so the layer stays
            // fixed-size whatever page creation changes.
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        /// <summary>
        /// Creates the <see cref="ConfigPageViewModel"/> instances for this
        /// config layer view model.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;
            _generalConfigPage = new TDSIGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _eventGroupsConfigPage = new TDSIEventGroupsConfigPageViewModel();
            AddConfigPage(_eventGroupsConfigPage);

            // The trigger page takes the event groups page so triggers can refer to groups edited
            // but not yet saved.
            _triggerConfigPage = new TDSITriggerConfigPageViewModel(_eventGroupsConfigPage);
            AddConfigPage(_triggerConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        /// <summary>
        /// Gets the <see cref="RightType"/>'s that should be used to control
        /// this layers' access.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.SerialPortDevice_TemplateAccessControl_Presets, 
                RightType.SerialPortDevice_TemplateAccessControl_BasicSettings, 
                RightType.SerialPortDevice_TemplateAccessControl_Permissions);
        }

        /// <summary>
        /// Saves the configuration.
        /// </summary>
        /// <returns>
        /// The error that occurred.
        /// </returns>
        protected override Error SaveConfiguration()
        {
            // Dispatcher may be null, in which case saving runs on the calling thread; otherwise
            // it is marshalled to the UI thread because the pages are dependency objects.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(new Func<Error>(SaveConfiguration));
            }

            // Save general information + event groups
            Error err = base.SaveConfiguration();

            // Triggers are only synced after the general data and event groups saved, so a failed
            // base save leaves the triggers untouched.
            if (err != Error.OK)
            {
                return err;
            }

            // Handle the trigger stuff
            var device = (TDSIDevice)HeavyweightEntityProperty;
            
            // Triggers are matched by ID: for example, existing IDs 1,2 and configured IDs 2,5
            // delete 1, add 5, and update 2 only if it differs.
            var existingTriggers =
                device.Children.FindAll(e => e is TDSITrigger).ConvertAll(e => (TDSITrigger)e);
            var configuredTriggers = new List<TDSITriggerViewModel>(_triggerConfigPage.Triggers)
                .ConvertAll(t => t.ToTrigger());

            // Deletion runs before adding, so a trigger removed and then recreated with a new ID
            // never exists twice.
            foreach (TDSITrigger trigger in FindTriggersToDelete(existingTriggers, configuredTriggers))
            {
                EntityAgent.DeleteEntity(trigger.ID);
            }

            foreach (TDSITrigger trigger in FindTriggersToAdd(existingTriggers, configuredTriggers))
            {
                // The device ID is passed as both parent positions, with -1 for both indexes.
                EntityAgent.AddEntity(trigger, HeavyweightEntityProperty.ID, -1, HeavyweightEntityProperty.ID, -1);
                device.AddChild(trigger);
            }

            // Update yields the configured trigger, not the existing child instance, so the existing
            // child with the same ID is replaced by the configured object.
            foreach (TDSITrigger trigger in FindTriggersToUpdate(existingTriggers, configuredTriggers))
            {
                EntityAgent.SetEntity(trigger);
                device.Children.Remove(existingTriggers.Find(t => t.ID == trigger.ID));
                device.AddChild(trigger);
            }

            // Errors from delete, add and update calls are not checked; OK is returned once the
            // base save succeeds.
            return Error.OK;
        }

        /// <summary>
        /// Gets the list of triggers to delete by finding the exisingTriggers that do not have a match in the configuredTriggers.
        /// </summary>
        /// <param name="exisitingTriggers">The existing triggers.</param>
        /// <param name="configuredTriggers">The configured triggers.</param>
        /// <returns>The triggers to delete.</returns>
        private IEnumerable<TDSITrigger> FindTriggersToDelete(
            List<TDSITrigger> exisitingTriggers,
            List<TDSITrigger> configuredTriggers)
        {
            foreach (var trigger in exisitingTriggers)
            {
                // An empty configured list makes every existing trigger a deletion.
                if (configuredTriggers.FindIndex(t => t.ID == trigger.ID) < 0)
                {
                    yield return trigger;
                }
            }
        }

        /// <summary>
        /// Gets the list of triggers to add by finding the configured triggers that
        /// do not have a match in the existing triggers.
        /// </summary>
        /// <param name="exisitingTriggers">The existing triggers.</param>
        /// <param name="configuredTriggers">The configured triggers.</param>
        /// <returns>The triggers to add.</returns>
        private IEnumerable<TDSITrigger> FindTriggersToAdd(
            List<TDSITrigger> exisitingTriggers,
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
        /// Finds the list of triggers to update by finding configured
        /// triggers thats a 1:1 match in the existing triggers.
        /// </summary>
        /// <param name="exisitingTriggers">The existing triggers.</param>
        /// <param name="configuredTriggers">The configured triggers.</param>
        /// <returns>The triggers to update.</returns>
        private IEnumerable<TDSITrigger> FindTriggersToUpdate(
            List<TDSITrigger> exisitingTriggers,
            List<TDSITrigger> configuredTriggers)
        {
            foreach (var exisitingTrigger in exisitingTriggers)
            {
                var configuredTrigger = configuredTriggers.Find(t => t.ID == exisitingTrigger.ID);
                // Equal triggers are skipped, so unchanged ones cause no store write.
                if (configuredTrigger != null && !exisitingTrigger.Equals(configuredTrigger))
                {
                    yield return configuredTrigger;
                }
            }
        }
	}
}
