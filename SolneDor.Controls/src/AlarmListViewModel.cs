/*
 * Keeps a live list of triggered alarms for the installations known to InstallationManager and
 * lets the user confirm all alarms at once. The constructor subscribes to connection, alarm and
 * heavyweight events. It then loads either the one alarm named on the command line or the alarms
 * of every installation. Alarm events add or remove single AlarmViewModel entries on the
 * dispatcher thread. Connection changes are stored per installation in a locked cache and applied
 * together later through DelayedExecution. Installations are added by loading their triggered
 * alarms on a background task and removed by disposing their entries, and Dispose detaches every
 * handler.
 */
using DevExpress.Xpf.Grid.LookUp;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.Util;
using SolneDor.Controls.ViewModels;
using SolneDor.MultiLayoutClient.Support.UI;
using SolneDor.Support.UI;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SolneDor.Controls
{
    public class AlarmListViewModel : AbstractListViewModel<AlarmViewModel>, IDisposable
    {
        public ColumnInfosViewModel ColumnInfos { get; set; }
        public System.Windows.Input.ICommand ConfirmAllAlarmsCommand { get; protected set; }
        public AlarmList ViewInstance { get; set; }




        public AlarmListViewModel()
        {

            // These six headers match the six widths and orders handled in Init and
            // UpdateConfiguration, so a column change has to be made in all three places.
            ColumnInfos = new ColumnInfosViewModel
            {
                #region Columns

                ColumnInfo01 = { Header = Resource1.AlarmPriority },
                ColumnInfo02 = { Header = Resource1.AlarmName },
                ColumnInfo03 = { Header = Resource1.AlarmState },
                ColumnInfo04 = { Header = Resource1.AlarmTime },
                ColumnInfo05 = { Header = Resource1.AlarmDescription },
                ColumnInfo06 = { Header = Resource1.AlarmColor }
                #endregion

            };
            _delayedExecutionTimer = new ThreadingTimerAdapter();
            // DelayedConnectionStateChanged is the callback that RequestExecution schedules; the
            // timer is kept in a field so Dispose can release it after the DelayedExecution.
            _delayedExecution = new DelayedExecution(DelayedConnectionStateChanged, 2000, 100000, _delayedExecutionTimer, new DefaultTimeService());

            // Handlers are attached before any alarms are loaded, and InitAlarmManager runs before
            // AlarmManager is first read below.
            InstallationManager.GetInstance().ConnectionStateChanged += ConnectionStateChanged;
            InstallationManager.GetInstance().InitAlarmManager();

            InstallationManager.GetInstance().AlarmManager.AlarmEvent += OnAlarmEvent;

            InstallationManager.GetInstance().HeavyweightEventReceived += OnHeavyweightEvent;

            // With an alarm ID on the command line, only that alarm is loaded, under the first
            // installation ID, and no installation is added; otherwise each installation's
            // triggered alarms are loaded through AddInstallation.
            if (CommandLineArguments.Current.AlarmID > 0)
            {
                var installationID = InstallationManager.GetInstance().GetInstallationIDs()[0];

                InstallationManager.GetInstance().AlarmManager.LoadAndStartAlarm(installationID, CommandLineArguments.Current.AlarmID);
            }
            else
            {
                foreach (var installationID in InstallationManager.GetInstance().GetInstallationIDs())
                {
                    AddInstallation(installationID);
                }
            }

            // The command ignores its parameter and only forwards to
            // ConfirmAllAlarmsCommandHandler.
            ConfirmAllAlarmsCommand = new RelayCommand(param => ConfirmAllAlarmsCommandHandler());
        }

        /// <summary>
        /// Occurs when [column order changed].
        /// </summary>
        /// <param name="headerlist">The headerlist.</param>
        public void OnColumnOrderChanged(string[] headerlist)
        {
            ColumnInfos.OnColumnOrderChanged(headerlist);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Init()
        {
            Init(ConfigurationManager.Conf);
        }

        /// <summary>
        /// Initializes the specified conf.
        /// </summary>
        /// <param name="conf">The conf.</param>
        public void Init(Configuration conf)
        {
            // Six columns are set up, with 50 passed as the default width of the priority column
            // and 200 for each of the other five, alongside the widths stored in the
            // configuration.
            ColumnInfos.InitColumnWidth(6, conf.AlarmListColumnWidths, new[] { 50, 200, 200, 200, 200, 200 });
            ColumnInfos.InitOrders(6, conf.AlarmListColumnOrders);
        }

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        public void UpdateConfiguration()
        {
            UpdateConfiguration(ConfigurationManager.Conf);
        }

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        /// <param name="conf">The conf.</param>
        public void UpdateConfiguration(Configuration conf)
        {
            // Writes the current widths and column order back into the configuration, the reverse
            // of Init; nothing here saves the configuration itself.
            conf.AlarmListColumnWidths = ColumnInfos.GetWidths();
            conf.AlarmListColumnOrders = ColumnInfos.GetColumnOrders();
        }



        private void ConnectionStateChanged(Guid installationID, ConnectionState newState)
        {
            // The cache is updated before RequestExecution, so the delayed run sees this state.
            UpdateInstallationStateCache(installationID, newState);
            _delayedExecution.RequestExecution();
        }

        private void UpdateInstallationStateCache(Guid installationID, ConnectionState newState)
        {
            // Only these five states are cached, although every state still requests a delayed
            // run. A later state for the same installation overwrites an earlier one. For example,
            // Established followed by Lost before the run leaves only Lost, which the switch below
            // ignores, so no alarms are loaded.
            if (newState == ConnectionState.ConnectionClosed
                || newState == ConnectionState.ConnectionEstablished
                || newState == ConnectionState.ConnectionLost
                || newState == ConnectionState.InstallationAdded
                || newState == ConnectionState.InstallationRemoved)
            {
                lock (_installationStateCacheLock)
                {
                    _installationStateCache[installationID] = newState;
                }
            }
        }

        private void DelayedConnectionStateChanged()
        {
            // When called off the dispatcher thread, the method re-posts itself, so Elements is
            // changed only on the UI thread.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(DelayedConnectionStateChanged));
                return;
            }
            lock (_installationStateCacheLock)
            {
                foreach (var pair in _installationStateCache)
                {
                    var installationID = pair.Key;
                    var newState = pair.Value;

                    Log.Info("DelayedConnectionStateChanged", $"{installationID}: {newState}");
                    // ConnectionLost and InstallationAdded entries are only logged here;
                    // Established loads the installation's alarms, and Closed or Removed drops its
                    // entries.
                    switch (newState)
                    {
                        case ConnectionState.ConnectionEstablished:
                            AddInstallation(installationID);
                            break;
                        case ConnectionState.ConnectionClosed:
                        case ConnectionState.InstallationRemoved:
                            RemoveInstallation(installationID);
                            break;
                    }
                }
                // Clearing inside the same lock means no state cached by another thread is lost
                // between the loop and the clear.
                _installationStateCache.Clear();
            }
            // A copy is taken because UpdateAll runs on a background task while the dispatcher may
            // add or remove entries in the meantime.
            var elementsSnapshot = Elements.ToList();
            Task.Factory.StartNew(() =>
            {
                foreach (var element in elementsSnapshot)
                {
                    element.UpdateAll();
                }
            });
        }

        private void InstallationAdded(Guid installationID)
        {
            AddInstallation(installationID);
        }

        private void InstallationDisconnected(Guid installationID)
        {
            RemoveInstallation(installationID);
        }

        private void InstallationReconnected(Guid installationID)
        {
            AddInstallation(installationID);
        }

        private void InstallationRemoved(Guid installationID)
        {
            RemoveInstallation(installationID);
        }

        private void AddInstallation(Guid installationID)
        {
            // The load runs on a thread-pool task so the dispatcher is not blocked; the
            // continuation receives the task whether it succeeded or failed.
            var task = new Task<MethodResult<List<TriggeredAlarm>>>(() => InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarmsForInstallation(installationID));
            task.ContinueWith(AddInstallationCallback);
            task.Start();
        }

        private void AddInstallationCallback(Task<MethodResult<List<TriggeredAlarm>>> task)
        {
            // The continuation may run on a pool thread, so it re-posts itself to the dispatcher
            // before touching Elements.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => AddInstallationCallback(task)));
                return;
            }
            // A failed load is logged and leaves the list unchanged.
            if (task.Exception != null)
            {
                Log.Info("AddInstallationCallback", "Exception while loading triggered alarms: " + task.Exception);
                return;
            }
            // A null result, or any code other than Error.OK, adds nothing.
            if (task.Result != null && task.Result.Result == Error.OK)
            {
                // Alarms already listed are skipped by installation and EventID, so adding an
                // installation twice does not duplicate entries.
                var existingAlarmIDs = new HashSet<Tuple<Guid, long>>();
                foreach (var element in Elements)
                {
                    existingAlarmIDs.Add(Tuple.Create(element.InstallationID, element.EventID));
                }
                foreach (var triggeredAlarm in task.Result.ReturnValue)
                {
                    if (!existingAlarmIDs.Contains(Tuple.Create(triggeredAlarm.InstallationID, triggeredAlarm.EventID)))
                    {
                        Elements.Add(new AlarmViewModel(triggeredAlarm));
                    }
                }
            }
        }

        private void RemoveInstallation(Guid installationID)
        {
            // The ToList copy lets matching entries be removed from Elements while iterating; each
            // removed entry is also disposed.
            var alarmsToRemove = Elements.ToList().FindAll(e => e.InstallationID.Equals(installationID));
            foreach (var alarmToRemove in alarmsToRemove)
            {
                Elements.Remove(alarmToRemove);
                alarmToRemove.Dispose();
            }
        }

        private void OnHeavyweightEvent(HeavyweightEvent evt)
        {
            // A lost connection reported as a heavyweight event takes the same cached, delayed
            // path as a ConnectionStateChanged notification.
            if (evt.Type == EventType.LostConnection)
            {
                ConnectionStateChanged(evt.InstallationID, ConnectionState.ConnectionLost);
            }
        }

        private void OnAlarmEvent(HeavyweightEvent evt)
        {
            // Alarm events are handled on the dispatcher thread and are re-posted from any other
            // thread.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => OnAlarmEvent(evt)));
                return;
            }
            // Only UnconfirmedAlarm adds an entry; the five other handled types all go to
            // RemoveAlarm, which may still keep the entry, and any other type is ignored.
            switch (evt.Type)
            {
                case EventType.UnconfirmedAlarm:
                    {
                        AddAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                        break;
                    }
                case EventType.AlarmConfirmed:
                    {
                        RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                        break;
                    }
                case EventType.AlarmRejected:
                    {
                        RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                        break;
                    }
                case EventType.TimeConfirmedAlarm:
                    {
                        RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                        break;
                    }
                case EventType.MultiFunctionAlarm:
                    {
                        RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                        break;
                    }
                case EventType.AlarmAcknowledged:
                    {
                        RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
                        break;
                    }
            }
        }

        private void AddAlarm(Guid installationID, long eventID, long alarmID)
        {

            // If no triggered alarm is returned, nothing is added and no sound plays.
            TriggeredAlarm triggeredAlarm = InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(installationID, eventID);

            if (triggeredAlarm != null)
            {
                // When StartOlderAlarmsFirst is set, the new alarm is appended at the bottom;
                // otherwise it goes to the top, so the newest is listed first.
                if (ConfigurationManager.Conf.StartOlderAlarmsFirst)
                {
                    Elements.Add(new AlarmViewModel(triggeredAlarm));
                }
                else
                {
                    Elements.Insert(0, new AlarmViewModel(triggeredAlarm));
                }

                if (triggeredAlarm.Alarm.SoundOnTrigger)
                {
                    InstallationManager.GetInstance().AlarmManager.PlayAlarmSound(triggeredAlarm.Alarm);
                }
            }
        }

        private void RemoveAlarm(Guid installationID, long eventID, long alarmID)
        {
            try
            {
                // An entry is matched by installation, alarm and event ID together;
                // CheckRemoveAlarm has already returned false if none matches.
                if (CheckRemoveAlarm(installationID, eventID, alarmID))
                {
                    var alarmsToRemove = Elements.ToList().Find(e => e.InstallationID.Equals(installationID) && e.AlarmID == alarmID && e.EventID == eventID);
                    var triggeredAlarm = alarmsToRemove.TriggeredAlarm;
                    if (triggeredAlarm != null)
                    {
                        // The sound is stopped for any alarm that could have started one, either
                        // on trigger or on activate.
                        if (triggeredAlarm.Alarm.SoundOnTrigger || triggeredAlarm.Alarm.SoundOnActivate)
                        {
                            InstallationManager.GetInstance().AlarmManager.StopAlarmSound();
                        }
                    }

                    Elements.Remove(alarmsToRemove);
                    alarmsToRemove.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any exception while removing is logged and not rethrown.
                Log.Info("RemoveAlarm", "Exception in Remove Alarm: " + ex);
            }
        }

        /// <summary>
        /// Checks whether an alarm must be removed from the list.
        /// </summary>
        private bool CheckRemoveAlarm(Guid installationID, long eventID, long alarmID)
        {
            var alarmViewModel = Elements.ToList().Find(e => e.InstallationID.Equals(installationID) && e.AlarmID == alarmID && e.EventID == eventID);
            if (alarmViewModel == null)
            {
                return false;
            }

            // With OnlyRemoveWhenEndedAndConfirmed set, both AlarmEnded and Processed are
            // required, so an ended but unprocessed alarm stays in the list.
            if (alarmViewModel.TriggeredAlarm.Alarm.OnlyRemoveWhenEndedAndConfirmed)
            {
                return alarmViewModel.TriggeredAlarm.AlarmEnded && alarmViewModel.TriggeredAlarm.Processed;
            }
            else
            {
                // Here && binds tighter than ||: an alarm leaves if it is processed, or if it has
                // both EndWithServer and IsLowPriorityAlarm even while unprocessed.
                return alarmViewModel.TriggeredAlarm.Alarm.EndWithServer && alarmViewModel.TriggeredAlarm.Alarm.IsLowPriorityAlarm
                    || alarmViewModel.TriggeredAlarm.Processed;
            }
        }

        internal void ConfirmAllAlarmsCommandHandler()
        {
            InstallationManager.GetInstance().AlarmManager.AllAlarmsConfirmed();
        }

        public void Dispose()
        {
            // Detaching from the InstallationManager singleton stops its events from reaching this
            // instance after disposal; the DelayedExecution is disposed before the timer it was
            // given.
            InstallationManager.GetInstance().ConnectionStateChanged -= ConnectionStateChanged;
            InstallationManager.GetInstance().AlarmManager.AlarmEvent -= OnAlarmEvent;
            InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEvent;
            _delayedExecution?.Dispose();
            _delayedExecutionTimer?.Dispose();
        }

        /// <summary>
        /// Guards _installationStateCache, which the connection handlers write and
        /// DelayedConnectionStateChanged reads and clears.
        /// </summary>
        private readonly Object _installationStateCacheLock = new Object();
        /// <summary>
        /// Holds only the latest pending state per installation until the next delayed run clears
        /// it.
        /// </summary>
        private Dictionary<Guid, ConnectionState> _installationStateCache = new Dictionary<Guid, ConnectionState>();
        private readonly DelayedExecution _delayedExecution;
        private readonly ThreadingTimerAdapter _delayedExecutionTimer;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AlarmListViewModel));
    }
}
