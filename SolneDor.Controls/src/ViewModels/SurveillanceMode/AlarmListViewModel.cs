/*
 * Keeps a list of alarm view models in step with the alarm manager and with each installation's
 * connection state. The constructor subscribes to connection, alarm and heavyweight events, then
 * either starts one alarm named on the command line or loads the triggered alarms of each known
 * installation. Connection changes are cached per installation under a lock and handled in batches
 * by a delayed execution on the UI thread, which adds an installation's alarms on Connected and
 * drops them on Diconnected or Aborted. Alarm events add or remove single entries on the UI thread
 * and start or stop the notification sound. Dispose unsubscribes and disposes the entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.Sound;
using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls.ViewModels.SurveillanceMode
{
    public class AlarmListViewModel : AbstractListViewModel<AlarmViewModel>, IDisposable
    {
        #region privates
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AlarmListViewModel));
        /// <summary>
        /// Guards the state cache, which is written from event threads and read and cleared in the
        /// batch handler.
        /// </summary>
        private readonly object _installationStateCacheLock = new object();
        /// <summary>
        /// Holds only the latest cached state per installation, so a later state overwrites an
        /// earlier one within the same batch.
        /// </summary>
        private readonly Dictionary<Guid, ConnectionState> _installationStateCache = new Dictionary<Guid, ConnectionState>();
        private readonly IDelayedExecution _delayedExecution;
        private readonly INotificationSoundPlayer _notificationSoundPlayer;
        #endregion privates

        #region Properties
        public ICommand ConfirmAllAlarmsCommand { get; protected set; }
        #endregion Properties



        #region ctor
        public AlarmListViewModel(INotificationSoundPlayer soundPlayer)
            : base()
        {
            // Created before any subscription, because ConnectionStateChanged calls
            // RequestExecution on it as soon as events can arrive.
            _delayedExecution = new DelayedExecutionWithTimer(DelayedConnectionStateChanged, 2000, 100000);

            InstallationManager.GetInstance().ConnectionStateChanged += ConnectionStateChanged;
            // Must run before AlarmManager.AlarmEvent is used on the next line.
            InstallationManager.GetInstance().InitAlarmManager();
            InstallationManager.GetInstance().AlarmManager.AlarmEvent += OnAlarmEvent;
            InstallationManager.GetInstance().HeavyweightEventReceived += OnHeavyweightEvent;
            _notificationSoundPlayer = soundPlayer;

            // With a positive alarm ID, only that alarm is started on the first installation ID,
            // which must exist, and no installation's alarm list is loaded here.
            if (CommandLineArguments.Current.AlarmID > 0)
            {
                Guid installationID = InstallationManager.GetInstance().GetInstallationIDs()[0];
                InstallationManager.GetInstance().AlarmManager.LoadAndStartAlarm(installationID, CommandLineArguments.Current.AlarmID);
            }
            else
            {
                foreach (Guid installationID in InstallationManager.GetInstance().GetInstallationIDs())
                {
                    AddInstallation(installationID);
                }
            }

            ConfirmAllAlarmsCommand = new RelayCommand(param => this.ConfirmAllAlarmsCommandHandler());
        }
        #endregion ctor

        #region methods
        /// <summary>
        /// Unsubscribes first so no handler adds entries while they are being disposed; the delayed
        /// execution is disposed last.
        /// </summary>
        public void Dispose()
        {
            InstallationManager.GetInstance().ConnectionStateChanged -= ConnectionStateChanged;
            InstallationManager.GetInstance().AlarmManager.AlarmEvent -= OnAlarmEvent;
            InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEvent;
            Elements.ForEach(alarmViewModel =>
            {
                alarmViewModel.Dispose();
            });
            Elements.Clear();
            _delayedExecution.Dispose();
        }

        private void ConnectionStateChanged(Guid installationID, ConnectionState newState)
        {
            // Cache the new state to avoid loosing it due to different responses from RequestExecution
            // E.g. when responses form the server are too fast some states may be lost
            UpdateInstallationStateCache(installationID, newState);
            // Requests a batch even for states the cache ignores, so such a change still leads to
            // an UpdateAll pass.
            _delayedExecution.RequestExecution();
        }

        /// <summary>
        /// Only these five states are cached; any other state leaves the cache unchanged. Login and
        /// WaitingForFirstConnection are cached but the batch handler neither adds nor removes for
        /// them.
        /// </summary>
        private void UpdateInstallationStateCache(Guid installationID, ConnectionState newState)
        {
            if (newState == ConnectionState.WaitingForFirstConnection ||
                newState == ConnectionState.Connected ||
                newState == ConnectionState.Login ||
                newState == ConnectionState.Diconnected ||
                newState == ConnectionState.Aborted)
            {
                lock (_installationStateCacheLock)
                {
                    _installationStateCache[installationID] = newState;
                }
            }
        }

        /// <summary>
        /// Runs when the delayed execution fires and reposts itself to the UI thread, so Elements
        /// is changed only there.
        /// </summary>
        private void DelayedConnectionStateChanged()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(DelayedConnectionStateChanged);
                return;
            }

            // Read cache once per processing and clear it afterwards
            lock (_installationStateCacheLock)
            {
                // Example: if installation A reports Connected and then Aborted before the batch
                // runs, only Aborted is seen and A's alarms are removed.
                foreach (var cacheEntry in _installationStateCache)
                {
                    var installationID = cacheEntry.Key;
                    var state = cacheEntry.Value;
                    Log.Info(nameof(DelayedConnectionStateChanged), string.Format("{0}: {1}", installationID, state));
                    switch (state)
                    {
                        case ConnectionState.Connected:
                            // Only starts a background load; the alarms appear later through
                            // AddInstallationCallback.
                            AddInstallation(installationID);
                            break;
                        case ConnectionState.Diconnected:
                        case ConnectionState.Aborted:
                            RemoveInstallation(installationID);
                            break;
                    }
                }
                // Cleared while still holding the lock, so states reported during processing wait
                // for the lock and go into the next batch.
                _installationStateCache.Clear();
            }

            // UpdateAll runs here on the UI thread, where Elements is changed.
            foreach (AlarmViewModel alarmViewModel in Elements.ToList())
            {
                alarmViewModel.UpdateAll();
            }
        }

        private void AddInstallation(Guid installationID)
        {
            // Built unstarted so the continuation is attached before the work can finish.
            Task<MethodResult<List<TriggeredAlarm>>> task = new Task<MethodResult<List<TriggeredAlarm>>>(() =>
            {
                return new MethodResult<List<TriggeredAlarm>>(InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarmsForInstallation(installationID).ConvertAll(alarm => (TriggeredAlarm)alarm));
            });

            task.ContinueWith(AddInstallationCallback);
            task.Start();
        }

        /// <summary>
        /// Runs as the task's continuation off the UI thread and reposts itself to the UI thread
        /// before touching Elements.
        /// </summary>
        private void AddInstallationCallback(Task<MethodResult<List<TriggeredAlarm>>> task)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(() => this.AddInstallationCallback(task));
                return;
            }

            // A failed query adds nothing and is logged.
            if (task.Exception != null)
            {
                Log.Info(nameof(AddInstallationCallback), "Exception while loading triggered alarms: " + task.Exception);
                return;
            }

            // A null result or any error code other than OK adds nothing and is not logged.
            if (task.Result != null && task.Result.Result == Error.OK)
            {
                // Alarms already shown are skipped by installation and EventID, so reloading after a
                // reconnect does not duplicate them.
                HashSet<Tuple<Guid, long>> currentAlarms = new HashSet<Tuple<Guid, long>>(Elements.Select(existingAlarm => Tuple.Create(existingAlarm.InstallationID, existingAlarm.EventID)));

                // Example: if (A, 5) is already shown and the reload returns (A, 5) and (A, 6),
                // only (A, 6) is added.
                foreach (TriggeredAlarm triggeredAlarm in task.Result.ReturnValue)
                {
                    if (!currentAlarms.Contains(Tuple.Create(triggeredAlarm.InstallationID, triggeredAlarm.EventID)))
                    {
                        // Reloaded alarms are appended at the end, whatever StartOlderAlarmsFirst
                        // says.
                        Elements.Add(new AlarmViewModel(triggeredAlarm));
                    }
                }
            }
        }

        private void RemoveInstallation(Guid installationID)
        {
            // Iterates a separate list so Elements can be changed inside the loop; each entry is
            // removed before it is disposed.
            foreach (AlarmViewModel alarmViewModel in Elements.FindAll(e => e.InstallationID.Equals(installationID)).ToList())
            {
                Elements.Remove(alarmViewModel);
                alarmViewModel.Dispose();
            }
        }

        /// <summary>
        /// A configuration change is fed in as Login, which goes through the locked cache and
        /// triggers a batch, so every shown alarm gets UpdateAll without being added or removed.
        /// </summary>
        private void OnHeavyweightEvent(HeavyweightEvent evt)
        {
            if (evt.Type == EventType.ConfigurationChanged)
            {
                ConnectionStateChanged(evt.InstallationID, ConnectionState.Login);
            }
        }

        private void OnAlarmEvent(HeavyweightEvent evt)
        {
            // Alarm events can come from other threads; the handler reposts itself so Elements is
            // changed only on the UI thread.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(() => this.OnAlarmEvent(evt));
                return;
            }

            // AlarmCreated adds; the five other listed types all ask RemoveAlarm, which removes
            // only if CheckRemoveAlarm allows it; other types are ignored.
            switch (evt.Type)
            {
                case EventType.AlarmCreated:
                    AddAlarm(evt.InstallationID, evt.EventID);
                    break;
                case EventType.AlarmConfirmed:
                    // The event's SourceID is matched against the view model's AlarmID.
                    RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                    break;
                case EventType.AlarmAutomaticConfirmed:
                    RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                    break;
                case EventType.AlarmViewed:
                    RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                    break;
                case EventType.AlarmNotified:
                    RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                    break;
                case EventType.AlarmEnded:
                    RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                    break;
            }
        }

        private void AddAlarm(Guid installationID, long eventID)
        {
            // A null lookup adds nothing and plays no sound.
            var triggeredAlarm = InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(installationID, eventID);

            if (triggeredAlarm != null)
            {
                // When true, new alarms go to the end so the oldest stays on top; otherwise the
                // newest is inserted at the top.
                if (SolneDor.Base.Configuration.ConfigurationManager.Conf.StartOlderAlarmsFirst)
                {
                    Elements.Add(new AlarmViewModel(triggeredAlarm));
                }
                else
                {
                    Elements.Insert(0, new AlarmViewModel(triggeredAlarm));
                }
                // Sound is played only when a player was passed to the constructor.
                _notificationSoundPlayer?.PlayAlarmSound(triggeredAlarm);
            }
        }

        private void RemoveAlarm(Guid installationID, long eventID, long alarmID)
        {
            try
            {
                if (CheckRemoveAlarm(installationID, eventID, alarmID))
                {
                    // Uses the same match as CheckRemoveAlarm, so the entry is found once that
                    // check returned true.
                    AlarmViewModel alarmViewModel = Elements.Find(e => e.InstallationID.Equals(installationID) && e.AlarmID == alarmID && e.EventID == eventID);
                    TriggeredAlarm triggeredAlarm = alarmViewModel.TriggeredAlarm;
                    if (triggeredAlarm != null)
                    {
                        // The sound is stopped by EventID before the entry is removed and
                        // disposed.
                        _notificationSoundPlayer?.StopAlarmSound(triggeredAlarm.EventID);
                    }
                    Elements.Remove(alarmViewModel);
                    alarmViewModel.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any exception while removing is logged and swallowed, leaving the list as it was
                // at that point.
                Log.Info("RemoveAlarm", "Exception in Remove Alarm: " + (ex?.ToString()));
            }
        }


        /// <summary>
        /// Returns false when no entry matches. Example: a normal alarm that has been viewed but is
        /// not yet Processed stays in the list, while a low-priority alarm ending with the server
        /// is removed on any remove event.
        /// </summary>
        internal bool CheckRemoveAlarm(Guid installationID, long eventID, long alarmID)
        {
            AlarmViewModel alarmViewModel = Elements.Find(e => e.InstallationID.Equals(installationID) && e.AlarmID == alarmID && e.EventID == eventID);

            if (alarmViewModel == null)
            {
                return false;
            }
            //only remove when ended and confirmed, for alarmslist-alarms
            if (alarmViewModel.TriggeredAlarm.Alarm.OnlyRemoveWhenEndedAndConfirmed)
            {
                return alarmViewModel.TriggeredAlarm.AlarmEnded && alarmViewModel.TriggeredAlarm.Processed;
            }
            //low-priority alarms that end with the server are always removed
            if (alarmViewModel.TriggeredAlarm.Alarm.EndWithServer && alarmViewModel.TriggeredAlarm.Alarm.IsLowPriorityAlarm)
            {
                return true;
            }

            return alarmViewModel.TriggeredAlarm.Processed;
        }
        #endregion methods

        /// <summary>
        /// Only informs the alarm manager; the list is not changed here, entries are removed only
        /// through the alarm events handled above.
        /// </summary>
        internal void ConfirmAllAlarmsCommandHandler()
        {
            InstallationManager.GetInstance().AlarmManager.AllAlarmsConfirmed();
        }
    }
}
