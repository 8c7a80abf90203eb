/*
 * Offers a query panel for system events with two fixed checkboxes, one for core events and one
 * for recording-engine events, and turns the checked ones into a list of event types. Query looks
 * up the current installation, asks its event agent for events of those types within the given
 * time window, and rebuilds the result rows from the answer. Source and cause filters are passed
 * as null.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ReportMode;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls
{
    public class SystemQueryPanelViewModel : QueryPanelViewModel
    {
        #region Fields

        // The system events that the result rows describe: those of the core and its services, and those of the
        // recording engines (recording, databases, video lines, analytics).
        private EventType[] _sysCoreTypes =
        {
            EventType.SYSTEM_REGDENIED, EventType.SYSTEM_TIME, EventType.SSCM_OUT, EventType.SSCM_NOCON, EventType.SSCM_NOSRC,
            EventType.SSCM_STARTED, EventType.SSCM_STOPPED, EventType.SUBCORE_UNREACHABLE, EventType.DEVICEMANAGER_FAILOVER,
            EventType.DEVICEMANAGER_FAILOVER_ACTIVE
        };
        /// <summary>
        /// Selected by the panel item with ID -2, while _sysCoreTypes belongs to ID -1;
        /// GetEventTypes appends the core array first.
        /// </summary>
        private EventType[] _sysRETypes =
        {
            EventType.RE_FAILURE, EventType.MDB_NOMOUNT, EventType.MDB_FULL, EventType.MDB_NOREST, EventType.MDB_OUT,
            EventType.MDB_EDGE_RECORDING_FETCHED, EventType.MDEXPORT, EventType.LINEIN, EventType.LINEOK, EventType.VA_FAULT, EventType.VA_OK
        };

        #endregion

        #region Methodes

        public override Error Query(long minTime, long maxTime)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(InstallationID);

            // Installation can be null by a normal GroupRestriction query where only group are selected.
            if (installation == null)
            {
                // Returns before touching ResultItemsBinding, so rows from an earlier query stay
                // visible.
                return new Error(ErrorCode.NoConnection);
            }

            // Get Events
            var result = installation.EventAgent.GetEvents(null, GetEventTypes(), GetSourceIDs(), GetCauseIDs(), new long[0], null, minTime, maxTime, QueryPanelViewModel.MaxEventCount);
            // On any other result the previous rows are also left in place and the error is handed
            // back to the caller.
            if (result.Result == Error.OK)
            {
                UpdateResultItemsBinding(result.ReturnValue);
            }
            return result.Result;
        }

        protected override void UpdateResultItemsBinding(List<HeavyweightEvent> events)
        {
            // Rows are replaced, not merged: one SystemQueryResultItemViewModel per event, in the
            // order the agent returned them.
            ResultItemsBinding.Clear();

            foreach (var evt in events)
            {
                var m = new SystemQueryResultItemViewModel(evt);
                ResultItemsBinding.Add(m);
            }
        }

        protected override long[] GetSourceIDs()
        {
            return null;
        }

        protected override long[] GetCauseIDs()
        {
            return null;
        }

        protected override void UpdatePanelItems()
        {
            // Off the UI thread the method re-runs itself through DelegateUtils.Invoke and
            // returns, so the clearing below happens only where CheckAccess passes.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(UpdatePanelItems));
                return;
            }

            PanelItemsBinding.Clear();
            List<QueryPanelItemViewModel> addItems = new List<QueryPanelItemViewModel>();
            // The IDs -1 and -2 are markers that GetEventTypes maps to the core and
            // recording-engine arrays; both boxes start unchecked.
            var coreViewModel = new QueryPanelItemViewModel(Resource1.CheckBoxSysCore, false, -1);
            addItems.Add(coreViewModel);
            var reViewModel = new QueryPanelItemViewModel(Resource1.CheckBoxSysRE, false, -2);
            addItems.Add(reViewModel);

            // Sorting by the localized captions means the on-screen order follows the resource
            // texts, not the IDs.
            addItems.Sort((first, second) =>
            {
                return string.Compare((first as QueryPanelItemViewModel).DisplayName, (second as QueryPanelItemViewModel).DisplayName);
            });
            PanelItemsBinding.AddRange(addItems);
        }

        public override string GetCategoryName()
        {
            return Resource1.CategorySystem;
        }

        public override EventType[] GetEventTypes()
        {
            var checkedIDs = GetCheckedItemIDs();

            List<EventType> types = new List<EventType>();

            // An empty selection queries both groups: no box checked gives 10 + 11 = 21 types,
            // while only -2 checked gives the 11 recording-engine types.
            if (checkedIDs.Count > 0)
            {
                if (checkedIDs.Contains(-1))
                {
                    types.AddRange(_sysCoreTypes);
                }
                if (checkedIDs.Contains(-2))
                {
                    types.AddRange(_sysRETypes);
                }
            }
            else
            {
                types.AddRange(_sysCoreTypes);
                types.AddRange(_sysRETypes);
            }

            return types.ToArray();
        }

        #endregion
    }
}
