/*
 * Configures an ICX layer made of a general page and a rules page, and on save keeps the device's
 * intercom triggers in line with the rules page. Once the base save succeeds, triggers from the
 * page are added or updated through the entity agent. Intercom triggers no longer listed are then
 * deleted, and the first error ends the save. The rights it reports are the ATS device rights.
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
    public class ICXConfigLayerViewModel : ConfigLayerViewModel
    {
        private ICXGeneralConfigPageViewModel _generalConfigPage = null;
        private ICXRulesConfigPageViewModel _rulesConfigPage = null;


        public ICXConfigLayerViewModel()
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }


        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new ICXGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);


            _rulesConfigPage = new ICXRulesConfigPageViewModel();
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
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                // Off the UI thread, the save re-runs synchronously on the dispatcher and returns
                // that result.
                return Dispatcher.Invoke(new Func<Error>(SaveConfiguration));
            }

            Error result = base.SaveConfiguration();
            if (result != Error.OK)
            {
                return result;
            }

            // The layer entity must be a SchneiderDevice; new triggers are attached to it as
            // children.
            SchneiderDevice device = (SchneiderDevice)HeavyweightEntityProperty;

            // A copy of the page's trigger list is taken, so both conversions read the same
            // snapshot.
            List<ICXRuleTriggerWrapper> rts = new List<ICXRuleTriggerWrapper>(_rulesConfigPage.Triggers);

            // New triggers (ID -1) get fresh IDs and are attached to the device. The others are
            // updated. The save stops at the first trigger that fails.
            List<SchneiderIntercomTrigger> rtsICX = ICXRuleTriggerWrapper.Convert(rts, true);
            foreach (SchneiderIntercomTrigger rt in rtsICX)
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

            rtsICX = ICXRuleTriggerWrapper.Convert(rts, false);
            // Only intercom triggers can be removed; other children return false. For example, if
            // the conversion yields IDs 3 and 8, a child trigger with ID 5 is selected. Matches
            // are collected into a separate list before any removal.
            List<HeavyweightEntity> icxToRemove = Entity.Children.FindAll((HeavyweightEntity e) =>
            {
                if (e is SchneiderIntercomTrigger)
                {
                    return !rtsICX.Exists(rt => rt.ID == e.ID);
                }

                return false;
            });

            foreach (var e in icxToRemove)
            {
                result = EntityAgent.DeleteEntity(e.ID);
                // The child is removed from the device before the result is checked, so a failed
                // delete still drops it locally and then ends the save.
                device.Children.Remove(e);

                if (result != Error.OK)
                {
                    return result;
                }
            }

            // Reached only when every step returned OK.
            return result;
        }
    }
}
