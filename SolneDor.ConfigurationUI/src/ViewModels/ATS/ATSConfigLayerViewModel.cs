/*
 * Configures an ATS device layer with a general page and a rules page. Saving runs the base save,
 * then adds each rule trigger from the rules page as a child entity and deletes trigger children
 * the page no longer lists. The first failing step's error is returned at once, leaving earlier
 * adds and deletes in place.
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

namespace SolneDor.ConfigurationUI.ViewModels.ATS
{
    public class ATSConfigLayerViewModel : ConfigLayerViewModel
    {
        private ATSGeneralConfigPageViewModel _generalConfigPage;
        private ATSRulesConfigPageViewModel _rulesConfigPage;

        public ATSConfigLayerViewModel()
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new ATSGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

			_rulesConfigPage = new ATSRulesConfigPageViewModel();
			AddConfigPage(_rulesConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.SetATSConfig, RightType.ReadATSConfig, RightType.DeleteATSConfig);
        }

        protected override Error SaveConfiguration()
        {
			// When called from a worker thread, the whole method is re-run synchronously on the
			// dispatcher thread and its result is returned, so the page collections are only read
			// there.
			if (Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
			{
				return Application.Current.Dispatcher.Invoke(SaveConfiguration);
			}

            Error error = base.SaveConfiguration();
            if (error != Error.OK)
            {
                return error;
            }

			ATSDevice atsDevice = (ATSDevice)HeavyweightEntityProperty;

            List<ATSRuleTriggerWrapper> rts = new List<ATSRuleTriggerWrapper>(_rulesConfigPage.Triggers);
			var triggers = ATSRuleTriggerWrapper.Convert(rts, true);
            foreach (var trigger in triggers)
            {
				// -1 marks a trigger without an ID; it is given the agent's next ID before being
				// added.
				if (trigger.ID == -1)
				{
					trigger.ID = EntityAgent.NextId;
				}

				error = EntityAgent.AddEntity(trigger, Entity.ID, -1, Entity.ID, -1);
				if (error != Error.OK)
				{
					return error;
				}

                atsDevice.AddChild(trigger);
            }

            triggers = ATSRuleTriggerWrapper.Convert(rts, false);
            // Collects ATSEventTrigger children whose ID is absent from the converted list; for
            // example, children 5 and 7 against a list holding only 5 leave 7 to delete.
            List<HeavyweightEntity> triggersToDelete = Entity.Children.FindAll((e) =>
            {
                if (!(e is ATSEventTrigger))
                    return false;
                if (triggers.Exists(rt => rt.ID == e.ID))
                    return false;
                return true;
            });

            foreach (var trigger in triggersToDelete)
            {
                error = EntityAgent.DeleteEntity(trigger.ID);
                atsDevice.Children.Remove(trigger);
                if (error != Error.OK)
                {
                    return error;
                }
            }
            // Reaching this line means every add and delete returned OK, so this is the OK from
            // the base save or from the last call.
            return error;
        }
    }
}
