/*
 * Configures a VcaApi channel entity through a tree of config pages: one channel page, one page
 * per rule of the entity, and one page listing rules marked unavailable. CheckConfigPages keeps
 * the rule pages in step with the entity, adding pages for rules not yet shown and removing those
 * of unavailable rules. It runs when the pages are created and again when this entity is
 * registered. The unavailable rules page requests deletions through its DeleteRules delegate. The
 * user confirms, the deletions run as a background task, and a continuation returns to the UI
 * thread to report the first failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using Resource = SolneDor.TextResources.Resource1;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class VcaApiChannelConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// Shared with the unavailable rules page and refreshed from the entity after Init, after
        /// deletions and after a registration event.
        /// </summary>
        private UnavailableRulesViewModelRepository _unavailableRulesViewModelRepository;
        private VcaUnavailableRulesConfigPageViewModel _unavailableRulesConfigPage;

        public VcaApiChannelConfigLayerViewModel()
            : base((IDispatcherWrapper)null)
        {
        }

        /// <summary>
        /// The repository must exist before CreateUnavailableRulesConfigPage hands it to the page.
        /// CheckConfigPages runs last, so rule pages are inserted into a tree that already holds
        /// both fixed pages.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            VcaApiChannelConfigPageViewModel channelConfigPageViewModel = new VcaApiChannelConfigPageViewModel()
            {
                ConfigLayerViewModel = this,
            };

            _unavailableRulesViewModelRepository = new UnavailableRulesViewModelRepository();
            AddConfigPage(channelConfigPageViewModel);

            CreateUnavailableRulesConfigPage();

            CheckConfigPages();
        }


        private void CreateUnavailableRulesConfigPage()
        {
            _unavailableRulesConfigPage = new VcaUnavailableRulesConfigPageViewModel(_unavailableRulesViewModelRepository)
            {
                DeleteRules = BeginDeleteRules
            };
            AddConfigPage(_unavailableRulesConfigPage);
        }

        public override Error Init(LightweightEntity entity)
        {
            Error er = base.Init(entity);
            if (er == Error.OK)
            {
                // Runs only after a successful base Init and expects HeavyweightEntity to be a
                // VcaApiChannelEntity, since the direct cast throws otherwise.
                _unavailableRulesViewModelRepository.Update((VcaApiChannelEntity)HeavyweightEntity);
            }
            return er;
        }

        private void CheckConfigPages()
        {
            List<IConfigPageViewModel> confignodes = new List<IConfigPageViewModel>();
            GetConfigPagesFromTree(ConfigPagesTreeRoot, confignodes);

            // Rule pages already in the tree. New pages are appended to this list as well, so two
            // rules with the same ThirdPartyID share one page.
            List<VcaApiRuleConfigPageViewModel> rulePageViewModelList = confignodes.Where((p) => p is VcaApiRuleConfigPageViewModel).Cast<VcaApiRuleConfigPageViewModel>().ToList();
            // With no VcaApiChannelEntity available, no rule pages are added or removed.
            VcaApiChannelEntity channelEntity = Entity as VcaApiChannelEntity;
            if (channelEntity != null)
            {
                foreach (VideoAnalysisRuleGeneric rule in channelEntity.Rules)
                {
                    var conPage = GetConfigpageForRule(rule, rulePageViewModelList);
                    if (conPage == null)
                    {
                        conPage = new VcaApiRuleConfigPageViewModel(rule, true)
                        {
                            ConfigLayerViewModel = this
                        };
                        Error ret;
                        conPage.Init(EntityAgent, out ret);

                        // Inserted at ChildNodes.Count - 1, before the last existing child, so
                        // rule pages stack up ahead of it in rule order.
                        InsertConfigPage(ConfigPagesTreeRoot, ConfigPagesTreeRoot.ChildNodes.Count - 1, conPage);
                        rulePageViewModelList.Add(conPage);
                    }
                }

                // Runs after creation, so a rule found both in Rules and in UnavailableRules gets
                // a page that is removed right away; matching is by ThirdPartyID.
                foreach (VcaUnavailableRule rule in channelEntity.UnavailableRules)
                {
                    var cp = GetConfigpageForRule(rule.Rule, rulePageViewModelList);
                    if (cp != null)
                    {
                        RemoveConfigPage(cp);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first page whose rule has the same ThirdPartyID, or null when none matches.
        /// </summary>
        private VcaApiRuleConfigPageViewModel GetConfigpageForRule(VideoAnalysisRuleGeneric rule, List<VcaApiRuleConfigPageViewModel> configPages)
        {
            return configPages.Find(p => p.Rule.ThirdPartyID == rule.ThirdPartyID);
        }

        private void BeginDeleteRules(IEnumerable<string> thirdPartyIds)
        {
            // Materialised once because the ids are counted here and enumerated again inside the
            // task.
            var thirdPartyIdsList = thirdPartyIds.ToList();

            // A single id uses the singular text; otherwise the count is formatted into the plural
            // text, for example 3 for three ids.
            string question = (thirdPartyIdsList.Count == 1) ? Resource1.VcaDeleteRule :
                string.Format(Resource1.VcaDeleteRules, thirdPartyIdsList.Count);

            // Any answer other than Yes leaves the entity and the pages unchanged.
            if (OnShowQuestion(question, Resource1.VcaDeleteRulesDescription, false) != VmsDialogResult.Yes)
            {
                return;
            }

            DelegateUtils.SetWaitCursor();
            // The lazy sequence from DeleteRules is run by ToList inside the task, off the UI thread.
            var task = new global::System.Threading.Tasks.Task<IEnumerable<Error>>(() => DeleteRules(thirdPartyIdsList).ToList());
            // The continuation is attached before Start and runs whether the task faults or
            // completes, so the wait cursor set above is reset in both cases.
            task.ContinueWith(DeleteRulesCallback);
            task.Start();
        }

        private void DeleteRulesCallback(global::System.Threading.Tasks.Task<IEnumerable<Error>> task)
        {
            // The continuation may run on a pool thread, so the callback re-enters itself on the
            // UI thread before it touches the cursor or dialogs.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<global::System.Threading.Tasks.Task<IEnumerable<Error>>>(DeleteRulesCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();
            if (task.Exception != null)
            {
                // task.Exception is the AggregateException wrapping the failure, so its type name
                // and message are what the dialog shows.
                OnShowError(Resource1.VcaDeleteRulesError, new Error(ErrorCode.Unknown), task.Exception.GetType().Name + ": " + task.Exception.Message);
                return;
            }

            var resultList = task.Result.ToList();

            // Only the first non-OK Error is reported; an empty result, as when no id matched,
            // shows nothing.
            if (resultList.Any((r) => r != Error.OK))
            {
                OnShowError(Resource1.VcaDeleteRulesError, resultList.First((r) => r != Error.OK), "");
            }
        }

        private IEnumerable<Error> DeleteRules(IEnumerable<string> thirdPartyIds)
        {
            // Marks each id and keeps only positive trigger ids, which drops the -1 of ids without
            // an unavailable rule. A repeated id finds its rule already removed and is dropped,
            // unless the list held that rule twice.
            var triggerIds = thirdPartyIds.Select(MarkRuleForDeletionAndGetTriggerId).ToList().FindAll((e) => e > 0);
            if (triggerIds.Count > 0)
            {
                // Yields one DeleteEntity result per trigger and then the SetEntity result: ids a
                // and b, with only a unavailable under trigger 7, give two results. With no match,
                // nothing is deleted or saved.
                foreach (long id in triggerIds)
                {
                    yield return EntityAgent.DeleteEntity(id);
                }
                _unavailableRulesViewModelRepository.Update((VcaApiChannelEntity)Entity);
                yield return EntityAgent.SetEntity(Entity);
            }
        }

        /// <summary>
        /// Removes the matching entry from the entity's UnavailableRules in memory, and DeleteRules
        /// saves the change through SetEntity. Returns -1 when the entity is not a
        /// VcaApiChannelEntity or no rule matches.
        /// </summary>
        private long MarkRuleForDeletionAndGetTriggerId(string thirdPartyId)
        {
            var apiChannel = Entity as VcaApiChannelEntity;
            if (apiChannel != null)
            {
                var unavailableRule = apiChannel.UnavailableRules.Find(e => e.Rule.ThirdPartyID == thirdPartyId);
                if (unavailableRule != null)
                {
                    apiChannel.UnavailableRules.Remove(unavailableRule);
                    return unavailableRule.Rule.TriggerID;
                }
            }
            return -1;
        }

        protected override void OnEntityEvent(HeavyweightEvent heavyweightEvent)
        {
            base.OnEntityEvent(heavyweightEvent);

            // Reacts only to registration of this layer's own entity; other events are left to the
            // base class.
            if (heavyweightEvent is EntityRegistered &&
                heavyweightEvent.SourceID == Entity.ID)
            {
                MethodResult<HeavyweightEntity> hwEntityResult = LoadHeavyweightEntity();
                // If the load fails, the previous heavyweight entity stays in place and is still
                // used below.
                if (hwEntityResult.Result == Error.OK)
                {
                    HeavyweightEntityProperty = hwEntityResult.ReturnValue;
                }

                // Pages are only added for new rules or removed for unavailable ones; a page whose
                // rule has vanished from Rules stays.
                CheckConfigPages();
                _unavailableRulesViewModelRepository.Update((VcaApiChannelEntity)HeavyweightEntity);
            }
        }

        /// <summary>
        /// Supplies the get, set and display configuration rights to the base class, in that order.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.GetConfigurationRights,
                RightType.SetConfigurationRights,
                RightType.DisplayConfigurationRights);
        }


    }
}
