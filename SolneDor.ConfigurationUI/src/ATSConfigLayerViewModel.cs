/*
 * Saves the configuration of an ATS device layer, which has a general page and a rules page. On
 * save, the base class first stores its part. The device's ATS event triggers are then brought in
 * line with the rules page: listed triggers are added or updated through the entity agent, and
 * child triggers that are no longer listed are deleted. The save runs on the UI dispatcher thread,
 * and the first error stops it and is returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class ATSConfigLayerViewModel : ConfigLayerViewModel
    {
        private ATSGeneralConfigPageViewModel _generalConfigPage = null;
        private ATSRulesConfigPageViewModel _rulesConfigPage = null;


        public ATSConfigLayerViewModel()
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }


        /// <summary>
        /// The rules page is kept in a field because SaveConfiguration reads its Triggers. Pages
        /// are added in the order general, then rules.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new ATSGeneralConfigPageViewModel();

            AddConfigPage(_generalConfigPage);

            _rulesConfigPage = new ATSRulesConfigPageViewModel();
            AddConfigPage(_rulesConfigPage);

            // Disable scrolling and changing size
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;

        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.ServerCanReadATSDevice,
                RightType.ServerCanWriteATSDevice, RightType.ServerCanDelATSDevice);
        }

        protected override Error SaveConfiguration()
        {
            // Called off the UI thread, the method re-runs itself synchronously on the dispatcher
            // and returns that result. With no dispatcher, it runs on the calling thread.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(new Func<Error>(SaveConfiguration));
            }

            Error result = base.SaveConfiguration();
            if (result != Error.OK)
            {
                return result;
            }

            ATSDevice device = (ATSDevice)HeavyweightEntityProperty;

            // A copy of the page's list is taken, so both conversions below read the same
            // snapshot.
            List<ATSRuleTriggerWrapper> rts = new List<ATSRuleTriggerWrapper>(_rulesConfigPage.Triggers);

            // Triggers with ID -1 are new. Each one gets the next ID, is added to the agent and is
            // attached to the device. Triggers that already exist are updated instead. The first
            // error in this loop is returned at once.
            List<ATSEventTrigger> rtsATS = ATSRuleTriggerWrapper.Convert(rts, true);
            foreach (ATSEventTrigger rt in rtsATS)
            {
                if (rt.ID == -1L)
                {
                    rt.ID = EntityAgent.NextId;

                    result = EntityAgent.AddEntity(rt, Entity.ID, -1L, Entity.ID, -1L);
                    if (result != Error.OK)
                    {
                        return result;
                    }
                    device.AddChild(rt);

                }
                else
                {
                    result = EntityAgent.SetEntity(rt);
                    if (result != Error.OK)
                    {
                        return result;
                    }
                }
            }

            rtsATS = ATSRuleTriggerWrapper.Convert(rts, false);
            // Only ATS event triggers can be removed; other children return false and are kept.
            // For example, if the second conversion yields IDs 7 and 12, a child trigger with ID 9
            // is selected for deletion. Matches are collected into their own list before anything
            // is removed.
            List<HeavyweightEntity> atsToRemove = Entity.Children.FindAll((HeavyweightEntity e) =>
            {
                if (e is ATSEventTrigger)
                {
                    return !rtsATS.Exists(rt => rt.ID == e.ID);
                }

                return false;
            });

            foreach (var e in atsToRemove)
            {
                result = EntityAgent.DeleteEntity(e.ID);
                // The child is dropped from the device even when the delete fails; the loop then
                // stops and returns that error.
                device.Children.Remove(e);

                if (result != Error.OK)
                {
                    return result;
                }
            }

            // This point is reached only when every step returned OK.
            return result;
        }
    }
}
