/*
 * Builds a sorted list of notification rows from EventNotificationDetail records, each row copying
 * one detail's settings into change-notifying properties. The list passes its own OnChange to
 * every row, so an edit in any row reaches the onChange action given to the list. Selection
 * changes go from each row straight to onSelectionChange. Rows are sorted once, at construction.
 * Features is a derived summary that is re-announced whenever the action, dead time, email or
 * profile settings change.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolneDor.Controls.ViewModels.ListViewModels
{
    public class EventNotificationListViewModel : AbstractListViewModel<EventNotificationViewModel>
    {
        private readonly Action _onChangeCallback;

        /// <summary>
        /// Instantiates a new object of the type EventNotificationListViewModel
        /// </summary>
        public EventNotificationListViewModel(IEntityAgent entityAgent, IEnumerable<EventNotificationDetail> items, Action onChange, Action onSelectionChange)
        {
            // OnChange is passed as a method group bound to this list, so later row edits reach
            // _onChangeCallback through the override below.
            var list = items.Select(item => new EventNotificationViewModel(entityAgent, item, OnChange, onSelectionChange)).ToList();
            list.Sort(Compare);
            Elements.AddRange(list);

            // Assigned only after the rows are built and sorted.
            _onChangeCallback = onChange;
        }

        private int Compare(EventNotificationViewModel entry1, EventNotificationViewModel entry2)
        {
            // Integer division by 100 groups event types into bands of one hundred. For example,
            // 707 and 712 both give 7, so the difference is 0 and the text decides; 250 against
            // 707 gives 2 - 7 = -5, so 250 sorts first.
            int notificationLevelResult = (int)entry1.EventType / 100 - (int)entry2.EventType / 100;
            int textResult = string.Compare(entry1.Text, entry2.Text);

            // The text comparison is computed every time but only used when both types fall in the
            // same band.
            return notificationLevelResult != 0 ? notificationLevelResult : textResult;
        }

        protected override void OnChange()
        {
            _onChangeCallback?.Invoke();
        }
    }

    /// <summary>
    /// One editable row per event type. Every setter notifies only on a real change and then calls
    /// OnChange.
    /// </summary>
    public class EventNotificationViewModel : AbstractViewModel
    {
        private readonly Action _onChangeCallback;
        private readonly Action _onSelectionChangeCallback;

        public EventNotificationDetail Model { get; }

        // Source
        public string NotificationLevel => Model.NotificationLevel;

        public long EventType => Model.EventType;

        // Features
        private bool _reportOnlyProperty;
        public bool ReportOnly
        {
            get
            {
                return _reportOnlyProperty;
            }
            set
            {
                // The equality guard keeps an assignment of the current value silent. At
                // construction, a model value equal to the field default raises nothing.
                if (value != _reportOnlyProperty)
                {
                    _reportOnlyProperty = value;
                    OnPropertyChanged(nameof(ReportOnly));
                    OnChange();
                }
            }
        }

        private bool _snmpProperty;
        public bool SNMP
        {
            get
            {
                return _snmpProperty;
            }
            set
            {
                if (value != _snmpProperty)
                {
                    _snmpProperty = value;
                    OnPropertyChanged(nameof(SNMP));
                    OnChange();
                }
            }
        }

        /// <summary>
        /// Starts as a tuple of two nulls so the setter's value.Equals has a tuple to compare
        /// against. Tuple equality compares both items, so a new tuple holding equal entities
        /// counts as unchanged.
        /// </summary>
        private Tuple<LightweightEntity, LightweightEntity> _actionProperty = new Tuple<LightweightEntity, LightweightEntity>(null, null);
        public Tuple<LightweightEntity, LightweightEntity> Action
        {
            get
            {
                return _actionProperty;
            }
            set
            {
                if (!value.Equals(_actionProperty))
                {
                    _actionProperty = value;
                    OnPropertyChanged(nameof(Action));
                    // Features depends on Action, dead time, DeadTimeEnabled and both ID
                    // collections, so each of these also announces Features.
                    OnPropertyChanged(nameof(Features));
                    OnChange();
                }
            }
        }

        private long _deadTimeProperty;
        public long DeadTime
        {
            get
            {
                return _deadTimeProperty;
            }
            set
            {
                if (value != _deadTimeProperty)
                {
                    _deadTimeProperty = value;
                    OnPropertyChanged(nameof(DeadTime));
                    OnPropertyChanged(nameof(Features));
                    OnChange();
                }
            }
        }

        /// <summary>
        /// Defaults to true. In the code shown, only event type 707 turns it off.
        /// </summary>
        private bool _deadTimeEnabledProperty = true;
        public bool DeadTimeEnabled
        {
            get
            {
                return _deadTimeEnabledProperty;
            }
            set
            {
                if (value != _deadTimeEnabledProperty)
                {
                    _deadTimeEnabledProperty = value;
                    OnPropertyChanged(nameof(DeadTimeEnabled));
                    OnPropertyChanged(nameof(Features));
                    OnChange();
                }
            }
        }

        private bool _affectedServiceMDBProperty;
        public bool AffectedServiceMDB
        {
            get
            {
                return _affectedServiceMDBProperty;
            }
            set
            {
                if (value != _affectedServiceMDBProperty)
                {
                    _affectedServiceMDBProperty = value;
                    OnPropertyChanged(nameof(AffectedServiceMDB));
                    OnChange();
                }
            }
        }

        private bool _affectedServiceDMProperty;
        public bool AffectedServiceDM
        {
            get
            {
                return _affectedServiceDMProperty;
            }
            set
            {
                if (value != _affectedServiceDMProperty)
                {
                    _affectedServiceDMProperty = value;
                    OnPropertyChanged(nameof(AffectedServiceDM));
                    OnChange();
                }
            }
        }

        private bool _affectedServiceOPCProperty;
        public bool AffectedServiceOPC
        {
            get { return _affectedServiceOPCProperty; }
            set
            {
                if (value != _affectedServiceOPCProperty)
                {
                    _affectedServiceOPCProperty = value;
                    OnPropertyChanged(nameof(AffectedServiceOPC));
                    OnChange();
                }
            }
        }

        private bool _affectedServiceVAProperty;
        public bool AffectedServiceVA
        {
            get { return _affectedServiceVAProperty; }
            set
            {
                if (value != _affectedServiceVAProperty)
                {
                    _affectedServiceVAProperty = value;
                    OnPropertyChanged(nameof(AffectedServiceVA));
                    OnChange();
                }
            }
        }

        public ObservableCollection<long> EMailIDs { get; }
        /// <summary>
        /// Fires for any collection change, including each item the constructor adds.
        /// </summary>
        private void EMailIDsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Features));
            OnChange();
        }

        public ObservableCollection<long> ProfileIDs { get; }
        private void ProfileIDsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Features));
            OnChange();
        }

        /// <summary>
        /// Instantiates a new object of the type EventNotificationViewModel
        /// </summary>
        public EventNotificationViewModel(IEntityAgent entityAgent, EventNotificationDetail model, Action onChange, Action onSelectionChange)
        {
            Model = model;

            // Events
            TextResources.TextResourceHelper.TryGetValueForPrefixWithNumber("SystemNotification_EventType_", model.EventType, out var text);
            // Falls back to the bare number when no text resource exists. For example, event type
            // 707 with no matching entry shows "707".
            if (text == null || text.Equals(string.Empty))
            {
                text = model.EventType.ToString();
            }
            Text = text;

            // Features

            // Add report only state
            ReportOnly = model.EmailAccumulation;

            // Add SNMP state
            SNMP = model.SNMP;

            // Add actions
            LightweightEntity actionService = entityAgent.GetLightweightEntity(model.Action.ActionID);
            // Item1 is resolved from the action's ActionID and Item2 from its ServiceID. Features
            // counts the action only when both resolve to non-null entities.
            LightweightEntity actionServer = entityAgent.GetLightweightEntity(model.Action.ServiceID);
            Action = new Tuple<LightweightEntity, LightweightEntity>(actionService, actionServer);

            // Add dead time
            DeadTime = model.DeadTime;

            // Add email 
            EMailIDs = new ObservableCollection<long>();
            // Subscribed before the collection is filled, so the initial IDs raise Features
            // notifications. OnChange still does nothing at this point, because the callback
            // fields are assigned last.
            EMailIDs.CollectionChanged += EMailIDsChanged;
            EMailIDs.AddRange(model.EmailListIDs);

            // Add profile
            ProfileIDs = new ObservableCollection<long>();
            ProfileIDs.CollectionChanged += ProfileIDsChanged;
            ProfileIDs.AddRange(model.UserIDsForClientNotificationPanel);

            // For event type 707 the dead time is overwritten after the model value was applied,
            // and dead time is disabled. As a result, Features never lists dead time for this
            // type.
            if (model.EventType == 707)
            {
                DeadTime = 3600000;
                DeadTimeEnabled = false;
            }
            AffectedServiceMDB = model.AffectedEntityTypes.Contains((long)EntityType.MasterDataService);
            AffectedServiceDM = model.AffectedEntityTypes.Contains((long)EntityType.DeviceManager);
            AffectedServiceOPC = model.AffectedEntityTypes.Contains((long)EntityType.OPCServer);
            // Always starts false, whatever the model's AffectedEntityTypes contains.
            AffectedServiceVA = false;

            // Set before the selection callback is stored, so initial deselection does not reach
            // onSelectionChange.
            IsSelected = false;
            _onSelectionChangeCallback = onSelectionChange;
            // Both callbacks are stored last, so every setter call above runs with null callbacks
            // and ?.Invoke does nothing. Moving these assignments earlier would make building a
            // row report itself as a change.
            _onChangeCallback = onChange;
        }

        // Features

        public string Features
        {
            get
            {
                // Labels are appended in a fixed order: action, dead time, email, profile. With a
                // resolved action and one email ID, the result is the action label and the email
                // label joined by ", ". With nothing configured, the result is an empty string.
                var list = new List<string>();

                // Create combined feature
                if (Action != null && Action.Item1 != null && Action.Item2 != null)
                {
                    list.Add(TextResources.Resource1.Configuration_EventManager_Feature_Action);
                }
                // A positive dead time is listed only while DeadTimeEnabled is true.
                if (DeadTime > 0 && DeadTimeEnabled)
                {
                    list.Add(TextResources.Resource1.Configuration_EventManager_Feature_DeadTime);
                }
                if (EMailIDs != null && EMailIDs.Count > 0)
                {
                    list.Add(TextResources.Resource1.Configuration_EventManager_Feature_EMail);
                }
                if (ProfileIDs != null && ProfileIDs.Count > 0)
                {
                    list.Add(TextResources.Resource1.Configuration_EventManager_Feature_Profile);
                }

                return String.Join(", ", list);
            }
        }

        /// <summary>
        /// Called by the base class when selection changes; it only forwards to the supplied
        /// action.
        /// </summary>
        protected override void OnSelectionChange()
        {
            _onSelectionChangeCallback?.Invoke();
        }

        /// <summary>
        /// Row edits land here, which invokes the list's OnChange when the row was created by
        /// EventNotificationListViewModel.
        /// </summary>
        protected override void OnChange()
        {
            _onChangeCallback?.Invoke();
        }
    }
}
