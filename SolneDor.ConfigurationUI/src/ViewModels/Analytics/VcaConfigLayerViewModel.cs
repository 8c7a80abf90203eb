/*
 * Builds the configuration pages for a video analysis entity and, when storing, keeps the entity's
 * child trigger entities in step with its analysis rules. CreateConfigPages adds one general page
 * and then one page for each rule of the heavyweight VideoAnalysis entity. StoreConfiguration
 * first runs the base store. It then compares the IDs of the existing trigger children with the
 * trigger IDs of the rules that should have a trigger. Missing triggers are created, existing ones
 * are renamed to match their rule, and unmatched ones are deleted.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    using Base;
    using BusinessLogic;
    using BusinessLogic.HeavyweightEntities;
    using TriggerType = Base.VcaTriggerType;
    using Controls.ViewModels.Configuration;
    using global::System;
    using global::System.Collections.Generic;
    using TextResources;

    public class VcaConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// Set in CreateConfigPages, where it is always the first page added.
        /// </summary>
        private VcaConfigPageViewModel _generalConfigPage;

        public VcaConfigLayerViewModel() : base(null)
        {
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;
            _generalConfigPage = new VcaConfigPageViewModel
            {
                ConfigLayerViewModel = this
            };
            Error error;
            // The page gets the entity agent before it is added, and it is added before any rule
            // page.
            _generalConfigPage.Init(EntityAgent, out error);
            AddConfigPage(_generalConfigPage);


            // If the heavyweight entity is not a VideoAnalysis, only the general page is added.
            VideoAnalysis heavyweight = HeavyweightEntityProperty as VideoAnalysis;
            if (heavyweight != null)
            {
                foreach (VideoAnalysisRuleOV6 rule in heavyweight.Rules)
                {
                    VcaRuleConfigPageViewModel configPage = new VcaRuleConfigPageViewModel(rule)
                    {
                        ConfigLayerViewModel = this
                    };

                    AddConfigPage(configPage);
                }
            }
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The tuple holds the view, create and delete rights, in that order.
            return new Tuple<RightType, RightType, RightType>(RightType.AUTO_TRACKER_CONFIG_VIEW, RightType.AUTO_TRACKER_CONFIG_CREATE, RightType.AUTO_TRACKER_CONFIG_DELETE);
        }

        protected override Error StoreConfiguration()
        {
            Error ret = base.StoreConfiguration();
            // Returns early on any base failure, so no trigger is created, renamed or deleted.
            if (ret != Error.OK)
            {
                return ret;
            }

            List<long> triggerIds = new List<long>();
            // Snapshot of the trigger children that exist before any change, matched by type via
            // IsEqualOrSubtypeOf.
            foreach (var child in HeavyweightEntityProperty.Children)
            {
                if (EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoAnalysisTrigger, child.Type))
                {
                    triggerIds.Add(child.ID);
                }
            }

            List<long> ruleIds = new List<long>();
            VideoAnalysis heavyweight = HeavyweightEntityProperty as VideoAnalysis;
            if (heavyweight != null)
            {
                // OV#6 processing
                if ((heavyweight.Type == EntityType.DetectionCarFront) || (heavyweight.Type == EntityType.DetectionCarBack))
                {
                    // For car front and back detection, only occupy and dwell rules that are not
                    // DataOnly get a trigger, and other trigger types get none. An occupy rule
                    // with DataOnly set is left out, so its existing trigger is deleted below.
                    foreach (VideoAnalysisRuleOV6 rule in heavyweight.Rules)
                    {
                        if (rule.RuleDescription.TriggerType == TriggerType.VcaNotifyOccupy)
                        {
                            if (!((VcaRuleBaseOccupies)rule.RuleDescription).DataOnly)
                            {
                                ruleIds.Add(rule.TriggerID);
                            }
                        }
                        else if (rule.RuleDescription.TriggerType == TriggerType.VcaNotifyDwell)
                        {
                            if (!((VcaRuleBaseDwells)rule.RuleDescription).DataOnly)
                            {
                                ruleIds.Add(rule.TriggerID);
                            }
                        }
                    }
                }
                // OV#5 processing
                else
                {
                    // For every other VideoAnalysis type, each rule gets a trigger.
                    foreach (VideoAnalysisRuleOV6 rule in heavyweight.Rules)
                    {
                        ruleIds.Add(rule.TriggerID);
                    }
                }

                // Example: with existing triggers {1, 2} and rule IDs {2, 3}, trigger 3 is
                // created, trigger 2 is renamed if its name differs, and trigger 1 is deleted.
                foreach (long ruleId in ruleIds)
                {
                    if (!triggerIds.Contains(ruleId))
                    {
                        VideoAnalysisRule ruleOV6 = heavyweight.Rules.Find(r => r.TriggerID == ruleId);

                        if (ruleOV6 != null)
                        {
                            String name = ruleOV6.RuleName;
                            // The new trigger reuses the rule's TriggerID as its ID and the rule
                            // name as its name.
                            TriggerEntity triggerEntity = new TriggerEntity(ruleId, name, EntityType.VideoAnalysisTrigger, 3004);

                            EntityAgent.AddEntity(triggerEntity, heavyweight.ID, -1, heavyweight.ID, -1);
                        }
                    }
                    else
                    {
                        // The trigger already exists, so only its name is brought in line with the
                        // rule name.
                        LightweightEntity data = EntityAgent.GetLightweightEntity(ruleId);
                        if (data != null)
                        {
                            VideoAnalysisRule rule = heavyweight.Rules.Find(r => r.TriggerID == ruleId);
                            if ((rule != null) && (!data.Name.Equals(rule.RuleName)))
                            {
                                EntityAgent.SetName(data.ID, rule.RuleName);
                            }
                        }
                    }
                }

                // delete all unused Triggers
                foreach (var id in triggerIds)
                {
                    // Uses the snapshot taken before creation, so triggers created above are never
                    // checked here.
                    if (!ruleIds.Contains(id))
                    {
                        EntityAgent.DeleteEntity(id);
                    }
                }
            }
            else
            {
                // Reached after the base store has already succeeded, yet it still reports
                // GENERAL.
                ret = new Error(ErrorCode.GENERAL);
                return ret;
            }

            return ret;
        }
    }
}
