/*
 * Keeps a list of system log events from the connected installations, limited to the last 24
 * hours, and lets the user hide entries from it. Construction loads the hidden-event XML file,
 * sets the column headers, starts a five-minute timer that prunes items older than the window,
 * subscribes to live events and connection-state changes, and fetches the last day's events for
 * every installation already known. Fetches run on a background task, and results, live events and
 * removals are marshaled onto the dispatcher thread before `Elements` is touched. Items removed
 * through the commands are recorded per installation and per user, so that later fetches filter
 * them out.
 */
using SolneDor.BusinessLogic;
using System.DirectoryServices.AccountManagement;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.Helper;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Dialogs;
using SolneDor.Base;
using SolneDor.TextResources;
using SolneDor.Base.Configuration;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Timers;
using System.Linq;

namespace SolneDor.Controls
{
	public class SystemEventListViewModel : AbstractListViewModel<SystemEventViewModel>
	{
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SystemEventListViewModel));
        /// <summary>
        /// Five minutes in milliseconds (5 × 60 × 1000 = 300000). This is used as the timer
        /// interval, and `RemoveAll` writes it again to restart the countdown.
        /// </summary>
        private const double RemovalTimerInterval = 5 * 60 * 1000; 

        private SystemEventHandler _systemEventHandler;
        private Timer _timerForOldItems;
        private string _pathToHiddenSystemEventsConfigFile;
        /// <summary>
        /// 24-hour window. It is used for the start of each fetch range and as the cutoff when old
        /// items are pruned.
        /// </summary>
        private TimeSpan _timeSpanToShow = new TimeSpan(24, 0, 0);
        /// <summary>
        /// Starts empty, so the hidden-event checks still work when the file is missing or cannot
        /// be read. A successful load replaces it.
        /// </summary>
        private HiddenSystemEvents _hiddenSystemEvents = new HiddenSystemEvents();

        public SystemList ViewInstance { get; set; }
		public ColumnInfosViewModel ColumnInfos { get; set; }

		public ICommand RemoveAllCommand { get; private set; }
		public ICommand RemoveSelectedCommand { get; private set; }

		public SystemEventListViewModel() : this(new SystemEventHandler())
		{
        }

        /// <summary>
        /// Changing this property runs `OnIsEveryItemSelectedChanged`, which selects or deselects
        /// every element and mirrors the value into the toast view model.
        /// </summary>
        public static readonly DependencyProperty IsEveryItemSelectedProperty = DependencyProperty.Register(
            "IsEveryItemSelected", typeof (bool), typeof (SystemEventListViewModel),
            new UIPropertyMetadata(false, OnIsEveryItemSelectedChanged));

        /// <summary>
        /// Gets or sets whether every item of the list is selected
        /// </summary>
        public bool IsEveryItemSelected
        {
            get { return (bool)GetValue(IsEveryItemSelectedProperty); }
            set { SetValue(IsEveryItemSelectedProperty, value); }
        }

        /// <summary>
        /// This is a dependency property change callback, so it runs only when the value actually
        /// changes. The cast guards against a source of another type.
        /// </summary>
        private static void OnIsEveryItemSelectedChanged(DependencyObject source,
                                                         DependencyPropertyChangedEventArgs e)
        {
            var systemEventListViewModel = source as SystemEventListViewModel;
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

        /// <summary>
        /// The hidden set is loaded before any fetch is started, so the first results can already
        /// be filtered. `Init` runs last, and the two commands stay null until it has run.
        /// </summary>
        public SystemEventListViewModel(SystemEventHandler systemEventHandler)
        {
            // The file sits in the default configuration folder and is joined with a literal
            // backslash.
            _pathToHiddenSystemEventsConfigFile = ConfigurationManager.GetDefaultFolderName() + "\\client.hiddensystemevents.xml";
            LoadHiddenEvents();

            ColumnInfos = new ColumnInfosViewModel();
            ColumnInfos.ColumnInfo01.Header = string.Empty;
            ColumnInfos.ColumnInfo02.Header = TextResources.Resource1.SystemEventsTime;
            ColumnInfos.ColumnInfo03.Header = TextResources.Resource1.SystemEventsDescription;
            ColumnInfos.ColumnInfo04.Header = TextResources.Resource1.SystemEventsErrorCode;
            ColumnInfos.ColumnInfo05.Header = TextResources.Resource1.SystemEventsMessage;
            ColumnInfos.ColumnInfo06.Header = TextResources.Resource1.SystemEventsSource;

            _timerForOldItems = new Timer();
            _timerForOldItems.Interval = RemovalTimerInterval;
            _timerForOldItems.Elapsed += TimerForOldItems_Elapsed;
            _timerForOldItems.Start();

            _systemEventHandler = systemEventHandler;
            _systemEventHandler.SystemEvent += OnSystemEvent;

            InstallationManager.GetInstance().ConnectionStateChanged += OnConectionStateChanged;

            // Installations that connect later arrive through `OnConectionStateChanged`. This loop
            // covers only those known at construction time.
            foreach (Guid installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                OnInstallationAdded(installationID);
            }

            Init();
        }

        public void Init()
        {
            this.Init(ConfigurationManager.Conf);
            this.InitCommands();
        }

        public void Init(Configuration conf)
        {
            // Six columns are passed with the widths 30, then 200 five times, alongside the stored
            // widths. The first column is the one given an empty header.
            this.ColumnInfos.InitColumnWidth(6, conf.SystemListColumnWidths, 30, 200, 200, 200, 200, 200);
            this.ColumnInfos.InitOrders(6, conf.SystemListColumnOrder);
        }

        private void InitCommands()
        {
            this.RemoveAllCommand = new RelayCommand(param =>
            {
                this.RemoveAllCommandHandler();
            });
            this.RemoveSelectedCommand = new RelayCommand(param =>
            {
                this.RemoveSelectedCommandHandler();
            });
        }

        public void UpdateConfiguration()
        {
            this.UpdateConfiguration(ConfigurationManager.Conf);
        }

        public void OnColumnOrderChanged(string[] headerlist)
        {
            this.ColumnInfos.OnColumnOrderChanged(headerlist);
        }

        /// <summary>
        /// Counterpart to `Init(conf)`: copies the current widths and column order back into the
        /// configuration object.
        /// </summary>
        public void UpdateConfiguration(Configuration conf)
        {
            conf.SystemListColumnWidths = this.ColumnInfos.GetWidths();
            conf.SystemListColumnOrder = this.ColumnInfos.GetColumnOrders();
        }

        internal static string GetEventSourceName(SolneDor.BusinessLogic.HeavyweightEvents.Logging evt)
        {
            return GetEventSourceName(evt.InstallationID, evt.SourceIDForFloodProtection);
        }

        /// <summary>
        /// Three cases. An unresolvable entity gives "Unknown (sourceID)" with the installation. A
        /// camera gives its localized name plus its MultiDVR ancestor's name in parentheses. Any
        /// other entity gives its localized name formatted with the installation.
        /// </summary>
        internal static string GetEventSourceName(Guid installationID, long sourceID)
        {
            LightweightEntity lwe = InstallationManager.GetLightweightEntity(installationID, sourceID);

            if (lwe == null)
            {
                return InstallationManager.FormatNameWithInstallation(installationID, $"{Resource1.Unknown} ({sourceID})");
            }

            if (lwe.IsEqualOrSubtypeOf(EntityType.Cam))
            {
                return lwe.LocalizedName + " (" + GetEventSourceNameForMDB(lwe) + ")";
            }

            return InstallationManager.FormatNameWithInstallation(installationID, lwe.LocalizedName);
        }

        /// <summary>
        /// Walks up the logical parents until it reaches an entity of type MultiDVR or a subtype of
        /// it. With no such ancestor the result is empty, so a camera named "Cam1" is shown as
        /// "Cam1 ()".
        /// </summary>
        static string GetEventSourceNameForMDB(LightweightEntity sourceEntity)
        {
            string name = string.Empty;
            LightweightEntity lwe = sourceEntity;
            while (lwe != null && !lwe.IsEqualOrSubtypeOf(EntityType.MultiDVR))
            {
                lwe = lwe.GetLogicalParent();
            }

            if (lwe != null)
            {
                name = InstallationManager.FormatNameWithInstallation(lwe.InstallationID, lwe.LocalizedName);
            }

            return name;
        }

        /// <summary>
        /// Recomputes the source text of every item synchronously on the dispatcher thread.
        /// `Invoke` blocks the calling thread until the update is done.
        /// </summary>
        private void UpdateAllItems()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(UpdateAllItems));
                return;
            }

            foreach (SystemEventViewModel systemEventViewModel in this.Elements)
            {
                systemEventViewModel.UpdateSourceDescription();
            }
        }

        /// <summary>
        /// Runs as the fetch task's continuation on a pool thread and re-invokes itself on the
        /// dispatcher. On error a dialog is shown, except in the VmsCardatas product. On success
        /// the events hidden for the current user are dropped, that installation's old items are
        /// replaced and the list is re-sorted.
        /// </summary>
        private void GetEventsForInstallationCallback(Task<MethodResult<List<SolneDor.BusinessLogic.HeavyweightEvents.Logging>>> task)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Task<MethodResult<List<SolneDor.BusinessLogic.HeavyweightEvents.Logging>>>>(GetEventsForInstallationCallback), task);
                return;
            }

            MethodResult<List<SolneDor.BusinessLogic.HeavyweightEvents.Logging>> result = task.Result;
            if (result.Result != Error.OK)
            {
                if (ProductInfo.CurrentProduct != Product.VmsCardatas)
                {
                    VmsDialogs.ShowError(TextResources.Resource1.System_Notifications_Init_Error_Message, TextResources.Resource1.System_Notifications_Init_Error_Description, result.Result);
                }

            }
            else
            {
                List<SolneDor.BusinessLogic.HeavyweightEvents.Logging> filteredList = new List<SolneDor.BusinessLogic.HeavyweightEvents.Logging>();
                Guid currentInstallationID = Guid.Empty;
                AuthorizationAgent authAgent = null;

                // The authorization agent is looked up again only when the installation ID differs
                // from the previous event's, so runs of events from the same installation share
                // one lookup.
                foreach (var logEvent in result.ReturnValue)
                {
                    if (logEvent.InstallationID != currentInstallationID)
                    {
                        currentInstallationID = logEvent.InstallationID;
                        authAgent = InstallationManager.GetInstance().GetInstallation(currentInstallationID).AuthAgent;
                    }

                    if (!_hiddenSystemEvents.IsSystemEventHidden(currentInstallationID, authAgent.CurrentUserID, logEvent.EventID))
                    {
                        filteredList.Add(logEvent);
                    }
                }

                // Removes only the items of the installations in this result before adding it, so
                // items shown from other installations stay.
                HashSet<Guid> fetchedInstallationIDs = new HashSet<Guid>(result.ReturnValue.Select(evt => evt.InstallationID));
                // The ID set is built from the unfiltered result, so hidden events still clear
                // their installation's items. An empty result removes nothing.
                this.RemoveAll(item => fetchedInstallationIDs.Contains(item.InstallationID));
                this.AddEvents(filteredList);

                // `AddEvents` inserts each event at index 0, which reverses the batch order. The
                // sort restores the newest-first order.
                this.SortElements();
            }
        }

        #region Callbacks

        /// <summary>
        /// Live events go straight to the top of the list. Unlike fetched batches, they are not
        /// checked against the hidden set or re-sorted.
        /// </summary>
        private void OnSystemEvent(SolneDor.BusinessLogic.HeavyweightEvents.Logging evt)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<SolneDor.BusinessLogic.HeavyweightEvents.Logging>(OnSystemEvent), evt);
                return;
            }

            this.AddEvent(evt);
        }

        /// <summary>
        /// The call is queued with `BeginInvoke`, so the event source is not blocked. Both
        /// reconnect states start a fresh fetch, not-connected and shutdown drop that
        /// installation's items, and all other states are ignored.
        /// </summary>
        private void OnConectionStateChanged(Guid installationGuid, ConnectionState connectionState)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() => this.OnConectionStateChanged(installationGuid, connectionState)));
                return;
            }

            switch (connectionState)
            {
                case ConnectionState.ReconnectingToAllServers:
                case ConnectionState.ConnectionEstablishedToAllServers:
                    this.OnInstallationAdded(installationGuid);
                    break;
                case ConnectionState.NotConnected: 
                case ConnectionState.ShutDown:
                    this.OnInstallationRemoved(installationGuid);
                    break;
            }
        }

        private void OnInstallationRemoved(Guid installationGuid)
        {
            this.RemoveAll(item =>
            {
                return item.InstallationID == installationGuid;
            });
        }

        /// <summary>
        /// When more than one installation is known, all existing items are refreshed first. The
        /// task is created cold, given its continuation, then started, and its time range is
        /// computed when the task body runs.
        /// </summary>
        private void OnInstallationAdded(Guid installationGuid)
        {
            if (InstallationManager.GetInstance().GetInstallationIDs().Count > 1)
            {
                this.UpdateAllItems();
            }

            Task<MethodResult<List<SolneDor.BusinessLogic.HeavyweightEvents.Logging>>> getEventsForInstallation = new Task<MethodResult<List<SolneDor.BusinessLogic.HeavyweightEvents.Logging>>>(
                () => _systemEventHandler.GetEventsForInstallation(installationGuid, DateTime.Now - _timeSpanToShow, DateTime.Now)
            );
            getEventsForInstallation.ContinueWith(GetEventsForInstallationCallback);
            getEventsForInstallation.Start();
        }

        #endregion Callbacks

        #region Methods

        private void AddEvents(List<SolneDor.BusinessLogic.HeavyweightEvents.Logging> events)
        {
            if (events == null || events.Count == 0)
            {
                return;
            }

            foreach (SolneDor.BusinessLogic.HeavyweightEvents.Logging evt in events)
            {
                this.AddEvent(evt);
            }
        }

        /// <summary>
        /// Newest first: every item is placed at index 0.
        /// </summary>
        private void AddEvent(SolneDor.BusinessLogic.HeavyweightEvents.Logging evt)
        {
            this.Elements.Insert(
                0,
                new SystemEventViewModel(evt)
            );
        }

        private void RemoveEvent(SolneDor.BusinessLogic.HeavyweightEvents.Logging evt)
        {
            SystemEventViewModel elementToRemove = null;

            foreach (SystemEventViewModel elem in this.Elements)
            {
                if (elem.EventID.Equals(evt.EventID))
                {
                    elementToRemove = elem;
                    break;
                }
            }

            this.Elements.Remove(elementToRemove);
        }

        /// <summary>
        /// The timer callback arrives on a pool thread. Resetting `Interval` restarts the timer's
        /// countdown, and the removal is then queued asynchronously on the dispatcher. Matches are
        /// collected first, so the collection is not modified while it is being enumerated.
        /// </summary>
        private void RemoveAll(Predicate<SystemEventViewModel> match)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                _timerForOldItems.Interval = RemovalTimerInterval; //Removes duplicated calls
                this.Dispatcher.BeginInvoke(new Action<Predicate<SystemEventViewModel>>(RemoveAll), match);
                return;
            }

            List<SystemEventViewModel> elementsToRemove = new List<SystemEventViewModel>();

            foreach (SystemEventViewModel elem in this.Elements)
            {
                if (match(elem))
                {
                    elementsToRemove.Add(elem);
                }
            }

            elementsToRemove.ForEach(item =>
            {
                this.Elements.Remove(item);
            });
        }

        /// <summary>
        /// The cutoff is taken when the timer fires. With the 24-hour window, at 12:00 every item
        /// timed before 12:00 of the previous day is removed.
        /// </summary>
        private void TimerForOldItems_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime oldestTimeToShow = DateTime.Now - _timeSpanToShow;
            RemoveAll(item =>
            {
                return item.Time < oldestTimeToShow;
            });
        }

        private void Dispose()
        {
            _timerForOldItems.Stop();
            _timerForOldItems.Dispose();

            _systemEventHandler.SystemEvent -= OnSystemEvent;
            _systemEventHandler.Dispose();

            InstallationManager.GetInstance().ConnectionStateChanged -= OnConectionStateChanged;
        }

        /// <summary>
        /// Sorts only on the dispatcher thread and does nothing when there is no dispatcher.
        /// Negating `CompareTo` gives descending order, and the list is swapped in with a single
        /// clear-and-add.
        /// </summary>
        private void SortElements()
        {
            if (this.Dispatcher != null && !this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(SortElements));
                return;
            }
            
            if (this.Dispatcher != null && this.Dispatcher.CheckAccess())
            {
                List<SystemEventViewModel> systemEventViewModels = this.Elements.ToList<SystemEventViewModel>();
                systemEventViewModels.Sort((e1, e2) => e1.CompareTo(e2) * -1);

                this.Elements.ClearAndAddRange(systemEventViewModels);
            }
        }
        #endregion

        private void SelectAll()
        {
            foreach (var item in Elements)
            {
                item.IsSelected = true;
            }
        }

        private void DeselectAll()
        {
            foreach (var item in Elements)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Takes a snapshot of every item, records it as hidden, then clears the list. An empty
        /// list leaves the file untouched.
        /// </summary>
        internal void RemoveAllCommandHandler()
        {
            List<SystemEventViewModel> itemsToRemove = new List<SystemEventViewModel>(Elements);
            if (itemsToRemove.Count > 0)
            {
                HideAndStoreSelectedSystemEvents(itemsToRemove);
                Elements.Clear();
            }
        }

        /// <summary>
        /// Only the items whose `IsSelected` is set are recorded as hidden and removed. If nothing
        /// is selected, nothing happens.
        /// </summary>
        public void RemoveSelectedCommandHandler()
        {
            List<SystemEventViewModel> itemsToBeRemoved = new List<SystemEventViewModel>();

            foreach (var item in Elements)
            {
                if (item.IsSelected)
                {
                    itemsToBeRemoved.Add(item);
                }
            }

            if (itemsToBeRemoved.Count > 0)
            {
                HideAndStoreSelectedSystemEvents(itemsToBeRemoved);
                itemsToBeRemoved.ForEach(item =>
                {
                    Elements.Remove(item);
                });
            }
        }

        /// <summary>
        /// Reads the whole file into memory and deserializes it, then prunes entries and rewrites
        /// the file straight away. Any exception is logged, and the in-memory set keeps whatever it
        /// held at that point.
        /// </summary>
        private void LoadHiddenEvents()
        {
            if (!File.Exists(_pathToHiddenSystemEventsConfigFile)) return;

            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    byte[] bytes = File.ReadAllBytes(_pathToHiddenSystemEventsConfigFile);
                    memoryStream.Write(bytes, 0, bytes.Length);
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    XmlSerializer serializer = new XmlSerializer(typeof(HiddenSystemEvents));
                    _hiddenSystemEvents = (HiddenSystemEvents)serializer.Deserialize(memoryStream);
                    // The cutoff is two days before now, via `TimeSpan(2, 0, 0, 0)`.
                    _hiddenSystemEvents.RemoveOldHidddenSystemEvents(DateTime.Now - new TimeSpan(2, 0, 0, 0));
                    SaveHiddenEventsConfigFile();
                }
            }
            catch (Exception ex)
            {
                Log.Warn("LoadHiddenEvents", "Failed to load XML file with error: " + ex.ToString());
                return;
            }
        }

        /// <summary>
        /// Builds a three-level structure (installation, then user ID, then event ID), creating
        /// each level when it is missing. An event already recorded for that user is not added
        /// again. Because exceptions are caught here, callers still remove the items from the list
        /// when saving fails.
        /// </summary>
        private void HideAndStoreSelectedSystemEvents(List<SystemEventViewModel> itemsToBeHidden)
        {
            try
            {
                if (!File.Exists(_pathToHiddenSystemEventsConfigFile))
                {
                    // Creates an empty file when none exists. `Close` releases the handle at once,
                    // so the later write can open the file.
                    File.Create(_pathToHiddenSystemEventsConfigFile).Close();
                }

                Guid installationIdForCompare = Guid.Empty;
                AuthorizationAgent authentificationAgent = null;
                foreach (SystemEventViewModel evt in itemsToBeHidden)
                {
                    HiddenUserSystemEventsForInstallation hiddenEventsCatcher = _hiddenSystemEvents.HiddenEventsForInstallations.Find(item => item.InstallationID == evt.InstallationID);
                    if (hiddenEventsCatcher == null)
                    {
                        hiddenEventsCatcher = new HiddenUserSystemEventsForInstallation();
                        hiddenEventsCatcher.InstallationID = evt.InstallationID;
                        _hiddenSystemEvents.HiddenEventsForInstallations.Add(hiddenEventsCatcher);
                    }

                    if (evt.InstallationID != installationIdForCompare)
                    {
                        installationIdForCompare = evt.InstallationID;
                        authentificationAgent = InstallationManager.GetInstance().GetInstallation(evt.InstallationID).AuthAgent;
                    }
                    // Each hidden event is stored under the user currently logged in to its own
                    // installation.
                    long currentUserID = authentificationAgent.CurrentUserID;

                    HiddenSystemEventsForUser hiddenEventsForUser = hiddenEventsCatcher.HiddenEvents.Find(item => item.UserID == currentUserID);
                    if (hiddenEventsForUser == null)
                    {
                        hiddenEventsForUser = new HiddenSystemEventsForUser();
                        hiddenEventsForUser.UserID = currentUserID;
                        hiddenEventsCatcher.HiddenEvents.Add(hiddenEventsForUser);
                    }

                    HiddenSystemEvent hiddenEvent = hiddenEventsForUser.HiddenEvents.Find(item => item.EventID == evt.EventID);

                    if (hiddenEvent == null)
                    {
                        hiddenEvent = new HiddenSystemEvent();
                        hiddenEvent.EventID = evt.EventID;
                        hiddenEvent.InstallationID = evt.InstallationID;
                        // The stored time is the event's own time, not the time it was hidden.
                        hiddenEvent.DateAndTime = evt.Time;

                        hiddenEventsForUser.HiddenEvents.Add(hiddenEvent);
                    }
                }

                SaveHiddenEventsConfigFile();
            }
            catch (Exception ex)
            {
                Log.Warn("SaveHiddenEventsConfigFile", "Failed to save XML file with error: " + ex.ToString());
                return;
            }
        }

        /// <summary>
        /// Serializes the whole set and overwrites the file. An empty set is never written, so it
        /// cannot overwrite an existing file. Exceptions propagate, and both callers catch them.
        /// </summary>
        private void SaveHiddenEventsConfigFile()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                if (_hiddenSystemEvents.HiddenEventsForInstallations.Count > 0)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(HiddenSystemEvents));
                    serializer.Serialize(memoryStream, _hiddenSystemEvents);
                    File.WriteAllBytes(_pathToHiddenSystemEventsConfigFile, memoryStream.ToArray());
                }
            }
        }
    }
}
