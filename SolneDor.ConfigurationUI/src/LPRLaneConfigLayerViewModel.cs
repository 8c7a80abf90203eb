/*
 * Configuration layer for a license-plate-recognition lane: it builds a page tree with one lane
 * settings page plus one page per plate group list, copies page edits back into the lane's lists,
 * and then matches the lane's trigger child entities to those lists when stored. CreateConfigPages
 * fills the tree, OnAddList appends lists at runtime, UpdateEntity rebuilds Lane.Lists from the
 * pages, and StoreConfiguration, after the base store succeeds, adds, renames and deletes trigger
 * entities keyed by each list's TriggerID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.TextResources;
using System.Windows;
using SolneDor.ConfigurationUI.ViewModels.LPR;
using SolneDor.ImageResources;

using IConfigPageViewModel = SolneDor.Controls.ViewModels.Configuration.IConfigPageViewModel;
using Application = System.Windows.Application;

namespace SolneDor.ConfigurationUI
{
    public class LPRLaneConfigLayerViewModel : ConfigLayerViewModel
    {
        private ConfigLayerNodeEntry _laneConfigurationNode;
        private ConfigLayerNodeEntry _laneListConfigurationNode;

        #region private Properties
        private List<LicensePlateGroupList> Lists { get { return Lane.Lists; } }
        /// <summary>
        /// A direct cast, so it throws if the entity is not an LPRLane; StoreConfiguration uses an
        /// "as" cast instead.
        /// </summary>
        private LPRLane Lane { get { return (LPRLane)HeavyweightEntityProperty; } }
        #endregion

        /// <summary>
        /// The base gets no dispatcher wrapper; UpdateEntity marshals through
        /// Application.Current.Dispatcher itself.
        /// </summary>
        public LPRLaneConfigLayerViewModel()
            : base((IDispatcherWrapper)null)
        {
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;
            var laneConfigPageViewModel = new LPRLaneConfigPageViewModel();

            _laneConfigurationNode = new ConfigLayerNodeEntry(Resource1.LPR_ConfigLayer_HeadingLaneConfiguration);
            _laneConfigurationNode.ConfigPageViewModel = laneConfigPageViewModel;
            ConfigPagesTreeRoot.AddChild(_laneConfigurationNode);

            // The lists heading is created even with no lists but only attached when at least one
            // exists, so OnAddList can attach it later.
            _laneListConfigurationNode = new ConfigLayerNodeEntry(Resource1.LPR_ConfigLayer_HeadingListsConfiguration);
            if (Lists.Count > 0)
            {
                ConfigPagesTreeRoot.AddChild(_laneListConfigurationNode);
                for (int i = 0; i < Lists.Count; i++)
                {
                    LPRLaneConfigPageListViewModel list = new LPRLaneConfigPageListViewModel(Lists[i]);
                    InsertConfigPage(_laneListConfigurationNode, -1, list);
                }
            }
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.LPRLaneConfiguration, RightType.LPRReinitializeLane, RightType.LPRUseLprChannels);
        }

        protected override void UpdateEntity()
        {
            // Called off the UI thread, the method re-runs itself synchronously on the dispatcher
            // and returns, so the body below only runs on the UI thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(UpdateEntity);
                return;
            }
            // Lists is cleared and rebuilt in ConfigPages order, so a list whose page is not in
            // ConfigPages drops out of the lane.
            Lane.Lists.Clear();
            foreach (var configPage in ConfigPages)
            {
                if (configPage is LPRLaneConfigPageViewModel)
                {
                    configPage.UpdateEntity(null);
                }
                else if (configPage is LPRLaneConfigPageListViewModel)
                {
                    configPage.UpdateEntity(null);
                    Lane.Lists.Add(((LPRLaneConfigPageListViewModel)configPage).LPRGroupList);
                }
            }
        }

        public void OnAddList()
        {
            InputResult result = VmsDialogs.ShowInput(Resource1.LPR_ConfigPage_NewListMessage, "", "");
            if (result.Result == VmsDialogResult.OK)
            {
                // The TriggerID comes from EntityAgent.NextId; since no child has that ID yet,
                // StoreConfiguration creates a trigger entity for it.
                var page = new LPRLaneConfigPageListViewModel(new LicensePlateGroupList() { Name = result.Input, Enabled = true, TriggerID = EntityAgent.NextId })
                {
                    ConfigLayerViewModel = this
                };
                Error error;
                page.Init(EntityAgent, out error);

                // One child means only the lane node is attached: with zero lists at creation the
                // first add attaches the lists heading, making two, and later adds skip this.
                if (ConfigPagesTreeRoot.ChildNodes.Count == 1)
                {
                    ConfigPagesTreeRoot.AddChild(_laneListConfigurationNode);
                }
                InsertConfigPage(_laneListConfigurationNode, -1, page);

                IsModified = true;
            }
        }

        protected override Error StoreConfiguration()
        {
            var error = base.StoreConfiguration();
            if (error != Error.OK)
            {
                return error;
            }

            // IDs of existing children that are list group triggers of either type, old or V2.
            List<long> currentChildren = new List<long>();
            foreach(var entity in HeavyweightEntityProperty.Children)
            {
                if (EntityAgent.IsEqualOrSubtypeOf(EntityType.LPRListGroupTrigger, entity.Type))
                {
                    currentChildren.Add(entity.ID);
                }
                if (EntityAgent.IsEqualOrSubtypeOf(EntityType.LPRListGroupTriggerV2, entity.Type))
                {
                    currentChildren.Add(entity.ID);
                }
            }

            var lane = HeavyweightEntityProperty as LPRLane;
            if(lane != null)
            {
                var listIDs = lane.Lists.ConvertAll(list => list.TriggerID);
                foreach (var listID in listIDs)
                {
                    // Example: lists with TriggerIDs 5 and 9 and children 5 and 7 give a new
                    // trigger for 9, a rename of 5 if its name differs, and deletion of 7 in the
                    // loop below.
                    if (!currentChildren.Contains(listID))
                    {
                        var list = lane.Lists.Find(r => r.TriggerID == listID);
                        if(list != null)
                        {
                            var name = list.Name;
                            // New triggers are created as LPRListGroupTrigger with the
                            // WEC_LPR_LIST_RESULT event code, under the lane as parent.
                            TriggerEntity triggerEntity = new TriggerEntity(listID, name, EntityType.LPRListGroupTrigger, (long)WeakEventCode.WEC_LPR_LIST_RESULT);
                            EntityAgent.AddEntity(triggerEntity, lane.ID, -1L, lane.ID, -1L);
                        }
                    }
                    else
                    {
                        var entity = EntityAgent.GetLightweightEntity(listID);
                        if (entity != null)
                        {
                            var list = lane.Lists.Find(r => r.TriggerID == listID);
                            if (list != null && !entity.Name.Equals(list.Name))
                            {
                                EntityAgent.SetName(entity.ID, list.Name);
                            }
                        }
                    }
                }
                foreach (long childID in currentChildren)
                {
                    if (!listIDs.Contains(childID))
                    {
                        EntityAgent.DeleteEntity(childID);
                    }
                }
            }
            else
            {
                // Reached only when the entity is not an LPRLane, after the base store has already
                // succeeded.
                error = new Error(ErrorCode.GENERIC_ERROR);
                return error;
            }


            // Still the OK returned by the base store.
            return error;
        }
    }
}
