/*
 * Builds the configuration layer for an SPC device from four pages (general, areas, rules,
 * outputs) and saves what they hold. SaveConfiguration moves itself onto the UI dispatcher if
 * needed and runs the base save. It then stores area triggers, adds rule triggers (giving new ones
 * four zone actions), and deletes event triggers no longer listed. Last, it stores the high and
 * low digital outputs. The first failing call ends the save with its error, and writes made before
 * it are not undone.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI.ViewModels.SPC
{
    public class SPCConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// The page fields are kept so SaveConfiguration can read their collections; they are
        /// assigned in CreateConfigPages, so saving before that call would find them null.
        /// </summary>
        private SPCGeneralConfigPageViewModel _generalConfigPage;
        private SPCAreasConfigPageViewModel _areasConfigPage;
        private SPCRulesConfigPageViewModel _rulesConfigPage;
        private SPCOutputsConfigPageViewModel _outputsConfigPage;

        /// <summary>
        /// Disables vertical scrolling and resizing for this layer; CreateConfigPages sets the same
        /// values again after adding the pages.
        /// </summary>
        public SPCConfigLayerViewModel() : base()
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        /// <summary>
        /// Pages are added in the order general, areas, rules, outputs.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = SolneDor.TextResources.Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new SPCGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _areasConfigPage = new SPCAreasConfigPageViewModel();
            AddConfigPage(_areasConfigPage);

            _rulesConfigPage = new SPCRulesConfigPageViewModel();
            AddConfigPage(_rulesConfigPage);

            _outputsConfigPage = new SPCOutputsConfigPageViewModel();
            AddConfigPage(_outputsConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.SPCDevice_ModifyGeneralConfigPage_Own,
                RightType.SPCDevice_ModifyGeneralConfigPage_Other,
                RightType.SPCDevice_ModifyGeneralConfigPage_Group);
        }

        protected override Error SaveConfiguration()
        {
            // When called off the UI thread, the method reruns itself synchronously on the
            // dispatcher and returns that result, so everything below runs on the dispatcher's
            // thread.
            if (global::System.Windows.Application.Current.Dispatcher != null && !global::System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                return global::System.Windows.Application.Current.Dispatcher.Invoke(SaveConfiguration);
            }

            // The base save runs first; if it fails, no trigger or output is written.
            var error = base.SaveConfiguration();
            if (error != Error.OK)
            {
                return error;
            }

            var spc = (SPCDevice)(HeavyweightEntity)HeavyweightEntityProperty;

            // Areas Config Page
            var areaTriggers = new List<AreaTriggerWrapper>(_areasConfigPage.Triggers);
            // Each converted area trigger is stored with SetEntity; the first failure is returned,
            // and triggers already stored stay stored.
            foreach (var spcAreaTrigger in AreaTriggerWrapper.Convert(areaTriggers, true))
            {
                error = EntityAgent.SetEntity(spcAreaTrigger);

                if (error != Error.OK)
                {
                    return error;
                }
            }

            // Rules Config Page
            var ruleTrigger = new List<RuleTriggerWrapper>(_rulesConfigPage.Triggers);
            var rts = RuleTriggerWrapper.Convert(ruleTrigger, true);
            foreach (var rt in rts)
            {
                // An ID of -1 marks a trigger not yet known to the agent, which then receives the
                // agent's next ID.
                if (rt.ID == -1)
                {
                    rt.ID = EntityAgent.NextId;
                }

                rt.MediaID = 13000;

                // Every converted rule trigger is added under the device entity, including those
                // that already had an ID.
                error = EntityAgent.AddEntity(rt, Entity.ID, -1, Entity.ID, -1);
                if (error != Error.OK)
                {
                    return error;
                }

                spc.AddChild(rt);

                // A trigger with no children gets four actions (zone inhibit, de-inhibit, isolate,
                // de-isolate), each with a fresh ID and added both in the agent and in memory.
                // Triggers that already have children get none, so repeated saves add no
                // duplicates.
                if (rt.ChildCount == 0)
                {
                    var action = new ActionEntity(EntityAgent.NextId, "ActionSPCZoneInhibit", EntityType.SPCZoneInhibit, 3003);
                    error = EntityAgent.AddEntity(action, rt.ID, -1, rt.ID, -1);
                    if (error != Error.OK)
                    {
                        return error;
                    }

                    rt.AddChild(action);

                    action = new ActionEntity(EntityAgent.NextId, "ActionSPCZoneDeInhibit", EntityType.SPCZoneDeInhibit, 3003);
                    error = EntityAgent.AddEntity(action, rt.ID, -1, rt.ID, -1);
                    if (error != Error.OK)
                    {
                        return error;
                    }

                    rt.AddChild(action);

                    action = new ActionEntity(EntityAgent.NextId, "ActionSPCZoneIsolate", EntityType.SPCZoneIsolate, 3003);
                    error = EntityAgent.AddEntity(action, rt.ID, -1, rt.ID, -1);
                    if (error != Error.OK)
                    {
                        return error;
                    }

                    rt.AddChild(action);

                    action = new ActionEntity(EntityAgent.NextId, "ActionSPCZoneDeIsolate", EntityType.SPCZoneDeIsolate, 3003);
                    error = EntityAgent.AddEntity(action, rt.ID, -1, rt.ID, -1);
                    if (error != Error.OK)
                    {
                        return error;
                    }

                    rt.AddChild(action);
                }
            }

            // Remove removed RuleTriggers
            rts = RuleTriggerWrapper.Convert(ruleTrigger, false);
            foreach (var e in Entity.Children.FindAll(e => e is SPCEventTrigger &&
                 !rts.Exists(rt => rt.ID == e.ID)))
            {
                error = EntityAgent.DeleteEntity(e.ID);
                // The in-memory child is removed before the delete result is checked, so it is
                // dropped locally even when the delete fails.
                spc.Children.Remove(e);
                if (error != Error.OK)
                {
                    return error;
                }
            }

            // Outputs Config Page
            var output = new List<SPCOutputWrapper>(_outputsConfigPage.Outputs);
            // The pair holds two collections, high outputs in Item1 and low outputs in Item2, and
            // each is stored in turn, stopping at the first error.
            var tuple = SPCOutputWrapper.Convert(output, true);

            foreach (var digitalOutputHigh in tuple.Item1)
            {
                error = EntityAgent.SetEntity(digitalOutputHigh);

                if (error != Error.OK)
                {
                    return error;
                }
            }

            foreach (var digitalOutputLow in tuple.Item2)
            {
                error = EntityAgent.SetEntity(digitalOutputLow);

                if (error != Error.OK)
                {
                    return error;
                }
            }

            error = Error.OK;

            return error;
        }
    }
}
