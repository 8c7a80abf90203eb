/*
 * Builds the configuration layer for an ICX intercom device from a general page and a rules page,
 * and on save writes the rule triggers edited on the rules page back as child entities.
 * CreateConfigPages must have run before SaveConfiguration, because the save reads the triggers
 * from the rules page it creates. The save first runs the base save. It then adds new triggers and
 * updates existing ones through the entity agent. Finally it deletes stored trigger children that
 * are no longer in the page's list, stopping at the first error.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using Resource1 = global::SolneDor.TextResources.Resource1;

namespace SolneDor.ConfigurationUI.ViewModels.Schneider_Intercom_ICX
{
    public class ICXConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Member Variables
        private ICXGeneralConfigPageViewModel _generalConfigPage;
        private ICXRulesConfigPageViewModel _rulesConfigPage;
        #endregion

        #region Constructor
        public ICXConfigLayerViewModel()
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }
        #endregion

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;
            _generalConfigPage = new ICXGeneralConfigPageViewModel() ;
            AddConfigPage(_generalConfigPage);
            _rulesConfigPage = new ICXRulesConfigPageViewModel();
            AddConfigPage(_rulesConfigPage);
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.CS_INTERCOM_ICX_CHG_CONFIG,
                RightType.CS_INTERCOM_ICX_VIEW_CONFIG,
                RightType.CS_INTERCOM_ICX_VIEW_RUNTIME);
        }

        protected override Error SaveConfiguration()
        {
            if (Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
            {
                // When called off the UI thread, the save re-runs itself synchronously on the
                // dispatcher and returns that call's result, so every step below runs on the UI
                // thread.
                return Application.Current.Dispatcher.Invoke(SaveConfiguration);
            }

            Error error = base.SaveConfiguration();

            if (error != Error.OK)
            {
                return error;
            }

            SchneiderDevice re = (SchneiderDevice)HeavyweightEntityProperty;
            // Converts a snapshot copy of the page's trigger list, so the loops below do not
            // depend on later changes to the page's collection.
            var oldTriggers = new List<ICXRuleTriggerWrapper>(_rulesConfigPage.Triggers);
            var rts = ICXRuleTriggerWrapper.Convert(oldTriggers, true);
            foreach (var rt in rts)
            {
                // An ID of -1 marks a trigger not yet stored: it gets the agent's next ID, is
                // added with the layer entity's ID in both parent positions, and is then attached
                // to the device's children.
                if (rt.ID == -1)
                {
                    rt.ID = EntityAgent.NextId;
                    error = EntityAgent.AddEntity(rt, Entity.ID, -1, Entity.ID, -1);
                    if (error != Error.OK)
                    {
                        return error;
                    }
                    re.AddChild(rt);
                }
                else
                {
                    // The first error from adding or updating triggers stops the save and is
                    // returned.
                    error = EntityAgent.SetEntity(rt);
                    if (error != Error.OK)
                    {
                        return error;
                    }
                }
            }

            // A second conversion, with false, yields the list whose IDs decide which stored
            // triggers are kept.
            rts = ICXRuleTriggerWrapper.Convert(oldTriggers, false);

            // Any SchneiderIntercomTrigger child whose ID matches none in that list is deleted; it
            // is removed from the device's children even when the delete returns an error, before
            // that error is returned.
            var deleteTriggers = Entity.Children.FindAll(e => e is SchneiderIntercomTrigger && !rts.Exists(rt => rt.ID == e.ID));
            foreach (var t in deleteTriggers)
            {
                error = EntityAgent.DeleteEntity(t.ID);
                re.Children.Remove(t);
                if (error != Error.OK)
                {
                    return error;
                }
            }

            // Reaching this point means every add, update and delete returned OK.
            return error;
        }
    }
}
