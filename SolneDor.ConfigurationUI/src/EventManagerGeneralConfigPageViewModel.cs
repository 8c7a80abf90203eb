/*
 * Binds the event manager's general settings (automatic deletion, notification e-mail time and
 * prefix) to WPF dependency properties and writes them back, and runs a confirmed manual deletion
 * of stored events. UpdateViewModel must run first: it casts the base class's heavyweight entity,
 * builds the deletion command and the frequency list, and loads the values. UpdateEntity copies
 * them back and DataValid checks the prefix. Manual deletion runs the installation's event agent
 * on a background task, then announces an EventStorageDeleted event once the agent reports
 * Error.OK.
 */
namespace SolneDor.ConfigurationUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Windows;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.BusinessLogic.HeavyweightEvents;
    using SolneDor.Controls;
    using SolneDor.Base;
    using SolneDor.Controls.ViewModels.Configuration;
    using SolneDor.TextResources;
    using System.Threading.Tasks;
    using EventManager = SolneDor.BusinessLogic.HeavyweightEntities.EventManager;

    /// <summary>
    /// View model for the general configuration page in the Events Manager configuration
    /// </summary>
    public class EventManagerGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region Members

        /// <summary>
        /// Logger for this type, used when the background deletion reports an error.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Dependency property UseAutoDeletion
        /// </summary>
        public static readonly DependencyProperty UseAutoDeletionProperty = DependencyProperty.Register( "UseAutoDeletion", typeof( bool ), typeof( EventManagerGeneralConfigPageViewModel ), new UIPropertyMetadata( false, OnPagePropertyChanged ) );

        /// <summary>
        /// Dependency property AutoDeletionFrequency
        /// </summary>
        public static readonly DependencyProperty AutoDeletionFrequencyProperty = DependencyProperty.Register("AutoDeletionFrequency", typeof(long), typeof(EventManagerGeneralConfigPageViewModel), new UIPropertyMetadata(0L, OnPagePropertyChanged));

        /// <summary>
        /// Dependency property UseManualExportFilter
        /// </summary>
        public static readonly DependencyProperty UseManualExportFilterProperty = DependencyProperty.Register("UseManualExportFilter", typeof(bool), typeof(EventManagerGeneralConfigPageViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Dependency property ManualExportFilter
        /// </summary>
        public static readonly DependencyProperty ManualExportFilterProperty = DependencyProperty.Register("ManualExportFilter", typeof(DateTime), typeof(EventManagerGeneralConfigPageViewModel), new UIPropertyMetadata(DateTime.Now));

        /// <summary>
        /// Dependency property EMailTime
        /// </summary>
        public static readonly DependencyProperty EMailTimeProperty = DependencyProperty.Register("EMailTime", typeof(DateTime), typeof(EventManagerGeneralConfigPageViewModel), new UIPropertyMetadata(DateTime.Now, OnPagePropertyChanged));

        /// <summary>
        /// Dependency property NotificationPrefix
        /// </summary>
        public static readonly DependencyProperty NotificationPrefixProperty = DependencyProperty.Register("NotificationPrefix", typeof(string), typeof(EventManagerGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

        /// <summary>
        /// Dependency property NotificationPrefixVisible
        /// </summary>
        public static readonly DependencyProperty NotificationPrefixVisibleProperty = DependencyProperty.Register("NotificationPrefixVisible", typeof(bool), typeof(EventManagerGeneralConfigPageViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Indicates that the AutoDeletionFrequency has been changed
        /// </summary>
        public bool AutoDeletionFrequencyChanged;

        /// <summary>
        /// Pairs of interval in milliseconds and localized label, filled in UpdateViewModel.
        /// </summary>
        private ObservableCollection<Tuple<long, string>> _availableAutoDeletionFrequency;

        /// <summary>
        /// Created in UpdateViewModel, so it stays null until the page has been loaded.
        /// </summary>
        private RelayCommand _manualDeletion;

        #endregion

        #region Properties

        /// <summary>
        /// List of all available frequencies for automatic event deletion
        /// </summary>
        public ObservableCollection<Tuple<long, string>> AvailableAutoDeletionFrequency
        {
            get { return _availableAutoDeletionFrequency; }
            private set
            {
                // Skips the change notification when the same instance is assigned again.
                if (Equals(_availableAutoDeletionFrequency, value))
                    return;

                _availableAutoDeletionFrequency = value;
                RaisePropertyChanged(nameof(AvailableAutoDeletionFrequency));
            }
        }

        /// <summary>
        /// If true auto deletion is enabled and events will be deleted automatically in the interval set in AutoDeletionFrequency
        /// </summary>
        public bool UseAutoDeletion
        {
            // Registered with OnPagePropertyChanged, like AutoDeletionFrequency, EMailTime and
            // NotificationPrefix; the manual filter properties and NotificationPrefixVisible are
            // not.
            get { return (bool) GetValue( UseAutoDeletionProperty ); }
            set { SetValue( UseAutoDeletionProperty, value ); }
        }

        /// <summary>
        /// Interval in milliseconds in which events will be deleted automatically, when auto deletion is enabled
        /// </summary>
        public long AutoDeletionFrequency
        {
            // Holds one of the millisecond values from AvailableAutoDeletionFrequency; 0 is the
            // registered default.
            get { return (long)GetValue(AutoDeletionFrequencyProperty); }
            set { SetValue(AutoDeletionFrequencyProperty, value); }
        }

        /// <summary>
        /// If true events will be deleted which are filtered by ManualExportFilter
        /// else all events will be deleted
        /// </summary>
        public bool UseManualExportFilter
        {
            // Only read by DoManualDeletion and never stored in the entity.
            get { return (bool) GetValue( UseManualExportFilterProperty ); }
            set { SetValue( UseManualExportFilterProperty, value ); }
        }

        /// <summary>
        /// only events before this time will be deleted. (Will only be used if UseManualExportFilter is true)
        /// </summary>
        public DateTime ManualExportFilter
        {
            // The registered default is DateTime.Now taken once, when the static field is
            // initialized, not when a page is created.
            get { return (DateTime) GetValue( ManualExportFilterProperty ); }
            set { SetValue( ManualExportFilterProperty, value ); }
        }

        /// <summary>
        /// Command on which all events filtered by UseManualExportFilter or all events, if UseManualExportFilter is false, 
        /// will be deleted 
        /// </summary>
        public RelayCommand ManualDeletion
        {
            get { return _manualDeletion; }
            private set
            {
                // Same guard as AvailableAutoDeletionFrequency, so the UI is only notified of a
                // new command instance.
                if (Equals(_manualDeletion, value))
                    return;

                _manualDeletion = value;
                RaisePropertyChanged(nameof(ManualDeletion));
            }
        }

        /// <summary>
        /// Time of day in which the email notifications will be send
        /// </summary>
        public DateTime EMailTime
        {
            // Only the time of day counts; UpdateEntity drops the date part.
            get { return (DateTime) GetValue( EMailTimeProperty ); }
            set { SetValue( EMailTimeProperty, value ); }
        }

        /// <summary>
        /// Text which will be prepended to email notifications
        /// </summary>
        public string NotificationPrefix
        {
            get { return (string) GetValue( NotificationPrefixProperty ); }
            set { SetValue( NotificationPrefixProperty, value ); }
        }

        /// <summary>
        /// If true the notification prefix has to be filled, else the changes will not be saved
        /// </summary>
        public bool NotificationPrefixVisible
        {
            // Set on load from whether the entity already had a non-blank prefix, and used by
            // DataValid to require one.
            get { return (bool) GetValue( NotificationPrefixVisibleProperty ); }
            set { SetValue( NotificationPrefixVisibleProperty, value ); }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public EventManagerGeneralConfigPageViewModel()
        {
            // Setting the caption happens with IgnoreModified true, so it is done under the same
            // flag as the loading in UpdateViewModel.
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }

        /// <summary>
        /// Updates the view model from the underlying entity
        /// </summary>
        /// <param name="entityAgent"></param>
        /// <param name="ignoreModified">If true the modified state will be ignored. </param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base call must come first because it supplies LayerHeavyweightEntity, which the
            // cast below relies on.
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            EventManager eventManager = (EventManager) LayerHeavyweightEntity;

            // A new command is made on every update, and its setter notifies the UI of the new
            // instance.
            ManualDeletion = new RelayCommand(DoManualDeletion);

            // The list is rebuilt on every update; each value is the label's span in milliseconds,
            // with one day as 86400000, a month as 30 days and a year as 365 days.
            AvailableAutoDeletionFrequency = new ObservableCollection<Tuple<long, string>>();
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(3600000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Hours, 1)));
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(86400000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Days, 1)));
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(604800000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Days, 7)));
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(1209600000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Days, 14)));
            // 30 days times 86400000 ms gives 2592000000.
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(2592000000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Months, 1)));
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(5184000000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Months, 2)));
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(7776000000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Months, 3)));
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(15552000000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Months, 6)));
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(31536000000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Years, 1)));
            // Eighteen months of 30 days is 540 days, or 46656000000 ms.
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(46656000000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Months, 18)));
            AvailableAutoDeletionFrequency.Add(new Tuple<long, string>(63072000000L, String.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Years, 2)));

            UseAutoDeletion = ((EventManager) LayerHeavyweightEntity).EventDeletion.Active;
            // A cycle of -1, as UpdateEntity stores when deletion is off, matches none of the
            // offered frequencies.
            AutoDeletionFrequency = ((EventManager) LayerHeavyweightEntity).EventDeletion.Cycle;

            // The entity stores milliseconds after midnight; for 28800000 the result is 08:00
            // today.
            EMailTime = DateTime.Now.Date.Add(TimeSpan.FromMilliseconds(eventManager.EventNotification.EmailTime));

            NotificationPrefix = eventManager.NotificationPrefix;
            // Computed from the stored value, so a page loaded with a blank prefix neither shows
            // the field nor requires it.
            NotificationPrefixVisible = !string.IsNullOrWhiteSpace(eventManager.NotificationPrefix);

            // Reset only after all values are loaded, so the assignments above run with
            // IgnoreModified true.
            IgnoreModified = false;
        }

        /// <summary>
        /// Updates the underlying entity from the view model
        /// </summary>
        /// <param name="entityAgent"></param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            EventManager eventManager = (EventManager) LayerHeavyweightEntity;

            // Compares with the stored values before they are overwritten below; the flag is only
            // set here, never cleared in this class.
            if (eventManager.EventDeletion.Active != UseAutoDeletion
                || eventManager.EventDeletion.Cycle != AutoDeletionFrequency)
            {
                AutoDeletionFrequencyChanged = true;
            }

            eventManager.EventDeletion.Active = UseAutoDeletion;
            // When auto deletion is off the cycle is stored as -1 rather than the selected
            // frequency.
            eventManager.EventDeletion.Cycle = UseAutoDeletion ? AutoDeletionFrequency : -1;

            // Keeps only the time of day; 14:30 becomes 52200000 ms.
            eventManager.EventNotification.EmailTime = (long) EMailTime.TimeOfDay.TotalMilliseconds;
            eventManager.NotificationPrefix = NotificationPrefix;
        }

        /// <summary>
        /// returns an invalid configuration if the notification prefix is shown but empty
        /// </summary>
        /// <returns></returns>
        public override DataValidResult DataValid()
        {
            // Checked ahead of the base validation, so a missing prefix is reported even if the
            // base result would also fail.
            if (NotificationPrefixVisible && string.IsNullOrWhiteSpace(NotificationPrefix))
            {
                return new DataValidResult(false, string.Format(Resource1.Common_Empty, Resource1.Configuration_EventManager_Prefix));
            }

            return base.DataValid();
        }

        /// <summary>
        /// The command parameter is ignored; the user must confirm before anything is deleted.
        /// </summary>
        private void DoManualDeletion(object parameters)
        {
            String question = Resource1.Configuration_EventManager_ManualDeletion_DeleteDescription;

            String description;

            // A filter set in the future falls back to deleting all events; this condition must
            // match the one used for delta so the prompt describes what is sent.
            if (UseManualExportFilter && ManualExportFilter < DateTime.Now)
            {
                description = string.Format(Resource1.Configuration_EventManager_ManualDeletion_DeleteOlderThan, ManualExportFilter.ToShortDateString(), ManualExportFilter.ToShortTimeString());
            }
            else
            {
                description = Resource1.Configuration_EventManager_ManualDeletion_DeleteAll;
            }

            // Any answer other than Yes aborts without contacting the event agent.
            if (VmsDialogs.ShowQuestion(description, question, false) != VmsDialogResult.Yes)
            {
                return;
            }

            // -1 is sent when no usable filter is set, the case the prompt described as deleting
            // all.
            long delta = -1;

            if (UseManualExportFilter && ManualExportFilter < DateTime.Now)
            {
                // Age of the cutoff in milliseconds; a filter two hours in the past gives 7200000.
                delta = (long)(DateTime.Now - ManualExportFilter).TotalMilliseconds;
            }

            // The deletion call is wrapped in a cold task so the continuation can be attached
            // before it starts; it uses a 180 second timeout.
            Task<Error> task = new Task<Error>(() => InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EventAgent.DeleteEvents(null, delta, SolneDor.Base.VmsTimeout.FromSeconds(180)));
            // Attached before Start so the continuation cannot miss the completion.
            task.ContinueWith(OnDeleteEventsFinished);
            task.Start();
        }

        /// <summary>
        /// Runs as the continuation of the deletion task and reads its Error result.
        /// </summary>
        private void OnDeleteEventsFinished(Task<Error> error)
        {
            // On a failure only a log entry is written and no event is announced.
            if (error.Result != Error.OK)
            {
                Log.Error(nameof(OnDeleteEventsFinished), $"Failed to delete Events: {error}");
                return;
            }

            // The announced event gets the entity agent's next id, the id of this event manager
            // and the current user of the same installation.
            EventStorageDeleted evenArgs = new EventStorageDeleted(InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.NextId,
                LayerLightweightEntity.ID,
                InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).AuthAgent.CurrentUserID,
                DateTime.Now );
            evenArgs.InstallationID = LayerHeavyweightEntity.InstallationID;
            evenArgs.ActiveDirectoryUser = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).AuthAgent.CurrentUserActiveDirectoryName;
            // Announces the deletion through the same installation's event agent that performed
            // it.
            InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.Announce( evenArgs );
        }
    }
}
