/*
 * Keeps a list of triggered-alarm view models in step with the installation manager's alarm
 * manager. The constructor subscribes to connection-state, alarm and heavyweight events. It then
 * fills the list in one of two ways: from one alarm given on the command line, or by loading every
 * installation's triggered alarms on background tasks. Connection changes are cached per
 * installation and applied in one delayed pass, which adds or drops whole installations and then
 * refreshes every row. Alarm events add or remove single rows, and each list change is first moved
 * onto the dispatcher thread. Dispose detaches the handlers and releases the rows and the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media.Watchdog;

namespace SolneDor.Controls.ViewModels
{
	public class AlarmListViewModel : AbstractListViewModel<AlarmViewModel>, IDisposable
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AlarmListViewModel));
		/// <summary>
		/// Coalesces bursts of ConnectionStateChanged calls into one DelayedConnectionStateChanged
		/// run, using delay 2000 and maxDelay 100000 on its own timer.
		/// </summary>
		private readonly DelayedExecution _delayedExecution;
		private readonly ThreadingTimerAdapter _delayedExecutionTimer;

		public ColumnInfosViewModel ColumnInfos { get; set; }

		public ICommand ConfirmAllAlarmsCommand { get; protected set; }

		/// <summary>
		/// Holds the latest relevant state per installation since the last delayed pass. It is
		/// written from event threads and drained on the dispatcher thread, so every access takes
		/// this lock.
		/// </summary>
		private readonly object _installationStateCacheLock = new object();
		private readonly Dictionary<Guid, ConnectionState> _installationStateCache = new Dictionary<Guid, ConnectionState>();

		public AlarmListViewModel()
		{
			ColumnInfos = new ColumnInfosViewModel()
			{
				ColumnInfo01 = { Header = TextResources.Resource1.AlarmPriority },
				ColumnInfo02 = { Header = TextResources.Resource1.AlarmName },
				ColumnInfo03 = { Header = TextResources.Resource1.AlarmState },
				ColumnInfo04 = { Header = TextResources.Resource1.AlarmTime },
				ColumnInfo05 = { Header = TextResources.Resource1.AlarmDescription },
				ColumnInfo06 = { Header = TextResources.Resource1.AlarmColor }
			};

			_delayedExecutionTimer = new ThreadingTimerAdapter();
			_delayedExecution = new DelayedExecution(DelayedConnectionStateChanged,
				delay: 2000, maxDelay: 100000, timer: _delayedExecutionTimer, timeService: new DefaultTimeService());

#pragma warning disable CS0618 // Typ oder Element ist veraltet
			// The handlers are attached before any loading starts, so events raised while the
			// initial load runs are already handled; Dispose detaches the same three.
			InstallationManager.GetInstance().ConnectionStateChanged += ConnectionStateChanged;
#pragma warning restore CS0618 // Typ oder Element ist veraltet
			InstallationManager.GetInstance().InitAlarmManager();
			InstallationManager.GetInstance().AlarmManager.AlarmEvent += OnAlarmEvent;
#pragma warning disable CS0618 // Typ oder Element ist veraltet
			InstallationManager.GetInstance().HeavyweightEventReceived += OnHeavyweightEvent;
#pragma warning restore CS0618 // Typ oder Element ist veraltet

			// With an alarm ID above zero on the command line, only that alarm is loaded and
			// started on the first installation ID, and no installation's alarm list is loaded
			// here.
			if (CommandLineArguments.Current.AlarmID > 0L)
			{
				var installation = InstallationManager.GetInstance().GetInstallationIDs()[0];
				InstallationManager.GetInstance().AlarmManager.LoadAndStartAlarm(installation, CommandLineArguments.Current.AlarmID);
			}
			else
			{
				foreach (var installationId in InstallationManager.GetInstance().GetInstallationIDs())
				{
					AddInstallation(installationId);
				}
			}

			ConfirmAllAlarmsCommand = new RelayCommand(param => ConfirmAllAlarmsCommandHandler());
		}

		public void OnColumnOrderChanged(string[] headerList)
		{
			ColumnInfos.OnColumnOrderChanged(headerList);
		}

		/// <summary>
		/// Restores six column widths and orders from the configuration; the array passes 50 for
		/// the priority column and 200 for each other column.
		/// </summary>
		public void Init(Configuration conf)
		{
			ColumnInfos.InitColumnWidth(6, conf.AlarmListColumnWidths, new[] { 50, 200, 200, 200, 200, 200 });
			ColumnInfos.InitOrders(6, conf.AlarmListColumnOrders);
		}

		public void Dispose()
		{
#pragma warning disable CS0618 // Typ oder Element ist veraltet
			InstallationManager.GetInstance().ConnectionStateChanged -= ConnectionStateChanged;
#pragma warning restore CS0618 // Typ oder Element ist veraltet
			InstallationManager.GetInstance().AlarmManager.AlarmEvent -= OnAlarmEvent;
#pragma warning disable CS0618 // Typ oder Element ist veraltet
			InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEvent;
#pragma warning restore CS0618 // Typ oder Element ist veraltet
			Elements.ForEach(alarmViewModel =>
			{
				alarmViewModel.Dispose();
			});
			Elements.Clear();
			_delayedExecution.Dispose();
			_delayedExecutionTimer.Dispose();
		}

		public void UpdateConfiguration(Configuration conf)
		{
			conf.AlarmListColumnWidths = ColumnInfos.GetWidths();
			conf.AlarmListColumnOrders = ColumnInfos.GetColumnOrders();
		}

		private void ConnectionStateChanged(Guid installationID, ConnectionState newState)
		{
			UpdateInstallationStateCache(installationID, newState);
			_delayedExecution.RequestExecution();
		}

		/// <summary>
		/// Only Connected, Halted, CleaningUp, ConnectingFailed and NotReady are cached, although
		/// the caller requests a delayed run for any state. A newer state overwrites an older one,
		/// so Connected followed by NotReady within one delay window applies only the removal.
		/// </summary>
		private void UpdateInstallationStateCache(Guid installationID, ConnectionState newState)
		{
			if (newState == ConnectionState.Connected || newState == ConnectionState.Halted || newState == ConnectionState.CleaningUp ||
					newState == ConnectionState.ConnectingFailed || newState == ConnectionState.NotReady)
			{
				lock (_installationStateCacheLock)
				{
					_installationStateCache[installationID] = newState;
				}
			}
		}

		/// <summary>
		/// Runs from the delayed-execution timer and re-queues itself on the dispatcher when called
		/// off that thread.
		/// </summary>
		private void DelayedConnectionStateChanged()
		{
			if (Dispatcher != null && !Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action(DelayedConnectionStateChanged));
				return;
			}

			lock (_installationStateCacheLock)
			{
				foreach (var cacheItem in _installationStateCache)
				{
					var installationID = cacheItem.Key;
					var installationState = cacheItem.Value;

					Log.Info("DelayedConnectionStateChanged", $"{installationID}: {installationState}");

					// Connected reloads that installation's alarms, and ConnectingFailed or
					// NotReady drops its rows; Halted and CleaningUp are cached but change nothing
					// here.
					switch (installationState)
					{
						case ConnectionState.Connected:
							AddInstallation(installationID);
							break;
						case ConnectionState.ConnectingFailed:
						case ConnectionState.NotReady:
							RemoveInstallation(installationID);
							break;
						default:
							break;
					}
				}
				_installationStateCache.Clear();
			}

			// Since insertion and deletion could yield unordered lists, run updates on all elements
			foreach (AlarmViewModel alarmVM in Elements.ToList())
			{
				alarmVM.UpdateAll();
			}
		}

		/// <summary>
		/// The continuation runs whether the load succeeded or faulted; AddInstallationCallback
		/// tells the two apart on the dispatcher thread.
		/// </summary>
		private void AddInstallation(Guid installationID)
		{
			var loadTask = new Task<MethodResult<System.Collections.Generic.List<TriggeredAlarm>>>(() =>
			{
				return InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarmsForInstallation(installationID);
			});
			loadTask.ContinueWith(AddInstallationCallback);
			loadTask.Start();
		}

		private void AddInstallationCallback(Task<MethodResult<System.Collections.Generic.List<TriggeredAlarm>>> task)
		{
			if (Dispatcher != null && !Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action(() => AddInstallationCallback(task)));
				return;
			}

			// A failed load is logged and dropped.
			if (task.Exception != null)
			{
				Log.Info("AddInstallationCallback", "Exception while loading triggered alarms: " + task.Exception);
				return;
			}
			// Rows are added only when the load returned a result whose code is Error.OK; any
			// other code is dropped without logging.
			if (task.Result != null && task.Result.Result == SolneDor.Base.Error.OK)
			{
				// Alarms already in the list are skipped by installation and EventID, so
				// reconnecting does not add duplicates.
				var eventIdToViewModel = new Dictionary<Tuple<Guid, long>, AlarmViewModel>();
				foreach (AlarmViewModel alarmVM in Elements)
				{
					eventIdToViewModel[Tuple.Create(alarmVM.InstallationID, alarmVM.EventID)] = alarmVM;
				}
				foreach (var alarmVM in task.Result.ReturnValue)
				{
					if (!eventIdToViewModel.ContainsKey(Tuple.Create(alarmVM.InstallationID, alarmVM.EventID)))
					{
						Elements.Add(new AlarmViewModel(alarmVM));
					}
				}
			}
		}

		/// <summary>
		/// FindAll's result is copied with ToList before the loop, so removing rows cannot disturb
		/// the iteration; each removed row is also disposed.
		/// </summary>
		private void RemoveInstallation(Guid installationID)
		{
			foreach (var alarmVM in Elements.FindAll(e => e.InstallationID.Equals(installationID)).ToList())
			{
				Elements.Remove(alarmVM);
				alarmVM.Dispose();
			}
		}

		private void OnHeavyweightEvent(HeavyweightEvent evt)
		{
			switch (evt.Type)
			{
				// Sends the disconnect through the connection-state path as CleaningUp. That
				// replaces any pending cached state for the installation and triggers the delayed
				// pass, which refreshes every row.
				case CoreNotificationEventType.InstallationDisconnected:
					// This is a workaround for alarm count problems if not clean disconnect from server.
					ConnectionStateChanged(evt.InstallationID, ConnectionState.CleaningUp);
					break;
				default:
					break;
			}
		}

		private void OnAlarmEvent(HeavyweightEvent evt)
		{
			if (Dispatcher != null && !Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					OnAlarmEvent(evt);
				}));
				return;
			}

			// AlarmStart adds one row; the five other listed types only try to remove one, and
			// CheckRemoveAlarm decides whether it actually goes.
			switch (evt.Type)
			{
				case AlarmEventType.AlarmStart:
					AddAlarm(evt.InstallationID, evt.EventID);
					break;
				case AlarmEventType.AlarmRemoved:
				case AlarmEventType.AlarmEnded:
				case AlarmEventType.AlarmConfirmed:
				case AlarmEventType.AlarmRecordingStarted:
				case AlarmEventType.AlarmRecordingFinished:
					// The event's SourceID is passed as the alarm ID that rows are matched on.
					RemoveAlarm(evt.InstallationID, evt.EventID, evt.SourceID);
					break;
				default:
					break;
			}
		}

		private void AddAlarm(Guid installationID, long eventID)
		{
			var alarm = InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(installationID, eventID);

			if (alarm == null)
			{
				return;
			}

			// With StartOlderAlarmsFirst set, new alarms are appended at the end; otherwise they
			// are inserted at the top, so the newest is first.
			if (Base.Configuration.ConfigurationManager.Conf.StartOlderAlarmsFirst)
			{
				Elements.Add(new AlarmViewModel(alarm));
			}
			else
			{
				Elements.Insert(0, new AlarmViewModel(alarm));
			}

			if (alarm.Alarm.SoundOnTrigger)
			{
				InstallationManager.GetInstance().AlarmManager.PlayAlarmSound(alarm.Alarm);
			}
		}

		private void RemoveAlarm(Guid installationID, long eventID, long alarmID)
		{
			// Any exception is logged and swallowed; if it occurs before Elements.Remove, the row
			// stays in the list.
			try
			{
				if (CheckRemoveAlarm(installationID, eventID, alarmID))
				{
					var alarmVM = Elements.Find(
						e => e.InstallationID.Equals(installationID) && e.AlarmID == alarmID && e.EventID == eventID);

					var alarm = alarmVM.TriggeredAlarm;

					if (alarm != null)
					{
						var sound = alarm.Alarm;
						if (sound.SoundOnTrigger || sound.SoundOnActivate)
						{
							InstallationManager.GetInstance().AlarmManager.StopAlarmSound();
						}
					}
					Elements.Remove(alarmVM);
					alarmVM.Dispose();
				}
			}
			catch (Exception e)
			{
				Log.Info("RemoveAlarm", "Exception in Remove Alarm: " + e);
			}
		}

		/// <summary>
		/// Returns false when no row matches the installation, alarm and event IDs. Alarms flagged
		/// OnlyRemoveWhenEndedAndConfirmed need both AlarmEnded and Processed, so an ended but
		/// unprocessed one stays. Any other alarm goes once Processed, or at once if it is a
		/// low-priority EndWithServer alarm.
		/// </summary>
		internal bool CheckRemoveAlarm(Guid installationID, long eventID, long alarmID)
		{
			var elementsFound =
				Elements.Find(e => e.InstallationID.Equals(installationID) && (e.AlarmID == alarmID) && (e.EventID == eventID));

			if (elementsFound == null)
			{
				return false;
			}

			if (elementsFound.TriggeredAlarm.Alarm.OnlyRemoveWhenEndedAndConfirmed)
			{
				return elementsFound.TriggeredAlarm.AlarmEnded && elementsFound.TriggeredAlarm.Processed;
			}

			return (elementsFound.TriggeredAlarm.Alarm.EndWithServer &&
					elementsFound.TriggeredAlarm.Alarm.IsLowPriorityAlarm) || elementsFound.TriggeredAlarm.Processed;
		}

		/// <summary>
		/// Removes no rows itself; rows leave this list only through OnAlarmEvent, the
		/// connection-state pass or Dispose.
		/// </summary>
		internal void ConfirmAllAlarmsCommandHandler()
		{
			InstallationManager.GetInstance().AlarmManager.AllAlarmsConfirmed();
		}
	}
}
