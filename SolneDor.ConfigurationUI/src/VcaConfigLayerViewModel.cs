/*
 * Builds the configuration view for a video analysis entity and, when it is saved, keeps the
 * entity's trigger children in step with its rules. CreateConfigPages adds a general page and then
 * one page for each rule. StoreConfiguration first saves through the base class. It then compares
 * the IDs of existing rule-type children with the trigger IDs of rules that should have triggers,
 * creating missing triggers, renaming changed ones and deleting leftovers. Both methods work on
 * HeavyweightEntityProperty and EntityAgent from the base class.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The View Model for the VCA configuration layer.
    /// </summary>
    public class VcaConfigLayerViewModel : SolneDor.Controls.ConfigLayerViewModel
    {
        #region Fields

        /// <summary>
        /// The view model for the general config page.
        /// </summary>
        private VcaConfigPageViewModel _generalConfigPage;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the configuration view with config pages.
        /// </summary>
        /// <param name="entity">The lightweight entity that was selected.</param>
        /// <returns>Possible errors.</returns>
        public override Error Init(LightweightEntity entity)
        {
            return base.Init(entity);
        }

        /// <summary>
        /// Create the configuration pages of the configuration view.
        /// </summary>
        protected override void CreateConfigPages()
        {
            // The mode name shown for this layer comes from the resource text for other hardware.
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            // general configuration page
            _generalConfigPage = new VcaConfigPageViewModel
            {
                ConfigLayerViewModel = this
            };
            Error error;
            _generalConfigPage.Init(EntityAgent, out error);
            AddConfigPage(_generalConfigPage);

            // Rule pages are added only when the entity is a VideoAnalysis, in the order of its
            // Rules list and after the general page. Any other entity gets the general page alone.
            if (HeavyweightEntityProperty is VideoAnalysis vaEntity)
            {
                foreach (var rule in vaEntity.Rules)
                {
                    var configPage = new VcaRuleConfigPageViewModel(rule)
                    {
                        ConfigLayerViewModel = this
                    };

                    AddConfigPage(configPage);
                }
            }
        }

        /// <summary>
        /// Gets the right types of the configuration.
        /// </summary>
        /// <returns>The right types of the configuration.</returns>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // Order matters to the caller: read, write, delete.
            return new Tuple<RightType, RightType, RightType>(RightType.ConfigRead, RightType.ConfigWrite,
                RightType.ConfigDelete);
        }

        /// <summary>
        /// Store the entity and ConfigPageViewModels from the configuration view in the database.
        /// </summary>
        /// <returns>Possible errors.</returns>
        protected override Error StoreConfiguration()
        {
            var error = base.StoreConfiguration();
            // If the base save fails, the method returns before any trigger entity is added,
            // renamed or deleted.
            if (error != Error.OK)
            {
                return error;
            }

            // Gathers the IDs of children whose type is VideoAnalysisRule or a subtype. These are
            // the trigger entities that already exist.
            var ruleTriggers = new System.Collections.Generic.List<long>();
            foreach (var child in HeavyweightEntityProperty.Children)
            {
                if (EntityAgent.IsEqualOrSubtypeOf((EntityType)EntityType.VideoAnalysisRule, child.Type))
                {
                    ruleTriggers.Add(child.ID);
                }
            }
            // Gathers the trigger IDs of rules that should have a trigger entity.
            var ruleIds = new System.Collections.Generic.List<long>();
            if (HeavyweightEntityProperty is VideoAnalysis vaEntity)
            {
                foreach (var rule in vaEntity.Rules)
                {
                    // For VASettings30 and VASettings31, only Occupies and Dwells rules without
                    // DataOnly qualify, and rules of other trigger types are skipped. Example: one
                    // DataOnly Occupies rule plus one plain Dwells rule yields only the Dwells
                    // trigger ID. For any other settings type, every rule qualifies.
                    if (vaEntity.Type == (long)EntityType.VASettings30 ||
                        vaEntity.Type == (long)EntityType.VASettings31)
                    {
                        if (rule.RuleDescription.TriggerType == TriggerType.VCAOccupies)
                        {
                            if (!((VcaRuleBaseOccupies)rule.RuleDescription).DataOnly)
                            {
                                ruleIds.Add(rule.TriggerID);
                            }
                        }
                        else if (rule.RuleDescription.TriggerType == TriggerType.VCADwells &&
                                 !((VcaRuleBaseDwells)rule.RuleDescription).DataOnly)
                        {
                            ruleIds.Add(rule.TriggerID);
                        }
                    }
                    else
                    {
                        ruleIds.Add(rule.TriggerID);
                    }
                }

                foreach (var ruleId in ruleIds)
                {
                    // A wanted ID with no matching child gets a new trigger entity named after its
                    // rule and placed under the analysis entity.
                    if (!ruleTriggers.Contains(ruleId))
                    {
                        var rule = vaEntity.Rules.Find(r => r.TriggerID == ruleId);
                        if (rule != null)
                        {
                            var name = rule.RuleName;

                            var triggerEntity = new TriggerEntity(ruleId, name, (EntityType)EntityType.VideoAnalysisRule, (long)EntityType.TriggerVa);
                            EntityAgent.AddEntity(triggerEntity, vaEntity.ID, -1L, vaEntity.ID, -1L);
                        }
                    }
                    else
                    {
                        var ruleEntity = EntityAgent.GetLightweightEntity(ruleId);
                        if (ruleEntity != null)
                        {
                            var rule = vaEntity.Rules.Find(r => r.TriggerID == ruleId);
                            // The string Equals used here is case-sensitive, so a change in case
                            // alone also causes a rename.
                            if (rule != null && !ruleEntity.Name.Equals(rule.RuleName))
                            {
                                EntityAgent.SetName(ruleEntity.ID, rule.RuleName);
                            }
                        }
                    }
                }

                // Children whose IDs are no longer wanted are deleted. This covers removed rules
                // and rules that have become DataOnly.
                foreach (var triggerId in ruleTriggers)
                {
                    if (!ruleIds.Contains(triggerId))
                    {
                        EntityAgent.DeleteEntity(triggerId);
                    }
                }
            }
            else
            {
                // A non-VideoAnalysis entity returns Unknown here even though the base save has
                // already succeeded.
                error = new Error(Base.ErrorCode.Unknown);
                return error;
            }

            // At this point error still holds the OK result from the base save.
            return error;
        }

        #endregion
    }
}
