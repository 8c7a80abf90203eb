/*
 * Keeps a UI-bound list of system notification events from the last 24 hours for all connected
 * installations. On construction it loads per-user hidden event records from an XML file, starts a
 * timer that prunes expired events, subscribes to live events and connection changes, and fetches
 * history for each known installation. Fetched history is filtered against the current user's
 * hidden events, replaces that installation's entries and is sorted newest first, while live
 * events go straight to the top. Removing events by command records them as hidden and saves the
 * file, so they stay out of later fetches. Handlers marshal onto the UI thread through
 * DelegateUtils before they touch Elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.Sound;
using SolneDor.Controls.ViewModels.Events;
using SolneDor.TextResources;
using Timer = System.Timers.Timer;

namespace SolneDor.Controls.ViewModels.SurveillanceMode
{
	public class SystemEventListViewModel : AbstractListViewModel<SystemEventViewModel>, IDisposable
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SystemEventListViewModel));

		private const double REMOVAL_TIMER_INTERVAL = 300000.0; // remove old items every 5minutes

		/// <summary>
		/// One 24-hour window serves both as the history fetch range and as the pruning cutoff.
		/// </summary>
		private readonly TimeSpan _timeSpanToShow = new TimeSpan(24, 0, 0);

		private bool _isEveryItemSelected;
		/// <summary>
		/// Stays an empty set when the file is missing or cannot be deserialized.
		/// </summary>
		private HiddenSystemEvents _hiddenSystemEvents = new HiddenSystemEvents();

		private readonly SystemEventHandler _systemEventHandler;
		private readonly Timer _timerForOldItems;
		private readonly string _pathToHiddenSystemEventsConfigFile;
		private readonly INotificationSoundPlayer _notificationSoundPlayer;

		/// <summary>
		/// Copies the select-all state into the toast message view model, so both views agree.
		/// </summary>
		private void OnIsEveryItemSelectedChanged(bool newValue)
		{
			if (newValue)
			{
				SelectAll();
				ApplicationViewModel.ViewModel.SystemMessagesToastMessageViewModel.IsEveryItemSelected = true;
			}
			else
			{
				DeselectAll();
				ApplicationViewModel.ViewModel.SystemMessagesToastMessageViewModel.IsEveryItemSelected = false;
			}
		}

		/// <summary>
		/// The path must be set before LoadHiddenEvents, which reads it. _systemEventHandler must
		/// be assigned before the OnInstallationAdded loop, because the fetch tasks call it.
		/// </summary>
		public SystemEventListViewModel(SystemEventHandler systemEventHandler, INotificationSoundPlayer notificationSoundPlayer)
		{
			_pathToHiddenSystemEventsConfigFile = ConfigurationManager.GetDefaultFolderName() + "\\client.hiddensystemevents.xml";
			LoadHiddenEvents();

			_timerForOldItems = new Timer { Interval = REMOVAL_TIMER_INTERVAL };
			_timerForOldItems.Elapsed += TimerForOldItems_Elapsed;
			_timerForOldItems.Start();

			_systemEventHandler = systemEventHandler;
			_systemEventHandler.SystemEvent += OnSystemEvent;
			_notificationSoundPlayer = notificationSoundPlayer;

			InstallationManager.GetInstance().ConnectionStateChanged += OnConnectionStateChanged;
			// Installations already known now are fetched here, and ones that connect later arrive
			// through OnConnectionStateChanged.
			foreach (var installationId in InstallationManager.GetInstance().GetInstallationIDs())
			{
				OnInstallationAdded(installationId);
			}

			InitCommands();
		}

		private void InitCommands()
		{
			RemoveAllCommand = new RelayCommand((param) =>
			{
				RemoveAllCommandHandler();
			});
		}

		internal static string GetEventSourceName(Logging evt)
		{
			return GetEventSourceName(evt.InstallationID, evt.GetDownwardCompatibleSourceID());
		}

		/// <summary>
		/// An unresolved entity becomes "Unknown (sourceID)". An MDB status entity gets its
		/// localized name plus the MDB name, without installation formatting. Any other entity gets
		/// its localized name formatted with the installation.
		/// </summary>
		internal static string GetEventSourceName(Guid installationID, long sourceID)
		{
			var finalSourceName = (string)null;
			LightweightEntity sourceEntity = InstallationManager.GetLightweightEntity(installationID, sourceID);
			if (null == sourceEntity)
			{
				finalSourceName = InstallationManager.FormatNameWithInstallation(installationID, string.Format("{0} ({1})", Resource1.Unknown, sourceID));
			}
			else
			{
				finalSourceName = sourceEntity.IsEqualOrSubtypeOf(EntityType.StreamInformationRecorderMdbStatus)
					? sourceEntity.LocalizedName + " (" + EventViewModelHelper.GetEventSourceNameForMDB(sourceEntity) + ")"
					: InstallationManager.FormatNameWithInstallation(installationID, sourceEntity.LocalizedName);
			}

			return finalSourceName;
		}

		/// <summary>
		/// Marshals synchronously to the UI thread, then recomputes every item's source name.
		/// </summary>
		private void UpdateAllItems()
		{
			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(UpdateAllItems);
				return;
			}

			foreach (var systemEventViewModel in this.Elements)
			{
				systemEventViewModel.UpdateSourceDescription();
			}
		}

		/// <summary>
		/// Runs as a task continuation on a worker thread and re-enters itself on the UI thread
		/// before reading the result.
		/// </summary>
		private void GetEventsForInstallationCallback(Task<MethodResult<List<Logging>>> task)
		{
			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(new Action<Task<MethodResult<List<Logging>>>>(GetEventsForInstallationCallback), task);
				return;
			}

			var result = task.Result;

			if (result.Result != Error.OK)
			{
				// In the Client product a failed fetch is silent, and elsewhere an error dialog is
				// shown. Either way the current list stays untouched.
				if (ProductInfo.CurrentProduct != Product.Client)
				{
					VmsDialogs.ShowError(Resource1.System_Notifications_Init_Error_Message, Resource1.System_Notifications_Init_Error_Description,
						result.Result);
				}
				return;
			}

			var filteredResults = new List<Logging>();
			Guid systemNotificationInstallationID = Guid.Empty;
			IAuthorizationAgent authAgent = null;
			// The auth agent is looked up only when the installation changes from one event to the
			// next. An event whose installation has no auth agent is dropped.
			foreach (var evt in result.ReturnValue)
			{
				if (evt.InstallationID != systemNotificationInstallationID)
				{
					systemNotificationInstallationID = evt.InstallationID;
					authAgent = InstallationManager.GetInstance().GetInstallation(systemNotificationInstallationID).AuthAgent;
				}

				if (authAgent != null && !_hiddenSystemEvents.IsSystemEventHidden(systemNotificationInstallationID, authAgent.CurrentUserID, evt.EventID))
				{
					filteredResults.Add(evt);
				}
			}

			// Removes only the entries of the installations that were loaded before adding the
			// loaded events and sorting.
			var loadedInstallationIDs = new HashSet<Guid>(result.ReturnValue.Select(evt => evt.InstallationID));
			// ToList takes a snapshot first, because Elements is modified inside ForEach. An empty
			// result yields no IDs, so nothing is removed.
			Elements.Where(item => loadedInstallationIDs.Contains(item.InstallationID)).ToList().ForEach(item => Elements.Remove(item));
			// AddEvents inserts each event at index 0, which reverses their order, so SortElements
			// must follow to restore newest first.
			AddEvents(filteredResults);
			SortElements();
		}

		/// <summary>
		/// Live events skip the hidden-event filter and are inserted at the top, then a
		/// notification sound is requested for them.
		/// </summary>
		private void OnSystemEvent(Logging evt, EventNotificationDetail notificationDetail)
		{
			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(new Action<Logging, EventNotificationDetail>(OnSystemEvent), evt, notificationDetail);
				return;
			}
			AddEvent(evt);
			_notificationSoundPlayer?.PlayEventNotificationSound(evt, notificationDetail);
		}

		private void OnConnectionStateChanged(Guid installationGuid, ConnectionState connectionState)
		{
			if (!DelegateUtils.CheckAccess())
			{
				// Unlike the other handlers, this one posts asynchronously instead of blocking the
				// event source.
				DelegateUtils.BeginInvoke(() =>
				{
					OnConnectionStateChanged(installationGuid, connectionState);
				});
				return;
			}

			// Other connection states are ignored.
			switch (connectionState)
			{
				case ConnectionState.Connected:
				case ConnectionState.Reconnected:
					OnInstallationAdded(installationGuid);
					break;
				case ConnectionState.BackedUp:
				case ConnectionState.Disconnected:
					OnInstallationRemoved(installationGuid);
					break;
			}
		}

		private void OnInstallationRemoved(Guid installationGuid)
		{
			RemoveAll(item => item.InstallationID == installationGuid);
		}

		private void OnInstallationAdded(Guid installationGuid)
		{
			// when this is not the first connection the installation names must be updated so that all events have the same server identifier
			if (InstallationManager.GetInstance().GetInstallationIDs().Count > 1)
			{
				UpdateAllItems();
			}

			// The window is taken when the task is built. For example, at 10:00 it fetches from
			// 10:00 the previous day up to 10:00. The task is created unstarted, the callback is
			// attached, and then the task starts.
			var getEventsTask = new Task<MethodResult<List<Logging>>>(() => _systemEventHandler.GetEventsForInstallation(installationGuid, DateTime.Now - _timeSpanToShow, DateTime.Now));
			getEventsTask.ContinueWith(GetEventsForInstallationCallback);
			getEventsTask.Start();
		}

		/// <summary>
		/// A null or empty list does nothing.
		/// </summary>
		private void AddEvents(List<Logging> events)
		{
			if (events == null || events.Count == 0)
			{
				return;
			}

			foreach (var evt in events)
			{
				AddEvent(evt);
			}
		}

		private void AddEvent(Logging evt)
		{
			// Inserting at index 0 keeps a stream of live events newest first without sorting.
			Elements.Insert(0, new SystemEventViewModel(evt));
		}

		/// <summary>
		/// Off the UI thread it resets the timer interval, which restarts the running timer's
		/// countdown, and then posts itself asynchronously.
		/// </summary>
		private void RemoveAll(Predicate<SystemEventViewModel> match)
		{
			if (!DelegateUtils.CheckAccess())
			{
				_timerForOldItems.Interval = REMOVAL_TIMER_INTERVAL;
				DelegateUtils.BeginInvoke(new Action<Predicate<SystemEventViewModel>>(RemoveAll), match);
				return;
			}

			// The snapshot allows removal while iterating. Items removed here are not recorded as
			// hidden, unlike those in RemoveEventsFromList.
			Elements.Where(item => match(item)).ToList().ForEach(item =>
			{
				Elements.Remove(item);
				_notificationSoundPlayer?.StopEventNotificationSound(item.EventID);
			});
		}

		/// <summary>
		/// Raised on a timer thread, so RemoveAll takes its marshalling path. At 12:00, every item
		/// timed before 12:00 the previous day is removed.
		/// </summary>
		private void TimerForOldItems_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			var oldestTimeToShow = DateTime.Now - _timeSpanToShow;
			RemoveAll(item => item.Time < oldestTimeToShow);
		}

		#region Dispose

		/// <summary>
		/// Also disposes the system event handler passed to the constructor, so that handler cannot
		/// be used after this call.
		/// </summary>
		public void Dispose()
		{
			_timerForOldItems.Stop();
			_timerForOldItems.Dispose();

			_systemEventHandler.SystemEvent -= OnSystemEvent;
			_systemEventHandler.Dispose();

			InstallationManager.GetInstance().ConnectionStateChanged -= OnConnectionStateChanged;
		}

		#endregion

		#region IsEveryItemSelected

		public bool IsEveryItemSelected
		{
			get => _isEveryItemSelected;
			set
			{
				// Set returns true only on an actual change, so selecting or deselecting runs only
				// when the value flips.
				if (this.Set(ref _isEveryItemSelected, value, nameof(IsEveryItemSelected)))
				{
					OnIsEveryItemSelectedChanged(value);
				}
			}
		}

		#endregion

		#region SortElements

		private void SortElements()
		{
			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(SortElements);
				return;
			}

			if (DelegateUtils.CheckAccess())
			{
				var items = Elements.ToList();
				// Negating CompareTo orders items by Time descending, so the newest comes first.
				// ClearAndAddRange then replaces the contents.
				items.Sort((e1, e2) => e1.CompareTo(e2) * -1);
				Elements.ClearAndAddRange(items);
			}
		}

		#endregion

		#region Selection

		private void SelectAll()
		{
			foreach (var element in Elements)
			{
				element.IsSelected = true;
			}
		}

		private void DeselectAll()
		{
			foreach (var element in Elements)
			{
				element.IsSelected = false;
			}
		}
		#endregion

		#region Removing Events

		internal void RemoveAllCommandHandler()
		{
			// Works on a copy, because RemoveEventsFromList removes from Elements while iterating
			// the list it receives.
			var itemsToBeRemoved = new List<SystemEventViewModel>(Elements);
			RemoveEventsFromList(itemsToBeRemoved);

		}

		internal void RemoveSelectedCommandHandler(object param)
		{
			// A list passed as param replaces the selected items entirely rather than adding to
			// them.
			var itemsToBeRemoved = Elements.Where(item => item.IsSelected).ToList();
			var otherItemsToBeRemoved = param as List<SystemEventViewModel>;
			if (otherItemsToBeRemoved != null)
			{
				itemsToBeRemoved = otherItemsToBeRemoved;
			}

			RemoveEventsFromList(itemsToBeRemoved);
		}

		/// <summary>
		/// The events are recorded and saved as hidden before they leave Elements. For each removed
		/// event its notification sound is stopped, and an empty list writes nothing.
		/// </summary>
		private void RemoveEventsFromList(List<SystemEventViewModel> itemsToBeRemoved)
		{
			if (itemsToBeRemoved.Count > 0)
			{
				HideAndStoreSelectedSystemEvents(itemsToBeRemoved);

				itemsToBeRemoved.ForEach(item =>
				{
					_notificationSoundPlayer?.StopEventNotificationSound(item.EventID);
					Elements.Remove(item);
				});
			}
		}

		public ICommand RemoveAllCommand { get; private set; }
		#endregion

		#region Hidden events

		/// <summary>
		/// A missing file leaves the empty set in place. After a successful load, hidden entries
		/// older than two days are pruned and the file is rewritten.
		/// </summary>
		private void LoadHiddenEvents()
		{
			if (!File.Exists(_pathToHiddenSystemEventsConfigFile))
			{
				return;
			}

			try
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					var bytes = File.ReadAllBytes(_pathToHiddenSystemEventsConfigFile);
					memoryStream.Write(bytes, 0, bytes.Length);
					// Write leaves the stream position at the end, so it must be reset before
					// deserializing.
					memoryStream.Seek(0, SeekOrigin.Begin);
					XmlSerializer deserializer = new XmlSerializer(typeof(HiddenSystemEvents));
					this._hiddenSystemEvents = (HiddenSystemEvents)deserializer.Deserialize(memoryStream);

					// old hidden events (older than 2 days) need to be deleted
					_hiddenSystemEvents.RemoveOldHidddenSystemEvents(DateTime.Now - new TimeSpan(2, 0, 0, 0));
					SaveHiddenEventsConfigFile();
				}
			}
			catch (Exception ex)
			{
				// if an exception occurs ignore the file and use an new one instead
				Log.Warn(nameof(LoadHiddenEvents), "Failed to load XML file with error: " + ex);
			}
		}

		/// <summary>
		/// Builds the nested records installation, then user, then event, creating any missing
		/// level. The installation entry is added even when no auth agent exists for that event.
		/// </summary>
		private void HideAndStoreSelectedSystemEvents(List<SystemEventViewModel> itemsToBeHidden)
		{
			try
			{
				if (!File.Exists(_pathToHiddenSystemEventsConfigFile))
				{
					// Creates an empty file and closes the handle at once, so the later write can
					// open the file.
					File.Create(_pathToHiddenSystemEventsConfigFile).Close();
				}
				Guid systemNotificationInstallationID = Guid.Empty;
				IAuthorizationAgent authAgent = null;
				foreach (var evt in itemsToBeHidden)
				{
					var hiddenEventsForInstallation = GetHiddenUserSystemEventsForInstallation(evt);

					hiddenEventsForInstallation = InitializeHiddenUserSystemEventsForInstallation(hiddenEventsForInstallation, evt);

					if (evt.InstallationID != systemNotificationInstallationID)
					{
						systemNotificationInstallationID = evt.InstallationID;
						authAgent = InstallationManager.GetInstance().GetInstallation(evt.InstallationID).AuthAgent;
					}
					if (authAgent != null)
					{
						long userID = authAgent.CurrentUserID;
						var hiddenEventsForUser = GetHiddenSystemEventsForUser(hiddenEventsForInstallation, userID);

						hiddenEventsForUser = InitializeHiddenSystemEventsForUser(hiddenEventsForUser, userID, hiddenEventsForInstallation);

						// only store hidden status once per system event
						if (null == hiddenEventsForUser.HiddenEvents.Find(item => item.EventID == evt.EventID))
						{
							// DateAndTime keeps the event's own time, which the two-day pruning at
							// load compares against.
							HiddenSystemEvent hiddenEvent = new HiddenSystemEvent
							{
								EventID = evt.EventID,
								InstallationID = evt.InstallationID,
								DateAndTime = evt.Time
							};
							hiddenEventsForUser.HiddenEvents.Add(hiddenEvent);
						}
					}
				}

				SaveHiddenEventsConfigFile();
			}
			catch (Exception ex)
			{
				// ignore all exception
				Log.Warn(nameof(SaveHiddenEventsConfigFile), "Failed to save XML file with error: " + ex);
			}
		}

		/// <summary>
		/// Returns the given entry, or creates one for the event's installation and registers it in
		/// _hiddenSystemEvents.
		/// </summary>
		private HiddenUserSystemEventsForInstallation InitializeHiddenUserSystemEventsForInstallation(HiddenUserSystemEventsForInstallation hiddenEventsForInstallation,
			SystemEventViewModel evt)
		{
			if (hiddenEventsForInstallation == null)
			{
				hiddenEventsForInstallation = new HiddenUserSystemEventsForInstallation
				{
					InstallationID = evt.InstallationID
				};

				_hiddenSystemEvents.HiddenEventsForInstallations.Add(hiddenEventsForInstallation);
			}

			return hiddenEventsForInstallation;
		}

		private HiddenUserSystemEventsForInstallation GetHiddenUserSystemEventsForInstallation(SystemEventViewModel evt)
		{
			var hiddenEventsForInstallation = _hiddenSystemEvents.HiddenEventsForInstallations.Find(item => item.InstallationID == evt.InstallationID);
			return hiddenEventsForInstallation;
		}

		private static HiddenSystemEventsForUser GetHiddenSystemEventsForUser(HiddenUserSystemEventsForInstallation hiddenEventsForInstallation,
			long currentUserID)
		{
			// Returns null when the installation has no entry for this user yet.
			var hiddenEventsForUser = hiddenEventsForInstallation.HiddenEvents.Find(item => item.UserID == currentUserID);
			return hiddenEventsForUser;
		}

		/// <summary>
		/// Returns the given entry, or creates one for the user and adds it under the installation.
		/// </summary>
		private static HiddenSystemEventsForUser InitializeHiddenSystemEventsForUser(HiddenSystemEventsForUser hiddenEventsForUser, long currentUserID,
			HiddenUserSystemEventsForInstallation hiddenEventsForInstallation)
		{
			if (hiddenEventsForUser == null)
			{
				hiddenEventsForUser = new HiddenSystemEventsForUser
				{
					UserID = currentUserID
				};

				hiddenEventsForInstallation.HiddenEvents.Add(hiddenEventsForUser);
			}

			return hiddenEventsForUser;
		}


		private void SaveHiddenEventsConfigFile()
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// With no installation entries nothing is written, and any existing file keeps its
				// previous contents.
				if (_hiddenSystemEvents.HiddenEventsForInstallations.Count > 0)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(HiddenSystemEvents));
					serializer.Serialize(memoryStream, _hiddenSystemEvents);
					File.WriteAllBytes(_pathToHiddenSystemEventsConfigFile, memoryStream.ToArray());
				}
			}
		}

		#endregion
	}
}
