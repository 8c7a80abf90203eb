using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ReportMode;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Query panel for what happened to alarms (triggered, accepted, rejected, deferred, classified), by the
    /// checked alarm scenarios; none checked means all.
    /// </summary>
    public class AlarmQueryPanelViewModel : QueryPanelViewModel
    {
        private static readonly EventType[] AlarmEventTypes =
        {
            EventType.AlarmTriggered, EventType.AlarmAccepted, EventType.AlarmConfirmed, EventType.AlarmRejected,
            EventType.AlarmDeferred, EventType.AlarmClassified
        };

        public override EventType[] GetEventTypes()
        {
            return AlarmEventTypes;
        }

        public override Error Query(long minTime, long maxTime)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
            if (installation == null)
            {
                return new Error(ErrorCode.NoConnection);
            }
            var sourceIDs = GetSourceIDs();
            if (sourceIDs == null)
            {
                return Error.OK;
            }
            var result = installation.EventAgent.GetEvents(null, GetEventTypes(), sourceIDs, null, null, minTime, maxTime, MaxEventCount);
            if (result.Result == Error.OK)
            {
                UpdateResultItemsBinding(result.ReturnValue);
            }
            return result.Result;
        }

        public override string GetCategoryName()
        {
            return Resource1.Alarm;
        }

        protected override void UpdateResultItemsBinding(List<HeavyweightEvent> events)
        {
            var installation = InstallationManager.GetInstance().GetInstallationFacade(InstallationID);
            ResultItemsBinding.Clear();
            foreach (var evt in events)
            {
                ResultItemsBinding.Add(new AlarmQueryResultItemViewModel(installation, evt));
            }
        }

        /// <summary>
        /// The checked alarms, or all listed when none is; null when the installation has none.
        /// </summary>
        protected override long[] GetSourceIDs()
        {
            if (PanelItemsBinding.Count == 0)
            {
                return null;
            }
            var checkedIDs = GetCheckedItemIDs();
            return checkedIDs.Count > 0 ? checkedIDs.ToArray() : PanelItemsBinding.Select(item => item.ID).ToArray();
        }

        protected override long[] GetCauseIDs()
        {
            return null;
        }

        protected override void UpdatePanelItems()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(UpdatePanelItems));
                return;
            }

            var checkedIDs = GetCheckedItemIDs();
            PanelItemsBinding.Clear();
            var alarms = InstallationManager.GetInstance().GetInstallationFacade(InstallationID).AlarmRepository.GetAllAlarmScenarios();
            foreach (var alarm in alarms.OrderBy(alarm => alarm.Name))
            {
                PanelItemsBinding.Add(new QueryPanelItemViewModel(alarm.Name, checkedIDs.Contains(alarm.ID), alarm.ID));
            }
        }
    }
}
