/*
 * Maintains a searchable list of archived alarms. The query command opens a dialog, and confirming
 * it clears the list and starts a background search. GetFilteredAlarms runs an event query and an
 * alarm query in parallel. Each of these fans out to every installation. ParseAlarms then merges
 * the returned events into alarms keyed by event ID. The continuation moves back to the UI thread,
 * fills and sorts the list, or shows an error. Init and UpdateConfiguration read and write the
 * three column widths.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Base.Statistics;
using EventAgent = SolneDor.BusinessLogic.IEventAgent;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ArchiveMode;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;


namespace SolneDor.Controls
{
	public class ArchiveAlarmControlViewModel : ObservableObject
	{
		public delegate void OnSelectedItemChangedHandler(TriggeredAlarm alarm);

		private AlarmViewModel _selectedAlarmItem;

		/// <summary>
		/// Replaced every time the dialog opens. BeginGetFilteredAlarms reads its filter values, so
		/// it must be set before a search starts.
		/// </summary>
		private ArchiveAlarmQueryDialogViewModel _queryDialogViewModel;

		private AlarmViewModelComparer Comparer { get; }

		public ColumnInfosViewModel ColumnInfos { get; set; }

		public ICommand NewQueryCommand { get; private set; }

		public AlarmViewModel SelectedAlarmItem
		{
			get
			{
				return _selectedAlarmItem;
			}
			set
			{
				// Set returns true only when the value actually changes, so picking the already
				// selected item raises no event.
				if(Set(ref _selectedAlarmItem, value, "SelectedAlarmItem"))
				{
					OnSelectedItemChanged(value);
				}
				
			}
		}

		public ObservableCollection<AlarmViewModel> AlarmsBinding { get; private set; }

		public string Caption => Resource1.ArchiveAlarmControl_Caption;

		public bool IsOfflineMode { get; }

		public bool IsOnlineMode => !IsOfflineMode;

		public ArchiveAlarmControlViewModel(bool offlineMode)
		{
			StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel alarm");
			AlarmsBinding = new ObservableCollection<AlarmViewModel>();
			NewQueryCommand = new RelayCommand(param =>
			{
				ShowQueryDialog();
			});
			Comparer = new AlarmViewModelComparer();
			ColumnInfos = new ColumnInfosViewModel();
			ColumnInfos.ColumnInfo01.Header = Resource1.AlarmPriority;
			ColumnInfos.ColumnInfo02.Header = Resource1.AlarmName;
			ColumnInfos.ColumnInfo03.Header = Resource1.AlarmTime;
			IsOfflineMode = offlineMode;
			StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel alarm");
		}

		public void Init(Configuration conf)
		{
			// The count 3 matches the three headers set in the constructor, and the array gives
			// one default width per column in that same order.
			ColumnInfos.InitColumnWidth(3, conf.AlarmSearchResultListColumnWidths, new int[] { 100, 50, 130 });
		}

		public void UpdateConfiguration(Configuration conf)
		{
			conf.AlarmSearchResultListColumnWidths = ColumnInfos.GetWidths();
		}

		private void ShowQueryDialog()
		{
			_queryDialogViewModel = new ArchiveAlarmQueryDialogViewModel();
			ApplyConfig();
			var dialog = new ArchiveAlarmQueryDialog { DataContext = _queryDialogViewModel };

			// ShowDialog returns a nullable bool, and only true starts a search, so cancelling
			// leaves the current list untouched. The dialog settings are saved in either case.
			if(dialog.ShowDialog() == true)
			{
				BeginGetFilteredAlarms();
			}
			UpdateConfig();
		}

		public void Sort(AlarmViewModelComparerMode mode)
		{
			// Choosing the active mode again flips the direction, while a new mode always starts
			// descending. For example, sorting by time twice gives descending and then ascending.
			if(Comparer.Mode == mode)
			{
				Comparer.Ascending = !Comparer.Ascending;
			}
			else
			{
				Comparer.Ascending = false;
				Comparer.Mode = mode;
			}
			AlarmsBinding.Sort(Comparer.Compare);
		}

		private void BeginGetFilteredAlarms()
		{
			DelegateUtils.SetWaitCursor();
			// The old view models are disposed before the collection is cleared, so none are left
			// undisposed once their references are gone.
			foreach(AlarmViewModel viewModel in AlarmsBinding)
			{
				viewModel.Dispose();
			}
			AlarmsBinding.Clear();

			// The dialog values are copied into locals on the UI thread, so the background work
			// does not read the dialog view model later.
			long filterFrom = _queryDialogViewModel.FromAsLong;
			long filterTo = _queryDialogViewModel.ToAsLong;

			List<LightweightEntity> videoSourceIDs = _queryDialogViewModel.SelectedVideoSourceEntities;
			List<LightweightEntity> alarmScenarioIDs = _queryDialogViewModel.SelectedAlarmScenarioEntities;

			List<long> classificationIds = _queryDialogViewModel.SelectedAlarmClassifications;
			int maxCount = ConfigurationManager.Conf.MaxAlarmsInArchive;
			// The trigger text filters only when additional info is selected, and an empty string
			// is passed otherwise.
			string alarmTriggerText = _queryDialogViewModel.IsAdditionalInfoSelected ? _queryDialogViewModel.AdditionalInfo : string.Empty;
			string userComment = _queryDialogViewModel.UserComment;

			// The task is created cold, its continuation is attached before Start, and the
			// continuation runs off the UI thread, which is why the callback marshals itself.
			Task<MethodResult<List<TriggeredAlarm>>> task = new Task<MethodResult<List<TriggeredAlarm>>>(() => GetFilteredAlarms(filterFrom, filterTo, videoSourceIDs, alarmScenarioIDs, maxCount, userComment, alarmTriggerText, classificationIds));
			task.ContinueWith(GetFilteredAlarmsCallback);
			task.Start();
		}

		/// <summary>Returns a list of all those triggered alarms in the time frame from filterFrom to filterTo which match all the described filters</summary>
		private MethodResult<List<TriggeredAlarm>> GetFilteredAlarms(long filterFrom, long filterTo, List<LightweightEntity> videoSourceIDs, List<LightweightEntity> alarmScenarioIDs, int maxCount, string userComment, string alarmTriggerText, List<long> classificationIds)
		{
			List<Task<MethodResult<List<HeavyweightEvent>>>> tasks = new List<Task<MethodResult<List<HeavyweightEvent>>>>();
			List<EventType> types = new List<EventType>
				{
					EventType.SC_ALARM_MANUAL_START_RECORDING,
				};

			// Without a user comment, plain alarm recordings are also searched. Each video
			// source's first child that is a CORE_ENCODER_MONITOR subtype is appended to the same
			// source list, so recordings on those monitors match too.
			if(string.IsNullOrEmpty(userComment))
			{
				types.Add(EventType.SC_ALARM_RECORDING);

				List<LightweightEntity> monitors = new List<LightweightEntity>();
				foreach(LightweightEntity videoSource in videoSourceIDs)
				{
					LightweightEntity monitor = videoSource.GetLogicalChildren().Find(child => child.IsEqualOrSubtypeOf(EntityType.CORE_ENCODER_MONITOR));
					if(monitor != null)
					{
						monitors.Add(monitor);
					}
				}
				videoSourceIDs.AddRange(monitors);
			}
			// Both queries run concurrently. The event query passes an empty classification list
			// and uses the user comment as its search string, while the alarm query filters by
			// scenarios and classifications.
			tasks.Add(Task.Factory.StartNew(() => GetEvents(filterFrom, filterTo, types, videoSourceIDs, new List<long>(), userComment, maxCount)));
			tasks.Add(Task.Factory.StartNew(() => GetAlarms(filterFrom, filterTo, alarmScenarioIDs, classificationIds, alarmTriggerText, maxCount)));
			Task.WaitAll(tasks.ToArray());

			// The result starts as OK, and each failed query overwrites it, so the last failure
			// wins. Events from successful queries are still parsed, but the callback shows alarms
			// only when the result is OK.
			MethodResult<List<TriggeredAlarm>> result = new MethodResult<List<TriggeredAlarm>>(Error.OK);
			List<HeavyweightEvent> events = new List<HeavyweightEvent>();
			foreach(Task<MethodResult<List<HeavyweightEvent>>> task in tasks)
			{
				if(task.Result.Result == Error.OK)
				{
					events.AddRange(task.Result.ReturnValue);
				}
				else
				{
					result.Result = task.Result.Result;
				}
			}
			result.ReturnValue = ParseAlarms(events);
			return result;
		} // GetFilteredAlarms

		private void GetFilteredAlarmsCallback(Task<MethodResult<List<TriggeredAlarm>>> task)
		{
			// The continuation arrives on a pool thread, so the method re-invokes itself on the UI
			// thread and returns. The second pass does the actual work.
			if(!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(new Action<Task<MethodResult<List<TriggeredAlarm>>>>(GetFilteredAlarmsCallback), task);
				return;
			}
			DelegateUtils.ResetWaitCursor();

			// A faulted task is reported only by the exception's type name. Reading Result would
			// rethrow here, so this check must come first.
			if(task.Exception != null)
			{
				VmsDialogs.ShowError(Resource1.ErrorException, task.Exception.GetType().Name, null);
				return;
			}

			if(task.Result.Result == Error.OK)
			{
				foreach(TriggeredAlarm alarm in task.Result.ReturnValue)
				{
					AlarmsBinding.Add(new AlarmViewModel(alarm));
				}
				AlarmsBinding.Sort(Comparer.Compare);
			}
			else if(task.Result.Result.Code == ErrorCode.CoreLimitExceed)
			{
				string message = Resource1.ArchiveAlarmControl_ErrorTooManyAlarms_Msg;
				string description = string.Format(Resource1.ArchiveAlarmControl_ErrorTooManyAlarms_Dsc, ConfigurationManager.Conf.MaxAlarmsInArchive);
				VmsDialogs.ShowInfo(message, description);
			}
			else
			{
				VmsDialogs.ShowError(Resource1.ErrorMessage_Default, "", task.Result.Result);
			}
		} // GetFilteredAlarmsCallback

		private MethodResult<List<HeavyweightEvent>> GetEvents(long start, long stop, List<EventType> eventTypes, List<LightweightEntity> sources, List<long> classificationIds, string searchString, int maxEventCount)
		{
			List<Task<MethodResult<List<HeavyweightEvent>>>> tasks = new List<Task<MethodResult<List<HeavyweightEvent>>>>();
			// One query is made per installation. An installation is skipped only when it has no
			// matching sources and no classifications are given, so with classifications every
			// installation is queried, even with an empty source array.
			foreach(Guid installationID in InstallationManager.GetInstance().GetInstallationIDs())
			{
				List<long> sourceIDsForInstallation = sources.FindAll(e => installationID.Equals(e.InstallationID)).ConvertAll(e => e.ID);
				if(sourceIDsForInstallation.Count == 0 && classificationIds.Count == 0) continue;
				EventAgent evtAgent = InstallationManager.GetInstance().GetInstallation(installationID).EventAgent;
				tasks.Add(Task.Factory.StartNew(() => evtAgent.GetEvents(null, eventTypes.ToArray(), sourceIDsForInstallation.ToArray(), null, classificationIds.ToArray(), searchString, start, stop, maxEventCount)));
			}
			Task.WaitAll(tasks.ToArray());

			// Results from all installations are concatenated. A failing installation's error
			// replaces the result code, and the last failure wins, while successful results are
			// kept.
			MethodResult<List<HeavyweightEvent>> res = new MethodResult<List<HeavyweightEvent>>(new List<HeavyweightEvent>());
			foreach(Task<MethodResult<List<HeavyweightEvent>>> task in tasks)
			{
				MethodResult<List<HeavyweightEvent>> result = task.Result;
				if(result.Result == Error.OK)
				{
					res.ReturnValue.AddRange(result.ReturnValue);
				}
				else
				{
					res.Result = result.Result;
				}
			}
			return res;
		}

		private MethodResult<List<HeavyweightEvent>> GetAlarms(long start, long stop, List<LightweightEntity> alarmscenarios, List<long> classificationIds, string alarmTriggerText, int maxAlarmCount)
		{
			List<EventType> eventTypes = new List<EventType>();
			// Confirmations are fetched with the triggers so ParseAlarms can mark matching alarms
			// as processed.
			eventTypes.Add(EventType.SC_ALARM_TRIGGERED);
			eventTypes.Add(EventType.SC_ALARM_CONFIRMED);
			return GetEvents(start, stop, eventTypes, alarmscenarios, classificationIds, alarmTriggerText, maxAlarmCount);
		}

		private List<TriggeredAlarm> ParseAlarms(List<HeavyweightEvent> events)
		{
			Dictionary<long, DefaultTriggeredAlarm> list = new Dictionary<long, DefaultTriggeredAlarm>();
			// The order matters. Triggered alarms are entered first, keyed by EventID. A
			// confirmation only marks an existing entry as processed. A manual start always
			// overwrites its key. A plain recording is added only if it started recording and its
			// EventID is not already present. For example, a trigger and a started recording that
			// share ID 7 yield a single alarm entry.
			Predicate<HeavyweightEvent> filterAlarmTriggered = args => args.Type == EventType.SC_ALARM_TRIGGERED;
			Predicate<HeavyweightEvent> filterAlarmConfirmed = args => args.Type == EventType.SC_ALARM_CONFIRMED;
			Predicate<HeavyweightEvent> filterManualUserRecording = args => args.Type == EventType.SC_ALARM_MANUAL_START_RECORDING || args.Type == EventType.SC_ALARM_RECORDING;
			InstallationManager installationManager = InstallationManager.GetInstance();
			foreach(HeavyweightEvent argsUnknown in events.FindAll(filterAlarmTriggered))
			{
				AlarmTriggered args = (AlarmTriggered)argsUnknown;
				// The scenario is looked up through the installation that raised the event,
				// matched by its source ID.
				AlarmAgent alarmAgent = installationManager.GetInstallation(args.InstallationID).AlarmAgent;
				TriggeredAlarm alarm = new TriggeredAlarmImpl(args, alarmAgent.GetAlarmScenario(args.SourceID));
				list[args.EventID] = (DefaultTriggeredAlarm)alarm;
			}

			foreach(HeavyweightEvent e in events.FindAll(filterAlarmConfirmed))
			{
				AlarmConfirmed args = (AlarmConfirmed)e;
				if(list.ContainsKey(args.EventID))
				{
					list[args.EventID].Processed = true;
				}
			}

			foreach(HeavyweightEvent e in events.FindAll(filterManualUserRecording))
			{
				if(e.Type == EventType.SC_ALARM_MANUAL_START_RECORDING)
				{
					list[e.EventID] = new ManualAlarmRecording(e);
				}
				else if(e.Type == EventType.SC_ALARM_RECORDING)
				{
					ClientAlarmRecording alarmRec = (ClientAlarmRecording)e;
					if(alarmRec.StartedRecording && !list.ContainsKey(e.EventID))
					{
						list[e.EventID] = new ManualAlarmRecording(e);
					}
				}
			}

			// The order follows the dictionary, and sorting is left to the callback.
			return new List<DefaultTriggeredAlarm>(list.Values).ConvertAll<TriggeredAlarm>(alarm => alarm);
		} // ParseAlarms

		private void ApplyConfig()
		{
			_queryDialogViewModel.ApplyConfig();
		}

		private void UpdateConfig()
		{
			_queryDialogViewModel.UpdateConfig();
		}

		private void OnSelectedItemChanged(AlarmViewModel item)
		{
			// A cleared selection (null) raises nothing, so handlers always receive a real alarm.
			if(OnSelectedItemChangedEvent != null && item != null)
			{
				OnSelectedItemChangedEvent(item.TriggeredAlarm);
			}
		}

		public event OnSelectedItemChangedHandler OnSelectedItemChangedEvent;

	}
}
