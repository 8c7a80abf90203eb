/*
 * Builds and maintains the configuration page tree for a VCA API channel. The tree holds a channel
 * page, one rule page per rule on the channel entity, and a page that lists unavailable rules.
 * CheckConfigPages brings the tree in line with the entity: it inserts pages for rules that have
 * none and removes pages for rules listed as unavailable. Deleting unavailable rules first asks
 * the user to confirm. A background task then removes the rules from the entity, deletes their
 * trigger entities and saves the entity, and the first failure is reported on the UI thread. The
 * shared unavailable-rules repository is refreshed after Init, during deletion and when the
 * channel entity is registered again.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SolneDor.ConfigurationUI
{
    public class VcaApiChannelConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// Shared by this layer and the unavailable-rules page, so updates made here show up on
        /// that page.
        /// </summary>
        private UnavailableRulesViewModelRepository _unavailableRulesViewModelRepository;
        private VcaUnavailableRulesConfigPageViewModel _unavailableRulesConfigPage;

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;
            var channelPage = new VcaApiChannelConfigPageViewModel { ConfigLayerViewModel = this };
            // Must exist before CreateUnavailableRulesConfigPage runs, because that method passes
            // this instance to the page's constructor.
            _unavailableRulesViewModelRepository = new UnavailableRulesViewModelRepository();
            AddConfigPage(channelPage);
            CreateUnavailableRulesConfigPage();
            // Runs after both fixed pages are added. If Entity is not a VcaApiChannelEntity at
            // this point, it adds and removes nothing.
            CheckConfigPages();
        }

        private void CreateUnavailableRulesConfigPage()
        {
            // The page's delete action is wired to BeginDeleteRules, so every deletion goes
            // through the confirmation and the background task.
            _unavailableRulesConfigPage = new VcaUnavailableRulesConfigPageViewModel(_unavailableRulesViewModelRepository)
            {
                DeleteRules = BeginDeleteRules,
            };
            AddConfigPage(_unavailableRulesConfigPage);
        }

        public override Error Init(LightweightEntity entity)
        {
            var ret = base.Init(entity);
            // The repository is only refreshed when base initialization succeeded. The explicit
            // cast throws if HeavyweightEntity is some other non-null type.
            if (ret == Error.OK)
                _unavailableRulesViewModelRepository.Update((VcaApiChannelEntity)HeavyweightEntity);
            return ret;
        }

        private void CheckConfigPages()
        {
            var configPages = new List<ConfigPageViewModel>();
            GetConfigPagesFromTree(ConfigPagesTreeRoot, configPages);

            // Only pages already in the tree are collected, so a rule that already has a page is
            // not given a second one.
            var rulePages = configPages.Where(p => p is VcaApiRuleConfigPageViewModel).Cast<VcaApiRuleConfigPageViewModel>().ToList();

            var apiChannel = Entity as VcaApiChannelEntity;
            if (apiChannel != null)
            {
                foreach (var rule in apiChannel.Rules)
                {
                    var ruleConfigPage = GetConfigpageForRule(rule, rulePages);

                    if (ruleConfigPage == null)
                    {
                        ruleConfigPage = new VcaApiRuleConfigPageViewModel(rule, true)
                        {
                            ConfigLayerViewModel = this
                        };
                        ruleConfigPage.Init(EntityAgent, out var error);
                        // Index Count - 1 places the new page before the current last child of the
                        // root; with three children it goes in at index 2, ahead of the third.
                        InsertConfigPage(ConfigPagesTreeRoot, ConfigPagesTreeRoot.ChildNodes.Count - 1, ruleConfigPage);
                        // Recorded so that a later rule with the same ThirdPartyID finds this page
                        // instead of creating another.
                        rulePages.Add(ruleConfigPage);
                    }
                }

                // This loop runs after the add loop, so a rule listed both in Rules and in
                // UnavailableRules ends up with no page.
                foreach (var unavaliableRule in apiChannel.UnavailableRules)
                {
                    var ruleConfigPage = GetConfigpageForRule(unavaliableRule.Rule, rulePages);
                    if (ruleConfigPage != null)
                        RemoveConfigPage(ruleConfigPage);
                }
            }
        }

        private VcaApiRuleConfigPageViewModel GetConfigpageForRule(VideoAnalysisRuleGeneric rule, List<VcaApiRuleConfigPageViewModel> configPages)
        {
            // Matches on ThirdPartyID only and returns null when no page matches.
            return configPages.Find(p => p.Rule.ThirdPartyID == rule.ThirdPartyID);
        }

		private void BeginDeleteRules(IEnumerable<string> thirdPartyIds)
		{
			var thirdPartyIdsList = thirdPartyIds.ToList();
			// One id selects the singular question; any other count, zero included, is formatted
			// into the plural text, so three ids give VcaDeleteRules with 3.
			var question = thirdPartyIdsList.Count == 1
				? Resource1.VcaDeleteRule
				: string.Format(Resource1.VcaDeleteRules, thirdPartyIdsList.Count);
			// Any answer other than Yes cancels before the entity is touched.
			if (OnShowQuestion(question, Resource1.VcaDeleteRulesDescription, false) != VmsDialogResult.Yes)
				return;

			DelegateUtils.SetWaitCursor();
			// Deletion runs off the UI thread; DeleteRules is lazy, so it is enumerated inside the
			// task to run its body there.
			var task = new Task<IEnumerable<Error>>(() => DeleteRules(thirdPartyIdsList).ToList());
			task.ContinueWith(DeleteRulesCallback);
			task.Start();
		}

		private void DeleteRulesCallback(Task<IEnumerable<Error>> task)
		{
			// The continuation may run off the UI thread, so the callback re-invokes itself
			// through DelegateUtils to do the cursor reset and dialogs there.
			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke((Action<Task<IEnumerable<Error>>>) DeleteRulesCallback, task);
				return;
			}

			DelegateUtils.ResetWaitCursor();

			// Set when DeleteRules threw. Because the task wraps it, the shown type name and
			// message are those of the AggregateException.
			if (task.Exception != null)
			{
				OnShowError(Resource1.VcaDeleteRulesError,
					new Error(ErrorCode.InternalError),
					task.Exception.GetType().Name + ": " + task.Exception.Message);
				return;
			}

			// The deletions already ran inside the task; the result holds their outcomes.
			var errors = task.Result.ToList();
			// Only the first non-OK result is shown; an empty or all-OK list shows nothing.
			if (errors.Any(r => r != Error.OK))
			{
				OnShowError(Resource1.VcaDeleteRulesError,
					errors.First(r => r != Error.OK),
					"");
			}
		}

		private IEnumerable<Error> DeleteRules(IEnumerable<string> thirdPartyIds)
		{
			// ToList marks every id before any delete runs. Ids not found map to -1 and are
			// dropped by the filter for positive values.
			var triggerIds = thirdPartyIds
				.Select(MarkRuleForDeletionAndGetTriggerId)
				.ToList()
				.FindAll(e => e > 0);

			// When no positive trigger ID was found, nothing is deleted or saved and the sequence
			// is empty.
			if (triggerIds.Count > 0)
			{
				// Each delete result is yielded; a failed delete does not stop later deletes or
				// the final save.
				foreach (var triggerId in triggerIds)
					yield return EntityAgent.DeleteEntity(triggerId);

				// The repository is refreshed from the edited entity before the save. The save
				// result is the last element of the sequence.
				_unavailableRulesViewModelRepository.Update((VcaApiChannelEntity) Entity);
				yield return EntityAgent.SetEntity(Entity);
			}
		}

		private long MarkRuleForDeletionAndGetTriggerId(string thirdPartyId)
		{
			// Edits the channel entity in place: it removes the first unavailable rule with a
			// matching ThirdPartyID and returns that rule's TriggerID, or -1 when the entity is
			// not a channel or nothing matches.
			var apiChannel = Entity as VcaApiChannelEntity;
			if (apiChannel != null)
			{
				var rule = apiChannel.UnavailableRules.Find(e => e.Rule.ThirdPartyID == thirdPartyId);
				if (rule != null)
				{
					apiChannel.UnavailableRules.Remove(rule);
					return rule.Rule.TriggerID;
				}
			}

			return -1;
		}

		protected override void OnEntityEvent(HeavyweightEvent heavyweightEvent)
        {
            base.OnEntityEvent(heavyweightEvent);
            // Only registration events for this layer's own entity trigger a reload.
            if (heavyweightEvent is EntityRegistered && heavyweightEvent.SourceID == Entity.ID)
            {
                var methodResult = LoadHeavyweightEntity();
                // If loading fails, the previous heavyweight entity is kept, but pages and
                // repository are still rebuilt from it.
                if (methodResult.Result == Error.OK)
                    HeavyweightEntityProperty = methodResult.ReturnValue;
                CheckConfigPages();
                _unavailableRulesViewModelRepository.Update((VcaApiChannelEntity)HeavyweightEntity);
            }
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The tuple order is view, create, delete.
            return new Tuple<RightType, RightType, RightType>(RightType.VcaApiChannelView, RightType.VcaApiChannelCreate, RightType.VcaApiChannelDelete);
        }
    }
}
