/*
 * Turns start and end alerts into trigger announcements. The alert's scenario name, prefixed with
 * "START-" or "END-", is matched against the supplied rules. A match sends a TriggerForClient
 * event for that rule's TriggerID through the installation facade. An unmatched start alert also
 * invokes the callback for checking new scenarios, while an unmatched end alert is only logged.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.SafeZone.MetaData;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
   class TriggerAnnouncer
   {
      private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TriggerAnnouncer));

      internal const string END_RULE_PREFIX = "END-";
      internal const string START_RULE_PREFIX = "START-";

      private readonly string _logIdentifier;
      private readonly IInstallationFacade _installationFacade;
      private readonly List<VideoAnalysisRule> _rules;
      /// <summary>
      /// Set once from the constructor argument, which may be null, so it is invoked with ?. to
      /// skip the call when null.
      /// </summary>
      private event Action CheckForNewScenarios;

      public TriggerAnnouncer(IInstallationFacade installationFacade, Action checkForNewScenariosAction, List<VideoAnalysisRule> rules, string logIdentifier)
      {
         _installationFacade = installationFacade;
         CheckForNewScenarios = checkForNewScenariosAction;
         _rules = rules;
         _logIdentifier = logIdentifier;
      }

      public void TriggerStartAlert(SingleAlert alert)
      {
         TriggerAlert(alert, START_RULE_PREFIX);
      }

      public void TriggerEndAlert(SingleAlert alert)
      {
         TriggerAlert(alert, END_RULE_PREFIX);
      }

      private void TriggerAlert(SingleAlert alert, string rulePrefix)
      {
         // Find returns the first rule whose name matches exactly and case-sensitively. For
         // example, scenario "Gate" on start looks for "START-Gate".
         var rule = _rules.Find(r => r.RuleName.Equals(rulePrefix + alert.ScenarioName));

         if (rule != null)
         {
            Log.Info("TriggerAlert", $"Alert for rule with name {rule.RuleName} occurred");
            AnnounceTrigger(rule.TriggerID);
         }
         else
         {
            Log.Warn("TriggerAlert", _logIdentifier, $"No rule found for scenario \"{alert.ScenarioName}\" - ignoring alert.");

            // Reference comparison works here because both callers pass the same constant.
            if (rulePrefix == START_RULE_PREFIX)
            {
               CheckForNewScenarios?.Invoke();
            }
         }
      }

      private void AnnounceTrigger(long triggerID)
      {
         try
         {
            // Any exception from ID allocation or announcing is logged and swallowed, so alert
            // handling continues. The timestamp is local time.
            var triggerEvent = new TriggerForClient(_installationFacade.EntityAgent.NextId, triggerID, -1, DateTime.Now);
            _installationFacade.Announce(triggerEvent);
         }
         catch (Exception e)
         {
            Log.Error("AnnounceTrigger", _logIdentifier, $" Announcing trigger failed. {e.GetType().Name} occurred: {e.Message}");
         }
      }
   }
}
