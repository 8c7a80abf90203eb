using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.ListViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Timer = System.Timers.Timer;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// This class is a custom wrapper to handle a list of system events
    /// </summary>
    public class SystemEventListViewModel : AbstractListViewModel<SystemEventViewModel>, IDisposable
    {
        #region Static constants

        /// <summary>
        /// Interval of five minutes in milliseconds, as System.Timers.Timer expects: 5 * 60 * 1000
        /// = 300000.
        /// </summary>
        private const double REMOVAL_TIMER_INTERVAL = 5 * 60 * 1000;

        #endregion

        #region Attributes

        private readonly SystemEventHandler _systemEventHandler;
        private readonly Timer _timerForOldItems;

        /// <summary>
        /// Window of one day; it sets both how far back events are fetched and when the timer drops
        /// them.
        /// </summary>
        private readonly TimeSpan _timeSpanToShow = new TimeSpan(24, 0, 0);
        private HiddenSystemEvents _hiddenSystemEvents = new HiddenSystemEvents();
        private readonly String _pathToHiddenSystemEventsConfigFile;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SystemEventListViewModel));

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new object of the type SystemEventListViewModel
        /// </summary>
        public SystemEventListViewModel(SystemEventHandler systemEventHandler)
        {
            // The file is per client folder, but the data inside is keyed by installation and
            // user, so several users can share it.
            _pathToHiddenSystemEventsConfigFile = ConfigurationManager.GetDefaultFolderName() + "\\client.hiddensystemevents.xml";
            // Must run before any installation is added below, because the fetch callback filters
            // against the loaded hidden events.
            LoadHiddenEvents();

            ColumnInfos = new ColumnInfosViewModel
            {
                ColumnInfo01 = {Header = string.Empty},
                ColumnInfo02 = {Header = TextResources.Resource1.SystemEventsTime},
                ColumnInfo03 = {Header = TextResources.Resource1.SystemEventsDescription},
                ColumnInfo04 = {Header = TextResources.Resource1.SystemEventsErrorCode},
                ColumnInfo05 = {Header = TextResources.Resource1.SystemEventsMessage},
                ColumnInfo06 = {Header = TextResources.Resource1.SystemEventsSource}
            };

            // The timer fires on a thread-pool thread, so its handler goes through RemoveAll,
            // which marshals to the dispatcher.
            _timerForOldItems = new Timer { Interval = REMOVAL_TIMER_INTERVAL };
            _timerForOldItems.Elapsed += TimerForOldItems_Elapsed;
            _timerForOldItems.Start();

            _systemEventHandler = systemEventHandler;
            _systemEventHandler.SystemEvent += OnSystemEvent;
            InstallationManager.GetInstance().ConnectionStateChanged += OnConnectionStateChanged;

            // Installations already connected before this subscription raise no connection event,
            // so they are fetched here once.
            foreach (Guid installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                OnInstallationAdded(installationID);
            }

            InitCommands();
        }

        /// <summary>
        /// Apply settings from configuration and update gui.
        /// </summary>
        public void Init(Configuration conf)
        {
            // Six columns; the defaults give the first, unlabeled column 30 and the other five 200
            // each.
            ColumnInfos.InitColumnWidth(6, conf.SystemListColumnWidths, new[] { 30, 200, 200, 200, 200, 200 });
            ColumnInfos.InitOrders(6, conf.SystemListColumnOrder);
        }

        private void InitCommands()
        {
            RemoveAllCommand = new RelayCommand(param => RemoveAllCommandHandler());

            RemoveSelectedCommand = new RelayCommand( param => RemoveSelectedCommandHandler());
        }

        /// <summary>
        /// Callback for the gui when the columns are moved around by the
        /// user.
        /// </summary>
        public void OnColumnOrderChanged(string[] headerList)
        {
            ColumnInfos.OnColumnOrderChanged(headerList);
        }

        /// <summary>
        /// Save gui settings in configuration.
        /// </summary>
        public void UpdateConfiguration(Configuration conf)
        {
            conf.SystemListColumnWidths = ColumnInfos.GetWidths();
            conf.SystemListColumnOrder = ColumnInfos.GetColumnOrders();
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Returns an entity description of the source of the event.
        /// </summary>
        /// <param name="evt">The relevant event</param>
        internal static String GetEventSourceName(Logging evt)
        {
            return GetEventSourceName(evt.InstallationID, evt.SourceIDForFloodProtection);
        }

        /// <summary>
        /// Returns an entity description of the source of the event.
        /// </summary>
        /// <param name="installationID">The installationID of the event's source.</param>
        /// <param name="sourceID">The sourceID of the event.</param>
        internal static String GetEventSourceName(Guid installationID, long sourceID)
        {
            LightweightEntity sourceEntity = InstallationManager.GetLightweightEntity(installationID, sourceID);
            return sourceEntity == null
                ? InstallationManager.FormatNameWithInstallation(installationID,
                        string.Format("{0} ({1})", TextResources.Resource1.Unknown, sourceID))
                : sourceEntity.IsEqualOrSubtypeOf(EntityType.MasterDataService)
                      ? sourceEntity.LocalizedName + " (" + GetEventSourceNameForMDB(sourceEntity) + ")"
                      : InstallationManager.FormatNameWithInstallation(installationID, sourceEntity.LocalizedName);
        }

        /// <summary>
        /// Walks up the logical parents to the nearest device manager and returns its name with
        /// installation; returns an empty string if there is none.
        /// </summary>
        private static String GetEventSourceNameForMDB(LightweightEntity sourceEntity)
        {
            String eventSourceNameForMDB = String.Empty;

            LightweightEntity parent = sourceEntity;

            // Starts with the entity itself, so a source that is itself a device manager names
            // itself.
            while (parent != null)
            {
                if (parent.IsEqualOrSubtypeOf(EntityType.DeviceManager))
                    break;
                parent = parent.GetLogicalParent();
            }
            if (parent != null)
            {
                eventSourceNameForMDB =
                    InstallationManager.FormatNameWithInstallation(parent.InstallationID, parent.LocalizedName);
            }

            return eventSourceNameForMDB;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Model that holds information about the current column width and
        /// the current order of the columns.
        /// </summary>
        public ColumnInfosViewModel ColumnInfos { get; set; }

        /// <summary>
        /// A `Command`-property that will delete all items when it's called.
        ///
        /// The gui uses this to bind a `Command` to a UI element, so that
        /// the UI element can call the command to delete all items.
        /// </summary>
        public ICommand RemoveAllCommand { get; private set; }

        /// <summary>
        /// A `Command`-property to delete all selected items.
        ///
        /// The gui uses this to bind a `Command` to a UI element, so that
        /// the UI element can call the command to delete the selected
        /// items.
        /// </summary>
        public ICommand RemoveSelectedCommand { get; private set; }

        #endregion

        #region Dependency property IsEveryItemSelected

        /// <summary>
        /// DependendyProperty of the IsEveryItemSelected property. Is used
        /// to mark every item as selected or deselected. By default, no
        /// item is selected.
        /// </summary>
        public static readonly DependencyProperty IsEveryItemSelectedProperty =
        DependencyProperty.Register("IsEveryItemSelected", typeof(Boolean), typeof(SystemEventListViewModel),
        new UIPropertyMetadata(false, OnIsEveryItemSelectedChanged));

        /// <summary>
        /// Flag if every item in the list is selected. This is used to
        /// select or deselect every item with this property.
        /// </summary>
        public bool IsEveryItemSelected
        {
            get
            {
                return (bool) GetValue(IsEveryItemSelectedProperty);
            }
            set
            {
                SetValue(IsEveryItemSelectedProperty, value);
            }
        }

        /// <summary>
        /// Property change handler. When bool-param is true, every item is
        /// being selected, otherwise every item is deselected. The toast
        /// message is notified in both cases.
        /// </summary>
        private static void OnIsEveryItemSelectedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SystemEventListViewModel systemEventListViewModel = source as SystemEventListViewModel;
            if (systemEventListViewModel != null)
            {
                if ((bool)e.NewValue)
                {
                    systemEventListViewModel.SelectAll();
                    ApplicationViewModel.ViewModel.SystemMessagesToastMessageViewModel.IsEveryItemSelected = true;
                }
                else
                {
                    systemEventListViewModel.DeselectAll();
                    ApplicationViewModel.ViewModel.SystemMessagesToastMessageViewModel.IsEveryItemSelected = false;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates every row item source description in this list.
        /// Note: The InstallationManager SHOULD be up to date with the MDB
        /// configuration at this point. But the
        /// ConnectionState(InstallationGuid, state) gets triggered before it is
        /// actually valid so the correct install names might not show.
        /// </summary>
        private void UpdateAllItems()
        {
            // Items are bound to the UI, so the update must run on the dispatcher thread; Invoke
            // blocks the caller until it is done.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(UpdateAllItems));
                return;
            }

            foreach (SystemEventViewModel item in Elements)
            {
                item.UpdateSourceDescription();
            }
        }

        /// <summary>
        /// Callback of an async method that hands over an error code and a
        /// list of events.
        /// </summary>
        private void GetEventsForInstallationCallback(Task<MethodResult<List<Logging>>> task)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<List<Logging>>>>(GetEventsForInstallationCallback),
                                  task);
                return;
            }
            // The task runs before this continuation, so Result does not block here; a fault
            // inside the task is rethrown from Result.
            MethodResult<List<Logging>> events = task.Result;

            if (events.Result != Error.OK)
            {
                // With the PTZIP product a failed load is not reported to the user, and the list
                // stays as it was.
                if (ProductInfo.CurrentProduct != Product.PTZIP)
                {
                    VmsDialogs.ShowError(TextResources.Resource1.System_Notifications_Init_Error_Message,
                        TextResources.Resource1.System_Notifications_Init_Error_Description, events.Result);
                }
            }
            else
            {
                List<Logging> visibleAndCorrectEvents = new List<Logging>();
                Guid installationID = Guid.Empty;
                IAuthorizationAgent authAgent = null;

                foreach (Logging evt in events.ReturnValue)
                {
                    // The auth agent is looked up again only when the installation changes, so
                    // runs of events from one installation share one lookup.
                    if (evt.InstallationID != installationID)
                    {
                        installationID = evt.InstallationID;
                        authAgent = InstallationManager.GetInstance().GetInstallation(installationID).AuthAgent;
                    }


                    // Events are dropped when the installation has no auth agent, because there is
                    // then no current user to check hidden entries against.
                    if (authAgent != null && !_hiddenSystemEvents.IsSystemEventHidden(installationID, authAgent.CurrentUserID, evt.EventID))
                    {
                        visibleAndCorrectEvents.Add(evt);
                    }
                }

                // Removes only the rows of the installations in this result before adding them
                // again; the sort that follows orders the list by time again.
                var fetchedInstallationIDs = new HashSet<Guid>(events.ReturnValue.Select(evt => evt.InstallationID));
                RemoveAll(item => fetchedInstallationIDs.Contains(item.InstallationID));
                AddEvents(visibleAndCorrectEvents);
                SortElements();
            }
        }

        /// <summary>
        /// Callback for events sent from the MDB. Triggered every time a
        /// system event appears. Is supposed to be added to the list.
        /// </summary>
        private void OnSystemEvent(Logging evt)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Logging>(OnSystemEvent), evt);
                return;
            }
            AddEvent(evt);
        }

        /// <summary>
        /// Triggered by an event from an installation wether or not the
        /// connectionstate of an installation has changed.
        /// </summary>
        private void OnConnectionStateChanged(Guid installationGuid, ConnectionState connectionState)
        {
            if (!Dispatcher.CheckAccess())
            {
                // BeginInvoke does not wait, so the connection thread is not blocked while the
                // list changes.
                Dispatcher.BeginInvoke(new Action(() => OnConnectionStateChanged(installationGuid, connectionState)));
                return;
            }

            switch (connectionState)
            {
                case ConnectionState.Authorized:
                case ConnectionState.InterruptedAuthorized:
                    OnInstallationAdded(installationGuid);
                    break;

                case ConnectionState.NotAuthorized:
                case ConnectionState.InterruptedNotAuthorized:
                    OnInstallationRemoved(installationGuid);
                    break;
            }
        }

        /// <summary>
        /// The connection to an mdb has been removed. We may not connect to
        /// it any more. Hence, all system notification from this mdb will be
        /// removed from the list.
        /// </summary>
        private void OnInstallationRemoved(Guid installationGuid)
        {
            RemoveAll(item => item.InstallationID == installationGuid);
        }

        /// <summary>
        /// The connection to an mdb has been added. We may connect to it on
        /// demand.
        /// </summary>
        private void OnInstallationAdded(Guid installationGuid)
        {
            // With more than one installation, names are shown with their installation, so the
            // existing rows are refreshed.
            if (InstallationManager.GetInstance().GetInstallationIDs().Count > 1)
            {
                UpdateAllItems();
            }

            // The fetch is created cold and started after the continuation is attached; the
            // one-day window is computed when the task runs.
            var gettingSystemMessages = new Task<MethodResult<List<Logging>>>(() => _systemEventHandler.
                GetEventsForInstallation(installationGuid,
                                         DateTime.Now - _timeSpanToShow,
                                         DateTime.Now)
                );

            gettingSystemMessages.ContinueWith(GetEventsForInstallationCallback);
            gettingSystemMessages.Start();
        }

        /// <summary>
        /// Adds every event of the given list to the list.
        /// </summary>
        private void AddEvents(List<Logging> events)
        {
            if (events == null || events.Count == 0)
            {
                return;
            }

            foreach (Logging evt in events)
            {
                AddEvent(evt);
            }
        }

        /// <summary>
        /// Adds a single event at the top of the list.
        /// </summary>
        private void AddEvent(Logging evt)
        {
            // Inserts at index 0 so that live events, which arrive newest last, show newest first.
            Elements.Insert(0, new SystemEventViewModel(evt));
        }

        /// <summary>
        /// This method removes all items that match the predicate from the
        /// list.
        /// </summary>
        /// <param name="match">The delegate that defines the conditions of the elements to remove.</param>
        private void RemoveAll(Predicate<SystemEventViewModel> match)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Setting Interval on a running System.Timers.Timer restarts its count, so the
                // next timer run is a full interval away.
                _timerForOldItems.Interval = REMOVAL_TIMER_INTERVAL;
                Dispatcher.BeginInvoke(new Action<Predicate<SystemEventViewModel>>(RemoveAll), match);
                return;
            }

            // Matches are collected first because removing from Elements while enumerating it
            // would throw.
            List<SystemEventViewModel> itemsToRemove = new List<SystemEventViewModel>();

            foreach (SystemEventViewModel element in Elements)
            {
                if (match(element))
                {
                    itemsToRemove.Add(element);
                }
            }
            itemsToRemove.ForEach(item => Elements.Remove(item));
        }


        /// <summary>
        /// TimerForOldItems event handler. Removes events older than a day.
        /// </summary>
        private void TimerForOldItems_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime oldestTimeToShow = DateTime.Now - _timeSpanToShow;
            RemoveAll(item => item.Time < oldestTimeToShow);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unregisters this event handler class and detach all events.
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

        /// <summary>
        /// Sorts the list by time.
        /// </summary>
        private void SortElements()
        {
            // The Dispatcher checks allow for a null dispatcher; in that case the list is left
            // unsorted.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(()=> SortElements());
                return;
            }

            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                List<SystemEventViewModel> tmpList = Elements.ToList();
                // Multiplying by -1 reverses the item order, so the newest come first if CompareTo
                // orders by time.
                tmpList.Sort((e1, e2) => e1.CompareTo(e2) * -1);
                Elements.ClearAndAddRange(tmpList);
            };
        }

        private void SelectAll()
        {
            foreach (var singleItem in Elements)
            {
                singleItem.IsSelected = true;
            }
        }

        private void DeselectAll()
        {
            foreach (var singleItem in Elements)
            {
                singleItem.IsSelected = false;
            }
        }

        internal void RemoveAllCommandHandler()
        {
            // Copy taken so the hidden-event store gets the items before the list is cleared.
            var remainingItems = new List<SystemEventViewModel>(Elements);

            if (remainingItems.Count > 0)
            {
                HideAndStoreSelectedSystemEvents(remainingItems);
                Elements.Clear();
            }
        }

        public void RemoveSelectedCommandHandler()
        {
            var itemsToRemove = new List<SystemEventViewModel>();
            foreach (var item in Elements)
            {
                if (item.IsSelected)
                {
                    itemsToRemove.Add(item);
                }
            }

            if (itemsToRemove.Count > 0)
            {
                HideAndStoreSelectedSystemEvents(itemsToRemove);
                itemsToRemove.ForEach(item => Elements.Remove(item));
            }
        }

        private void LoadHiddenEvents()
        {
            if (!File.Exists(_pathToHiddenSystemEventsConfigFile))
                return;
            
            try
            {
                using (var ms = new MemoryStream())
                {
                    byte[] buffer = File.ReadAllBytes(_pathToHiddenSystemEventsConfigFile);
                    ms.Write(buffer, 0, buffer.Length);
                    ms.Seek(0, SeekOrigin.Begin);
                    var serializer = new XmlSerializer(typeof(HiddenSystemEvents));
                    _hiddenSystemEvents = (HiddenSystemEvents)serializer.Deserialize(ms);
                    // Hidden entries older than two days are pruned on load, which is longer than
                    // the one-day display window, and the pruned set is written back.
                    _hiddenSystemEvents.RemoveOldHidddenSystemEvents(DateTime.Now - new TimeSpan(2, 0, 0, 0));
                    SaveHiddenEventsConfigFile();
                }
            }
            catch (Exception ex)
            {
                Log.Warn("LoadHiddenEvents", "Failed to load XML file with error: " + ex);
            }
        }

        private void HideAndStoreSelectedSystemEvents(List<SystemEventViewModel> itemsToBeHidden)
        {
            try
            {
                // An empty file is created first; if nothing is added below it stays empty,
                // because the save skips an empty set.
                if (!File.Exists(_pathToHiddenSystemEventsConfigFile)) 
                    File.Create(_pathToHiddenSystemEventsConfigFile).Close();
                Guid installationID = Guid.Empty;
                IAuthorizationAgent authAgent = null;

                foreach (SystemEventViewModel evt in itemsToBeHidden)
                {
                    HiddenUserSystemEventsForInstallation hiddenUserSystemEventsForInstallation =
                        _hiddenSystemEvents.HiddenEventsForInstallations.Find(item => item.InstallationID == evt.InstallationID);
                    if (hiddenUserSystemEventsForInstallation == null)
                    {
                        hiddenUserSystemEventsForInstallation = new HiddenUserSystemEventsForInstallation
                        {
                            InstallationID = evt.InstallationID,
                        };
                        _hiddenSystemEvents.HiddenEventsForInstallations.Add(hiddenUserSystemEventsForInstallation);
                    }
                    // The installation lookup is cached by the last installation ID, as in the
                    // fetch callback.
                    if (evt.InstallationID != installationID)
                    {
                        installationID = evt.InstallationID;
                        authAgent = InstallationManager.GetInstance().GetInstallation(evt.InstallationID).AuthAgent;
                    }

                    // Without an auth agent the item is not stored, but its installation entry was
                    // already added above.
                    if (authAgent != null)
                    {
                        long currentUserID = authAgent.CurrentUserID;

                        HiddenSystemEventsForUser hiddenSystemEventsForUser =
                           hiddenUserSystemEventsForInstallation.HiddenEvents.Find((item) => item.UserID == currentUserID);

                        if (hiddenSystemEventsForUser == null)
                        {
                            hiddenSystemEventsForUser = new HiddenSystemEventsForUser()
                            {
                                UserID = currentUserID
                            };
                            hiddenUserSystemEventsForInstallation.HiddenEvents.Add(hiddenSystemEventsForUser);
                        }

                        HiddenSystemEvent hiddenSystemEvent =
                            hiddenSystemEventsForUser.HiddenEvents.Find((item) => item.EventID == evt.EventID);
                        // Duplicates are skipped, so hiding the same event twice keeps a single
                        // entry with its first time.
                        if (hiddenSystemEvent == null)
                        {
                            hiddenSystemEvent = new HiddenSystemEvent()
                            {
                                EventID = evt.EventID,
                                InstallationID = evt.InstallationID,
                                DateAndTime = evt.Time
                            };
                            hiddenSystemEventsForUser.HiddenEvents.Add(hiddenSystemEvent);
                        }
                    }
                }
                SaveHiddenEventsConfigFile();
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so the list items are still removed by the callers
                // and stay hidden only until the list is reloaded.
                Log.Warn("SaveHiddenEventsConfigFile", "Failed to save XML file with error: " + ex);
            }
        }

        private void SaveHiddenEventsConfigFile()
        {
            using (var ms = new MemoryStream())
            {
                // An empty set is not written, so removing every entry on load leaves the old file
                // content on disk.
                if (_hiddenSystemEvents.HiddenEventsForInstallations.Count > 0)
                {
                    var serializer = new XmlSerializer(typeof(HiddenSystemEvents));
                    serializer.Serialize(ms, _hiddenSystemEvents);
                    File.WriteAllBytes(_pathToHiddenSystemEventsConfigFile, ms.ToArray());
                }
            }
        }
    }
}
