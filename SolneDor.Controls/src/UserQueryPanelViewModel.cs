/*
 * Queries the events caused by users of one installation and shows them as result rows. The panel
 * lists the installation's access group users as checkable items and offers checkable groups of
 * event types. GetEventTypes and GetCauseIDs turn the checked state into query filters, where
 * nothing checked means everything, and SetEventTypes maps event types back to checked groups.
 * Query passes these filters to the event agent and, on success, rebuilds the result rows;
 * UpdatePanelItems rebuilds the user list on the dispatcher thread and keeps earlier checks.
 */
namespace SolneDor.Controls
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.TextResources;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class UserQueryPanelViewModel : QueryPanelViewModel
    {
        /// <summary>
        /// The groups of user events the panel offers, under the names the text resources hold for them, each with the
        /// event types it stands for.
        /// </summary>
        public UserQueryPanelViewModel()
        {
            EventTypes = new ObservableCollection<EventTypeViewModel>
            {
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_Logon, new[] { EventType.EVT_CLIENT_LOGGEDON, EventType.EVT_CLIENT_LOGGEDOFF }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_FailedLogOn, new[] { EventType.FailedLoginAttempt, EventType.UserDeactivatedAfterFailedLoginAttempts }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_Mode, new[] { EventType.EVT_CLIENT_MODE_CHANGED }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_Actions, new[] { EventType.EVT_CLIENT_BUTTON, EventType.EVT_CLIENT_ALARM_RECORDING }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_Archive, new[] { EventType.EVT_CLIENT_ARCHIVE_START, EventType.EVT_CLIENT_ARCHIVE_STOP, EventType.EVT_CLIENT_ARCHIVE_CTRLOP }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_Export, new[] { EventType.EVT_CLIENT_EXPORT_PICTURE, EventType.EVT_CLIENT_EXPORT, EventType.EVT_CLIENT_IMAGES_DELETED }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_Patrols, new[] { EventType.EVT_CLIENT_PATROL_START, EventType.EVT_CLIENT_PATROL_PAUSE, EventType.EVT_CLIENT_PATROL_STOP, EventType.EVT_CLIENT_PATROL_CTRLPOINT }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_CameraConfiguration, new[] { EventType.EVT_CONFIG_KAMSOURCECONFIGURED, EventType.EVT_CONFIG_KAMSOURCEDELETED }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_Restriction, new[] { EventType.RestrictingChanged, EventType.RestrictionCreated, EventType.RestrictionEdited, EventType.RestrictionDeleted }),
                new EventTypeViewModel(Resource1.ReportMode_UserEvents_Sharing, new[] { EventType.SharingChanged, EventType.SharingChangedLocal, EventType.SharingCreated, EventType.SharingEdited, EventType.SharingDeleted })
            };
        }

        #region public methods
        /// <summary>
        /// With no group checked every group counts, so all listed types are returned; with only
        /// the logon group checked the result is just the logged-on and logged-off types.
        /// </summary>
        public override EventType[] GetEventTypes()
        {
            List<EventType> eventTypes = new List<EventType>();

            bool hasCheckedTypes = EventTypes.Any(e => e.IsChecked);
            foreach (EventTypeViewModel eventType in EventTypes)
            {
                if (eventType.IsChecked || !hasCheckedTypes)
                {
                    eventTypes.AddRange(eventType.EventTypes);
                }
            }

            return eventTypes.ToArray();
        }

        /// <summary>
        /// All checks are cleared first, then each group holding any given type is checked, so one
        /// type checks its whole group and types in no group are ignored. Passing only
        /// EVT_CLIENT_EXPORT checks the export group, after which GetEventTypes returns all three
        /// export types.
        /// </summary>
        public override void SetEventTypes(EventType[] eventTypes)
        {
            foreach (EventTypeViewModel eventTypeViewModel in EventTypes)
            {
                eventTypeViewModel.IsChecked = false;
            }

            foreach (EventType eventType in eventTypes)
            {
                foreach (EventTypeViewModel eventTypeViewModel in EventTypes)
                {
                    if (eventTypeViewModel.EventTypes.Contains(eventType))
                    {
                        eventTypeViewModel.IsChecked = true;
                    }
                }
            }
        }
        #endregion

        #region public properties
        public ObservableCollection<EventTypeViewModel> EventTypes { get; set; }
        #endregion

        #region public methods
        /// <summary>
        /// Queries events between minTime and maxTime, at most MaxEventCount of them, and returns
        /// the error of the lookup or OK.
        /// </summary>
        public override Error Query(long minTime, long maxTime)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(this.InstallationID);

            // Without an installation for InstallationID the method returns an error with code -1
            // and leaves the result rows unchanged.
            if (installation == null)
            {
                return new Error((ErrorCode)(-1));
            }

            // Preset to OK with an empty list so the early return below reports success.
            MethodResult<List<HeavyweightEvent>> result = new MethodResult<List<HeavyweightEvent>>(Error.OK, new List<HeavyweightEvent>());

            long[] causeIDs = GetCauseIDs();

            // Null cause IDs mean the panel lists no users; the query is skipped, OK is returned
            // and ResultItemsBinding keeps its earlier rows.
            if (causeIDs == null)
            {
                return (Error)result;
            }

            // No source IDs are given, so events are filtered by type, cause and time.
            result = installation.EventAgent.GetEvents(null, GetEventTypes(), GetSourceIDs(), GetCauseIDs(), null, minTime, maxTime, MaxEventCount);

            // On any other result the previous rows stay and the error is passed back.
            if (result.Result == Error.OK)
            {
                UpdateResultItemsBinding(result.ReturnValue);
            }

            return result.Result;
        }
        #endregion

        #region protected methods
        protected override void UpdateResultItemsBinding(List<HeavyweightEvent> events)
        {
            // Existing rows are dropped and one row is added per event, in the order the list
            // gives them.
            ResultItemsBinding.Clear();
            foreach (HeavyweightEvent evt in events)
            {
                UserQueryResultItemViewModel queryResultItemViewModel = new UserQueryResultItemViewModel(evt);
                ResultItemsBinding.Add(queryResultItemViewModel);
            }
        }

        protected override long[] GetSourceIDs()
        {
            return null;
        }

        /// <summary>
        /// Returns null when the panel has no users; otherwise the checked IDs, or all IDs when
        /// none is checked. With users 5, 7 and 9 and none checked the result is 5, 7, 9; with only
        /// 7 checked it is 7.
        /// </summary>
        protected override long[] GetCauseIDs()
        {
            if (PanelItemsBinding.Count == 0)
            {
                return null;
            }

            List<long> checkedItemIDs = GetCheckedItemIDs();
            if (checkedItemIDs.Count == 0)
            {
                return PanelItemsBinding.Select(item => item.ID).ToArray();
            }

            return checkedItemIDs.ToArray();
        }

        protected override void UpdatePanelItems()
        {
            // Off the dispatcher thread the method re-runs itself through Dispatcher.Invoke, which
            // waits for it, and then returns so the list is built once.
            if (!Dispatcher.CheckAccess())
            { 
                Dispatcher.Invoke(new Action(UpdatePanelItems));
                return;
            }

            // The checked IDs are read before Clear so checks survive the rebuild; checked users
            // no longer returned by the agent drop out.
            List<long> checkedItemIDs = GetCheckedItemIDs();

            PanelItemsBinding.Clear();
            IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(this.InstallationID).EntityAgent;
            List<LightweightEntity> entities = FilterEntities(entityAgent.GetLightweightEntitiesByType(EntityType.ACCESS_GROUP_USER));
            entities.Sort(new EntityComparer(-1L, true));

            foreach (LightweightEntity entity in entities)
            {
                bool isChecked = false;

                if (checkedItemIDs.Contains(entity.ID))
                {
                    isChecked = true;
                }

                QueryPanelItemViewModel panelItem = new QueryPanelItemViewModel(entity.LocalizedName, isChecked, entity.ID);
                PanelItemsBinding.Add(panelItem);
            }
        }

        /// <summary>
        /// The category name is the user category text from the resources.
        /// </summary>
        public override string GetCategoryName()
        {
            return SolneDor.TextResources.Resource1.CategoryUser;
        }
        #endregion
    }
}
