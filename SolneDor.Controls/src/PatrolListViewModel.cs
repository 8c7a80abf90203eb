/*
 * Plays back the selected patrol, a sequence of entries, through play, pause, stop, step and loop
 * commands whose state is exposed to WPF as dependency properties. A one-shot threading timer is
 * marshalled onto the dispatcher and advances the selected patrol one entry at a time.
 * PatrolViewModelOnSelectedItemChanged is wired as the patrol's entry callback; it shows, waits
 * on, confirms or triggers each entry and rearms the timer. Each command announces a client event
 * to the selected patrol's installation and writes selection, loop and running state to the shared
 * configuration, which the constructor reads back. OnChange resets to stopped and loads the full
 * patrol in a background task before the callback is wired. Windows opened by the patrol are
 * tracked per window number so that a later entry in that window, or a stop, closes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;
using System.Windows;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Controls.ViewModels.Patrol;

namespace SolneDor.Controls
{
    /// <summary>
    /// Keeps the patrol list, the play state of the selected patrol and the windows it has opened.
    /// Alarm notifications can pause the running patrol and restart it afterwards.
    /// </summary>
    public class PatrolListViewModel : AbstractEntityListViewModel<PatrolViewModel>
    {
        #region logging

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(PatrolListViewModel));

        #endregion  // logging

        #region commands

        #region command: Start

        /// <summary>
        /// The parameterless constructor creates all six commands. Each is enabled only while a
        /// patrol is selected, and RaiseExecuteChangedOnCommands refreshes that state once a
        /// selection has loaded or cleared.
        /// </summary>
        public RelayCommand StartCommand { get; set; }

        #endregion  // command: Start

        #region command: Pause

        public RelayCommand PauseCommand { get; set; }

        #endregion  // command: Pause

        #region command: Stop

        public RelayCommand StopCommand { get; set; }

        #endregion  // command: Stop

        #region command: StepForward

        public RelayCommand StepForwardCommand { get; set; }

        #endregion  // command: StepForward

        #region command: StepBackward

        public RelayCommand StepBackwardCommand { get; set; }

        #endregion  // command: StepBackward

        #region command: Loop

        public RelayCommand LoopCommand { get; set; }

        #endregion  // command: Loop

        #endregion  // commands

        #region dependency properties

        #region IsStatePlay

        /// <summary>
        /// Every place in this class that sets the three state flags sets exactly one of them to
        /// true: the constructor, Start, Pause, Stop and OnChange.
        /// </summary>
        public static readonly DependencyProperty IsStatePlayProperty =
            DependencyProperty.Register("IsStatePlay", typeof(bool), typeof(PatrolListViewModel), new UIPropertyMetadata(false));

        public bool IsStatePlay
        {
            get { return (bool)this.GetValue(IsStatePlayProperty); }
            set { this.SetValue(IsStatePlayProperty, value); }
        }

        #endregion  // IsStatePlay

        #region IsStatePause

        public static readonly DependencyProperty IsStatePauseProperty =
            DependencyProperty.Register("IsStatePause", typeof(bool), typeof(PatrolListViewModel), new UIPropertyMetadata(false));

        public bool IsStatePause
        {
            get { return (bool)this.GetValue(IsStatePauseProperty); }
            set { this.SetValue(IsStatePauseProperty, value); }
        }

        #endregion  // IsStatePause

        #region IsStateStop

        public static readonly DependencyProperty IsStateStopProperty =
            DependencyProperty.Register("IsStateStop", typeof(bool), typeof(PatrolListViewModel), new UIPropertyMetadata(false));

        public bool IsStateStop
        {
            get { return (bool)this.GetValue(IsStateStopProperty); }
            set { this.SetValue(IsStateStopProperty, value); }
        }

        #endregion  // IsStateStop

        #region IsStateLoop

        /// <summary>
        /// Unlike the other flags, this one has a change callback, so every write, whether from the
        /// loop command or from the configuration restore, is pushed into the selected patrol.
        /// </summary>
        public static readonly DependencyProperty IsStateLoopProperty =
            DependencyProperty.Register("IsStateLoop", typeof(bool), typeof(PatrolListViewModel), new UIPropertyMetadata(false, IsLoopPropertyChangedCallback));

        public bool IsStateLoop
        {
            get { return (bool)this.GetValue(IsStateLoopProperty); }
            set { this.SetValue(IsStateLoopProperty, value); }
        }

        /// <summary>
        /// WPF hands over the owning object as a DependencyObject. The cast guards against a
        /// callback for any other type.
        /// </summary>
        private static void IsLoopPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PatrolListViewModel model = d as PatrolListViewModel;
            if (model != null)
            {
                model.OnIsLoopChanged();
            }
        }

        #endregion  // IsStateLoop

        #region StateText

        /// <summary>
        /// Set by SetStateText from the selection and state flags. While a wait entry runs,
        /// HandleWait overwrites it with a countdown.
        /// </summary>
        public static readonly DependencyProperty StateTextProperty =
            DependencyProperty.Register("StateText", typeof(string), typeof(PatrolListViewModel), new UIPropertyMetadata(string.Empty));

        public string StateText
        {
            get { return (string)this.GetValue(StateTextProperty); }
            set { this.SetValue(StateTextProperty, value); }
        }

        #endregion  // StateText

        #endregion  // dependency properties

        #region private members

        /// <summary>
        /// Maps a window number to the ID of the entity the patrol opened there. An entity is
        /// recorded only when it was not already open, so layers the user opened are never closed
        /// by the patrol.
        /// </summary>
        private readonly Dictionary<int, long> _patrolActionsOpened = new Dictionary<int, long>();
        /// <summary>
        /// When set, this takes over every entry type except control points and waits. It stays
        /// null when only the parameterless constructor runs.
        /// </summary>
        private readonly PatrolStepHandler _patrolStepHandler;

        /// <summary>
        /// Guid.Empty stands for no selection. It is stored in the configuration, which the restore
        /// then treats as nothing to resume, and it makes UpdateAndAnnounceEvent find no
        /// installation.
        /// </summary>
        private Guid SelectedEntryInstallationID
        {
            get
            {
                if (this.SelectedEntry != null)
                {
                    return this.SelectedEntry.InstallationID;
                }

                return Guid.Empty;
            }
        }

        /// <summary>
        /// -1 stands for no selection, matching the patrolID &lt;= 0 test in
        /// UpdateStateFromConfiguration.
        /// </summary>
        private long SelectedEntryID
        {
            get
            {
                if (this.SelectedEntry != null)
                {
                    return this.SelectedEntry.ID;
                }

                return -1;
            }
        }

        #endregion  // private members

        #region constructor

        /// <summary>
        /// A patrol list whose entries are shown by the step handler.
        /// </summary>
        public PatrolListViewModel(PatrolStepHandler patrolStepHandler) : this()
        {
            // The chained this() has already run, including the configuration restore, so the step
            // handler is not yet assigned during that restore.
            _patrolStepHandler = patrolStepHandler;
        }

        public PatrolListViewModel()
        {
            this.StartCommand = new RelayCommand(obj => this.ExecuteStartCommand(), obj => this.IsStartCommandEnabled());
            this.PauseCommand = new RelayCommand(obj => this.ExecutePauseCommand(), obj => this.IsPauseCommandEnabled());
            this.StopCommand = new RelayCommand(obj => this.ExecutStopCommand(), obj => this.IsStopCommandEnabled());
            this.StepForwardCommand = new RelayCommand(obj => this.ExecuteStepForwardCommand(), obj => this.IsStepForwardCommandEnabled());
            this.StepBackwardCommand = new RelayCommand(obj => this.ExecuteStepBackwardCommand(), obj => this.IsStepBackwardCommandEnabled());
            this.LoopCommand = new RelayCommand(obj => this.ExecuteLoopCommand(), obj => this.IsLoopCommandEnabled());

            // Starts in the stopped state. With no selection yet, SetStateText shows the
            // none-selected text.
            this.IsStatePause = false;
            this.IsStatePlay = false;
            this.IsStateStop = true;
            this.SetStateText();

            // The timer is created without a due time, so it stays idle until StartTimer calls
            // Change.
            _timer = new Timer(TimerOnElapsed);

            // May select a patrol from the stored configuration and start it, if a matching
            // element is already in Elements.
            this.UpdateStateFromConfiguration();
        }

        #endregion  // constructor

        #region public methods

        #region parameter updates

        /// <summary>
        /// Called at the end of every command, so the configuration mirrors the last command. After
        /// Stop the selection is null, so Guid.Empty and -1 are stored and the next restore does
        /// nothing.
        /// </summary>
        private void UpdateConfiguration()
        {
            ConfigurationManager.Conf.SelectedPatrolInstallationID = this.SelectedEntryInstallationID;
            ConfigurationManager.Conf.SelectedPatrolID = this.SelectedEntryID;
            ConfigurationManager.Conf.SelectedPatrolLoopEnabled = this.IsStateLoop;
            ConfigurationManager.Conf.SelectedPatrolStateRunning = this.IsStatePlay;
        }

        /// <summary>
        /// Reads back what UpdateConfiguration stored. The loop does not break, so every element
        /// matching the installation and ID is selected, and started if the patrol was running.
        /// </summary>
        private void UpdateStateFromConfiguration()
        {
            var installationID = ConfigurationManager.Conf.SelectedPatrolInstallationID;
            var patrolID = ConfigurationManager.Conf.SelectedPatrolID;
            var isLooping = ConfigurationManager.Conf.SelectedPatrolLoopEnabled;
            var isRunning = ConfigurationManager.Conf.SelectedPatrolStateRunning;

            // For example, a stored ID of -1 after a Stop or an empty installation returns at once
            // and leaves the list unselected.
            if(installationID.Equals(Guid.Empty) || patrolID <= 0)
                return;

            foreach(var pvm in Elements)
            {
                if(pvm.InstallationID.Equals(installationID) && pvm.ID == patrolID)
                {
                    this.SelectedEntry = pvm;
                    this.IsStateLoop = isLooping;
                    if (isRunning)
                        this.ExecuteStartCommand();
                }
            }
        }

        #endregion

        #region Ending a patrol by a change in the alarm list

        /// <summary>
        /// Restarts a patrol from scratch. Stopping first closes the windows the previous run
        /// opened and clears the selection. Only then is the requested patrol selected and started.
        /// An unknown installation/ID pair leaves the current patrol untouched.
        /// </summary>
        /// <summary>
        /// Stops the patrol when it is the one selected.
        /// </summary>
        public void StopPatrol(Guid installationID, long patrolID)
        {
            // Acts only when the given pair is the current selection; otherwise the call does
            // nothing. The stop also clears the selection and closes the patrol's windows.
            if (SelectedEntry != null && SelectedEntryInstallationID.Equals(installationID) && SelectedEntryID == patrolID)
            {
                this.ExecutStopCommand();
            }
        }

        /// <summary>
        /// Selects the patrol to start once the active alarm has ended.
        /// </summary>
        public void WaitPatrol(Guid installationID, long patrolID)
        {
            // An unknown pair returns before anything changes. A known one is only selected and
            // armed for AlarmDeactivated, which starts it once the selection still matches.
            PatrolViewModel pvm = this.Elements.Find(p => p.InstallationID.Equals(installationID) && p.ID == patrolID);
            if (pvm == null)
            {
                return;
            }

            this.SelectedEntry = pvm;
            this._restartPatrolAfterAlarm = true;
            this._patrolOnAlarmStart = new EntityIdentifier(installationID, patrolID);
        }

        public void StartPatrol(Guid installationID, long patrolID)
        {
            // Returns before stopping when the pair is unknown, so the running patrol keeps going.
            PatrolViewModel pvm = this.Elements.Find(p => p.InstallationID.Equals(installationID) && p.ID == patrolID);
            if (pvm == null)
            {
                return;
            }

            // Stop must run while the old patrol is still selected: its stop event and the closing
            // of its windows both use the current selection's installation.
            this.ExecutStopCommand();
            this.SelectedEntry = pvm;
            this.ExecuteStartCommand();
        }

        #endregion

        #region events handlers & callbacks

        /// <summary>
        /// Fills the event from the selected patrol's installation: a fresh event ID, the patrol ID
        /// as source and the current user as cause. With no selection or an unknown installation,
        /// the event is dropped without being announced.
        /// </summary>
        private void UpdateAndAnnounceEvent(ClientEvent evt)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(this.SelectedEntryInstallationID);
            if (installation != null)
            {
                evt.EventID = installation.EntityAgent.NextId;
                evt.SourceID = this.SelectedEntryID;
                evt.CauseID = installation.AuthAgent.CurrentUserID;
                evt.ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;
                installation.Announce(evt);
            }
        }

        internal void AlarmActivated()
        {
            // Alarm notifications may arrive on other threads. The dependency properties touched
            // below must be set on the dispatcher thread, so the call is re-run there
            // synchronously.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(this.AlarmActivated);
                return;
            }

            // Only a running patrol is recorded for restart. A paused or stopped patrol stays as
            // it is when the alarm ends.
            if (this.IsStatePlay)
            {
                this._restartPatrolAfterAlarm = true;
                this._patrolOnAlarmStart = new EntityIdentifier(this.SelectedEntryInstallationID, SelectedEntryID);
                this.ExecutePauseCommand();
            }
        }

        internal void AlarmDeactivated()
        {
            // Restarts only if the patrol recorded at alarm start is still selected. StartPatrol
            // stops it first, which closes its windows, and then starts it from the beginning.
            if (_restartPatrolAfterAlarm && SelectedEntry != null &&
                SelectedEntryInstallationID == _patrolOnAlarmStart.InstallationID &&
                SelectedEntry.ID == _patrolOnAlarmStart.EntityID)
            {
                this.StartPatrol(_patrolOnAlarmStart.InstallationID, _patrolOnAlarmStart.EntityID);
            }

            // Cleared in every case, so one alarm leads to at most one restart.
            _restartPatrolAfterAlarm = false;
        }

        #endregion  // events handlers & callbacks

        #endregion  // public methods

        #region private methods

        /// <summary>
        /// Delay in milliseconds between one entry and the next while playing.
        /// </summary>
        private const int TimerIntervalBetweenEntries = 100;
        private readonly Timer _timer;
        /// <summary>
        /// Overwritten with each wait entry's time when that wait begins. The ten-second value
        /// stands until then.
        /// </summary>
        private TimeSpan _waitDuration = TimeSpan.FromSeconds(10);
        /// <summary>
        /// MinValue keeps IsInWaitState false until the first wait entry starts.
        /// </summary>
        private DateTime _waitStarted = DateTime.MinValue;
        private EntityIdentifier _patrolOnAlarmStart;
        private bool _restartPatrolAfterAlarm;

        /// <summary>
        /// The guard keeps a paused or stopped patrol from rearming. Callers can therefore rearm
        /// without checking the state themselves.
        /// </summary>
        private void StartTimerWhenPlaying(int interval)
        {
            if (IsStatePlay)
            {
                StartTimer(interval);
            }
        }

        private void StartTimer(int interval)
        {
            // A period of Timeout.Infinite makes each arming fire once, so every tick must rearm
            // the timer explicitly.
            _timer.Change(interval, Timeout.Infinite);
        }

        private void StopTimer()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void TimerOnElapsed(object state)
        {
            // The threading timer fires on a pool thread. The tick is moved to the dispatcher
            // because it reads dependency properties and changes the selection.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action<object>)TimerOnElapsed, state);
                return;
            }

            // Disarms first, so a tick that returns without rearming leaves the patrol idle.
            StopTimer();

            // The selected patrol is still loading in OnChange. The timer polls every 100 ms while
            // playing until Init has run.
            if (SelectedEntry != null && !SelectedEntry.IsInitialized)
            {
                this.StartTimerWhenPlaying(TimerIntervalBetweenEntries);
                return;
            }

            if (IsStatePlay)
            {
                if (IsInWaitState())
                {
                    // During a wait, the tick only refreshes the countdown and rearms the timer.
                    // It does not step.
                    HandleWait(GetCurrentWaitEntry());
                }
                else
                {
                    // A successful step does not rearm the timer here;
                    // PatrolViewModelOnSelectedItemChanged does that for the new entry. A false
                    // return pauses the patrol.
                    if (SelectedEntry != null && !SelectedEntry.StepForward(IsStatePlay))
                    {
                        ExecutePauseCommand();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is selected, no entry is current, or the current entry is not
        /// a wait.
        /// </summary>
        private PatrolWaitEntry GetCurrentWaitEntry()
        {
            if (SelectedEntry != null)
            {
                PatrolEntryViewModel vm = SelectedEntry.SelectedPatrolEntryViewModel;
                if (vm != null)
                {
                    return vm.Model as PatrolWaitEntry;
                }
            }
            return null;
        }

        private bool IsInWaitState()
        {
            // For example, a wait that started at 12:00:00 with 5000 ms counts as active until
            // 12:00:05. After that the next tick steps forward instead.
            return GetCurrentWaitEntry() != null && _waitStarted + _waitDuration > DateTime.Now;
        }

        private void PatrolViewModelOnSelectedItemChanged()
        {
            if (this.SelectedEntry != null)
            {
                bool startTimer = true;
                PatrolEntryViewModel vm = this.SelectedEntry.SelectedPatrolEntryViewModel;

                if (vm != null)
                {
                    // The control-point question is modal. Answering anything other than Yes
                    // pauses, and the pause makes the StartTimerWhenPlaying call at the end do
                    // nothing.
                    if (vm.Model is PatrolControlPointEntry)
                    {
                        if (!HandleControlPoint((PatrolControlPointEntry)vm.Model))
                            this.ExecutePauseCommand();
                    }
                    else if (vm.Model is PatrolWaitEntry)
                    {
                        // A wait arms its own timer through HandleWait, so the generic 100 ms
                        // rearm below is skipped.
                        startTimer = false;
                        // When stepping manually the patrol is not playing. The wait entry is then
                        // only shown and no countdown starts.
                        if (this.IsStatePlay)
                        {
                            var wait = (PatrolWaitEntry)vm.Model;
                            // Times are in milliseconds. For example, UseDefaultTime with a patrol
                            // default of 3000 gives a three-second wait; otherwise the entry's own
                            // Time is used.
                            _waitDuration = TimeSpan.FromMilliseconds(wait.UseDefaultTime ? this.SelectedEntry.DefaultWaitTime : ((PatrolWaitEntry)vm.Model).Time);
                            _waitStarted = DateTime.Now;
                            this.HandleWait((PatrolWaitEntry)vm.Model);
                        }
                    }
                    else if (_patrolStepHandler != null)
                    {
                        // Actions, layers, cameras, layouts and presets are shown by the step handler.
                        _patrolStepHandler.Handle(SelectedEntryInstallationID, vm.Model);
                    }
                    else if (vm.Model is PatrolActionEntry)
                    {
                        // This branch and the ones below are reached only when no step handler was
                        // supplied.
                        this.HandleAction((PatrolActionEntry)vm.Model);
                    }
                    else if (vm.Model is PatrolLayerEntry)
                    {
                        HandleShowEntity(((PatrolLayerEntry)vm.Model).LayerID, ((PatrolLayerEntry)vm.Model).Window);
                    }
                    else if (vm.Model is PatrolCameraEntry)
                    {
                        HandleShowEntity(((PatrolCameraEntry)vm.Model).CameraID, ((PatrolCameraEntry)vm.Model).Window);
                    }
                    else if (vm.Model is PatrolLayoutEntry)
                    {
                        HandleShowEntity(((PatrolLayoutEntry)vm.Model).LayoutID, ((PatrolLayoutEntry)vm.Model).Window);
                    }
                    else if (vm.Model is PatrolDigitalPresetEntry)
                    {
                        HandleShowEntity(((PatrolDigitalPresetEntry)vm.Model).DigitalPresetID, ((PatrolDigitalPresetEntry)vm.Model).Window);
                    }
                    
                    // Rearms after a control point, action or shown entity. This does nothing when
                    // the patrol is not playing.
                    if (startTimer)
                        this.StartTimerWhenPlaying(TimerIntervalBetweenEntries);
                }
            }
        }

        private bool HandleControlPoint(PatrolControlPointEntry entry)
        {
            // Blocks the UI thread until the user answers.
            string message = string.Format(Resource1.PatrolControlPointMessage, SelectedEntry.Text, entry.Name);
            string description = Resource1.PatrolControlPointDescription;
            VmsDialogResult result = VmsDialogs.ShowQuestion(message, description, false);
            // The event is announced whatever the answer.
            if (InstallationManager.GetInstance().GetInstallation(SelectedEntryInstallationID) != null)
            {
                var ev = new ClientPatrolControlPoint();
                ev.Name = entry.Name;
                this.UpdateAndAnnounceEvent(ev);
            }
            // Only Yes lets the patrol continue.
            return result == VmsDialogResult.Yes;
        }

        private void HandleWait(PatrolWaitEntry entry)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action<PatrolWaitEntry>)HandleWait, entry);
                return;
            }

            // Negative once the wait deadline has passed. The next tick then finds IsInWaitState
            // false and steps forward.
            TimeSpan remaining = _waitStarted + _waitDuration - DateTime.Now;
            if (remaining.TotalMilliseconds < 0)
            {
                this.StartTimerWhenPlaying(TimerIntervalBetweenEntries);
            }
            else
            {
                StateText = string.Format(Resource1.PatrolSelectedWithTimer, SelectedEntry.Text, (int)remaining.TotalSeconds);
                // Uses the millisecond component rather than the total, so the timer fires at the
                // next whole-second boundary and refreshes the countdown. For example, 4.250 s
                // remaining shows 4 and fires in 251 ms; then 3.999 s remaining shows 3 and fires
                // in 1000 ms.
                this.StartTimerWhenPlaying(remaining.Milliseconds + 1);
            }
        }

        private void HandleAction(PatrolActionEntry entry)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(SelectedEntry.InstallationID);

            // Triggers the action in the background. Nothing waits for the task or reads its
            // outcome.
            var triggerActionTask = new Task(() => installation.EntityAgent.TriggerAction(entry.ActionID));
            triggerActionTask.Start();
        }

        private void HandleShowEntity(long entityID, int window)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(SelectedEntry.InstallationID);

            // The window number travels as the task's AsyncState, so the continuation knows where
            // to show the loaded entity.
            var getEntityTask = new Task<LightweightEntity>(delegate (Object obj) { return installation.EntityAgent.GetLightweightEntity(entityID); }, window);
            getEntityTask.ContinueWith(this.GetLightweightEntityByIDCallback);
            getEntityTask.Start();
        }

        private void GetLightweightEntityByIDCallback(Task<LightweightEntity> task)
        {
            // Continuations run on a pool thread. Grid layers and the window map must only be
            // touched on the dispatcher thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action<Task<LightweightEntity>>)GetLightweightEntityByIDCallback, task);
                return;
            }

            if (task.Exception != null)
            {
                Log.Info("GetLightweightEntityByIDCallback", "GetLightweightEntity threw " + task.Exception);
                return;
            }

            if (task.Result == null)
            {
                Log.Info("GetLightweightEntityByIDCallback", "GetLightweightEntity returned null");
                return;
            }

            var entity = task.Result;
            var window = (int)task.AsyncState;
            var profile = InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EventAgent.GetCurrentUserProfile();
            bool displaymappingFound = false;

            long targetDisplayModule = -1;
            // In video-wall mode the window number selects a display module. For example, window 2
            // with mappings 1→7 and 2→9 gives module 9. No match with a default of 5 gives 5; a
            // default of 0 leaves -1, and the entity is then shown locally.
            if (ApplicationViewModel.ViewModel.IsVideowallDispatcherMode)
            {
                foreach (var displaymapping in profile.DisplayMappings)
                {
                    if (displaymapping.PopUpDisplay == window)
                    {
                        displaymappingFound = true;
                        targetDisplayModule = displaymapping.DisplayModuleID;
                        break;
                    }
                }
                if (!displaymappingFound && profile.DefaultDisplayMapping.DisplayModuleID > 0)
                {
                    targetDisplayModule = profile.DefaultDisplayMapping.DisplayModuleID;
                }
            }

            long oldPatrolActionEntity = -1;
            // The window's previous patrol entity is taken out of the map here and closed further
            // down, once the new one has been handled.
            if (_patrolActionsOpened.ContainsKey(window))
            {
                oldPatrolActionEntity = _patrolActionsOpened[window];
                _patrolActionsOpened.Remove(window);
            }

            bool entityAlreadyOpened = false;
            // An entity counts as already open either as a 1x1 layer holding only that entity or
            // as a layer that is the entity itself.
            foreach (GridLayerViewModel layer in ApplicationViewModel.ViewModel.GetAllOpenGridLayers())
            {
                if (layer.InstallationID.Equals(entity.InstallationID) && layer.Is1x1Layer)
                {
                    var glay = layer.Entity as GridLayerEntity;
                    if (glay != null && glay.GridElements.Count == 1 && glay.GridElements[0].ID == entity.ID)
                    {
                        entityAlreadyOpened = true;
                        break;
                    }
                }

                if (layer.InstallationID.Equals(entity.InstallationID) && layer.EntityID == entity.ID)
                {
                    entityAlreadyOpened = true;
                    break;
                }
            }

            // Only entities the patrol opened itself are recorded, so a stop or the next entry
            // never closes a layer the user opened.
            if (!entityAlreadyOpened)
            {
                if (this._patrolActionsOpened.ContainsKey(window))
                {
                    this._patrolActionsOpened[window] = entity.ID;
                }
                else
                {
                    this._patrolActionsOpened.Add(window, entity.ID);
                }
            }

            if (oldPatrolActionEntity != -1)
            {
                ApplicationViewModel.ViewModel.RemoveAndDisposeGridLayer(entity.InstallationID, oldPatrolActionEntity,
                    DisplayMode.OnYouScreenStayOpen);
            }

            if (ApplicationViewModel.ViewModel.IsVideowallDispatcherMode && targetDisplayModule != -1)
            {
                GridLayerEntity layer = null;
                // The video wall takes grid layers. Any other entity is wrapped in a one-cell
                // layer; a grid layer is loaded in full, synchronously on this thread, and is not
                // sent if the load fails.
                if (entity.Type != EntityType.GridLayer)
                {
                    layer = GridLayerEntity.Create1X1Layer(entity);
                }
                else
                {
                    var result = InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(entity.ID);

                    if (result.Result == Error.OK)
                    {
                        layer = result.ReturnValue as GridLayerEntity;
                    }
                }
                if (layer != null && targetDisplayModule != -1)
                {
                    ApplicationViewModel.ViewModel.SendLayerToVideoWall(layer, layer.InstallationID, -1,
                        targetDisplayModule);
                }
            }
            else
            {
                // Digital presets are shown through their logical parent; all other entities open
                // as grid layers in the given window.
                if (entity.Type == EntityType.DigitalPreset)
                {
                    ApplicationViewModel.ViewModel.ShowDigitalPreset(entity.InstallationID, entity.LogicalParentID, entity.ID, DisplayMode.OnYouScreenStayOpen, window);
                }
                else
                {
                    ApplicationViewModel.ViewModel.ShowGridLayer(entity.InstallationID, entity.ID,
                    DisplayMode.OnYouScreenStayOpen, window);
                }
            }
        }

        /// <summary>
        /// Checks the states in a fixed order: no selection, stopped, paused, playing. If no flag
        /// is set, the text is left as it was.
        /// </summary>
        private void SetStateText()
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action)SetStateText);
                return;
            }

            if (this.SelectedEntry == null)
            {
                StateText = Resource1.PatrolNoneSelected;
            }
            else if (IsStateStop)
            {
                StateText = String.Format(Resource1.PatrolSelected, SelectedEntry.Text);
            }
            else if (IsStatePause)
            {
                StateText = String.Format(Resource1.PatrolPaused, SelectedEntry.Text);
            }
            else if (IsStatePlay)
            {
                StateText = String.Format(Resource1.PatrolStarted, SelectedEntry.Text);
            }
        }

        #endregion  // private methods

        #region command implementations

        /// <summary>
        /// All six enable checks apply the same rule: a patrol must be selected.
        /// </summary>
        private bool IsStartCommandEnabled()
        {
            return this.SelectedEntry != null;
        }

        /// <summary>
        /// Arms the first tick after 100 ms; that tick steps to the next entry once the patrol has
        /// loaded. The running flag is stored, so a later restore starts the patrol again.
        /// </summary>
        private void ExecuteStartCommand()
        {
            IsStatePause = false;
            IsStatePlay = true;
            IsStateStop = false;
            SetStateText();
            ClientPatrolStarted evt = new ClientPatrolStarted();
            this.UpdateAndAnnounceEvent(evt);
            this.StartTimerWhenPlaying(TimerIntervalBetweenEntries);

            UpdateConfiguration();
        }

        private bool IsPauseCommandEnabled()
        {
            return this.SelectedEntry != null;
        }

        /// <summary>
        /// Stops the timer but keeps the wait start time. Because waits are measured by wall clock,
        /// time spent paused counts: a 10-second wait paused after 3 seconds for 20 seconds ends on
        /// the first tick after resuming.
        /// </summary>
        private void ExecutePauseCommand()
        {
            IsStatePause = true;
            IsStatePlay = false;
            IsStateStop = false;
            this.StopTimer();
            this.SetStateText();
            var evt = new ClientPatrolPaused();
            this.UpdateAndAnnounceEvent(evt);

            UpdateConfiguration();
        }

        private bool IsStopCommandEnabled()
        {
            return this.SelectedEntry != null;
        }

        private void ExecutStopCommand()
        {
            // Announced before the selection is cleared, since UpdateAndAnnounceEvent needs the
            // selected patrol's installation.
            var evt = new ClientPatrolStopped();
            this.UpdateAndAnnounceEvent(evt);
            IsStatePause = false;
            IsStatePlay = false;
            IsStateStop = true;
            this.StopTimer();

            _patrolStepHandler?.PatrolStopped(SelectedEntryInstallationID);
            // Every recorded window is closed under the selected patrol's installation ID.
            _patrolActionsOpened.ForEach((windowId) =>
            {
                ApplicationViewModel.ViewModel.RemoveAndDisposeGridLayer(SelectedEntryInstallationID, windowId.Value, DisplayMode.OnYouScreenStayOpen);
            });

            // Clearing the selection makes the stored configuration empty. The next restore
            // therefore resumes nothing.
            this.SelectedEntry = null;
            this._patrolActionsOpened.Clear();

            SetStateText();

            UpdateConfiguration();
        }

        private bool IsStepForwardCommandEnabled()
        {
            return this.SelectedEntry != null;
        }

        /// <summary>
        /// Pausing first means false is passed to StepForward. The entry callback then shows the
        /// new entry without rearming the timer or starting a wait.
        /// </summary>
        private void ExecuteStepForwardCommand()
        {
            if (IsStatePlay)
            {
                this.ExecutePauseCommand();
            }

            this.SelectedEntry.StepForward(IsStatePlay);
        }

        private bool IsStepBackwardCommandEnabled()
        {
            return this.SelectedEntry != null;
        }

        /// <summary>
        /// Same as stepping forward: a running patrol is paused before moving back one entry.
        /// </summary>
        private void ExecuteStepBackwardCommand()
        {
            if (IsStatePlay)
            {
                this.ExecutePauseCommand();
            }

            this.SelectedEntry.StepBackward(IsStatePlay);
        }

        private bool IsLoopCommandEnabled()
        {
            return this.SelectedEntry != null;
        }

        private void ExecuteLoopCommand()
        {
            // The change callback on IsStateLoop pushes the new value into the selected patrol.
            IsStateLoop = !IsStateLoop;

            UpdateConfiguration();
        }

        private void RaiseExecuteChangedOnCommands()
        {
            // The null checks let this run even when the commands have not been created.
            if (StartCommand != null) StartCommand.FireCanExecuteChanged();
            if (PauseCommand != null) PauseCommand.FireCanExecuteChanged();
            if (StopCommand != null) StopCommand.FireCanExecuteChanged();
            if (StepBackwardCommand != null) StepBackwardCommand.FireCanExecuteChanged();
            if (StepForwardCommand != null) StepForwardCommand.FireCanExecuteChanged();
            if (LoopCommand != null) LoopCommand.FireCanExecuteChanged();
        }

        #endregion  // command implementations

        #region private methods

        /// <summary>
        /// Without a selection the value stays only in the dependency property.
        /// GetHeavyweightEntityByIDCallback applies it when a patrol finishes loading.
        /// </summary>
        private void OnIsLoopChanged()
        {
            if (this.SelectedEntry != null)
            {
                this.SelectedEntry.LoopEnabled = IsStateLoop;
            }
        }

        protected override void OnChange()
        {
            // Base-class notifications may come from other threads, so the reset is moved to the
            // dispatcher thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action) OnChange);
                return;
            }

            base.OnChange();
            // Resets to stopped without announcing an event or closing windows the patrol opened.
            this.IsStatePause = false;
            this.IsStatePlay = false;
            this.IsStateStop = true;
            if (this.SelectedEntry != null)
            {
                var agent = InstallationManager.GetInstance().GetInstallation(this.SelectedEntry.InstallationID).EntityAgent;
                var id = SelectedEntry.ID;

                // The wait cursor stays until the load callback resets it, on success or on an
                // error result.
                DelegateUtils.SetWaitCursor();
                // Loads the full patrol in the background. Until Init runs, ticks only poll,
                // because the entry reports itself as not initialized.
                var loadGridLayerTask = new Task<MethodResult<Patrol>>(() => agent.GetHeavyweightEntityByID<Patrol>(id));
                loadGridLayerTask.ContinueWith(GetHeavyweightEntityByIDCallback);
                loadGridLayerTask.Start();
            }
            else
            {
                SetStateText();
                RaiseExecuteChangedOnCommands();
            }
        }

        private void GetHeavyweightEntityByIDCallback(Task<MethodResult<Patrol>> task)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action<Task<MethodResult<Patrol>>>)GetHeavyweightEntityByIDCallback, task);
                return;
            }
            // Resets the cursor before the result is checked, so an error result also restores it.
            DelegateUtils.ResetWaitCursor();

            MethodResult<Patrol> result = task.Result;
            if (result.Result != Error.OK)
            {
                // On failure the state text and command states are left as they were.
                Log.Info("GetHeavyweightEntityByIDCallback", "Could not load entity: " + result.Result);
                return;
            }

            Patrol patrol = result.ReturnValue;
            // The selection may have changed while loading. A result for any other patrol is
            // dropped.
            if (this.SelectedEntry != null
                && this.SelectedEntry.InstallationID == patrol.InstallationID
                && this.SelectedEntry.ID == patrol.ID)
            {
                this.SelectedEntry.Init(patrol);
                this.SelectedEntry.LoopEnabled = this.IsStateLoop;
                // Wired after Init, so steps only reach the entry callback once the patrol is
                // loaded.
                this.SelectedEntry.SelectedEntryChanged = PatrolViewModelOnSelectedItemChanged;
            }

            SetStateText();
            RaiseExecuteChangedOnCommands();
        }

        /// <summary>
        /// Adds only the patrols listed in the current user's profile. Patrols whose installation
        /// and ID are already in Elements are skipped.
        /// </summary>
        protected override void AddInstallation(Guid installationID)
        {
            // Subscribes to the installation's profile and event notifications each time it is
            // called. The patrol list is fetched synchronously.
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            IEntityAgent agent = installation.EntityAgent;
            installation.ProfileChanged += PatrolListViewModel_ProfileChanged;
            installation.HeavyweightEventReceived += PatrolListViewModel_HeavyweightEventReceived;

            List<LightweightEntity> patrols = agent.GetLightweightEntitiesByType(EntityType.Patrol);
            var currentUsersProfile = installation.CurrentUserProfile;

            foreach (var patrol in patrols)
            {
                if (currentUsersProfile.PatrolIDs.Contains(patrol.ID) && Elements.Find(p => p.ID == patrol.ID && p.InstallationID.Equals(installationID)) == null)
                {
                    Elements.Add(new PatrolViewModel(patrol));
                }
            }
        }

        private void PatrolListViewModel_HeavyweightEventReceived(HeavyweightEvent evt)
        {
            // Updates are matched by source ID alone, and only the selected patrol is reloaded.
            if (evt.Type == EventType.EntityUpdated)
            {
                var model = Elements.Find(p => p.ID == evt.SourceID);
                if (model != null)
                {
                    UpdateElements(model);
                }
            }

            if (evt.Type == EventType.EntityDeleted)
            {
                // Only the delete branch is marshalled. It removes the first element with that ID
                // from Elements on the dispatcher thread.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke((Action<HeavyweightEvent>)PatrolListViewModel_HeavyweightEventReceived, evt);
                    return;
                }

                foreach (var patrol in Elements)
                {
                    if (patrol.ID == evt.SourceID)
                    {
                        Elements.Remove(patrol);
                        break;
                    }
                }
            }
        }

        private void UpdateElements(PatrolViewModel model)
        {
            // The reload goes through OnChange, so an update to the selected patrol resets it to
            // stopped. For example, an edit to patrol 7 while it plays stops it and reloads its
            // entries.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action<PatrolViewModel>)UpdateElements, model);
                return;
            }

            if (model.ID == SelectedEntryID)
            {
                OnChange();
            }
        }

        private void PatrolListViewModel_ProfileChanged(Profile newProfile, Profile oldProfile)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action<Profile, Profile>)PatrolListViewModel_ProfileChanged, newProfile, oldProfile);
                return;
            }

            bool patrolIDsChanged;
            // The list is rebuilt when there was no old profile, when the counts differ, or when
            // the sets differ. For example, old {1,2} and new {2,1} count as unchanged, while new
            // {1,3} counts as changed.
            if (oldProfile == null)
            {
                patrolIDsChanged = true;
            }
            else if (newProfile.PatrolIDs.Count != oldProfile.PatrolIDs.Count)
            {
                patrolIDsChanged = true;
            }
            else
            {
                var newIds = new HashSet<long>(newProfile.PatrolIDs.Cast<long>());
                var oldIds = new HashSet<long>(oldProfile.PatrolIDs.Cast<long>());
                patrolIDsChanged = !newIds.SetEquals(oldIds);
            }

            if (patrolIDsChanged)
            {
                // Only the new profile's installation's patrols are rebuilt.
                foreach (var old in Elements.Where(p => p.InstallationID.Equals(newProfile.InstallationID)).ToList())
                {
                    Elements.Remove(old);
                }

                // Unlike AddInstallation, this rebuild does not check for existing elements; all
                // of this installation's elements were removed just above.
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(newProfile.InstallationID);
                List<LightweightEntity> patrols = installation.EntityAgent.GetLightweightEntitiesByType(EntityType.Patrol);

                foreach (var patrol in patrols) {
                    if (newProfile.PatrolIDs.Contains(patrol.ID)) {
                        Elements.Add(new PatrolViewModel(patrol));
                    }
                }
            }
        }

        protected override void RemoveInstallation(Guid installationID)
        {
            // Drops a selection that belongs to the removed installation, without announcing a
            // stop or closing the patrol's windows, before the base class removes its entries.
            if (this.SelectedEntry != null)
            {
                if (this.SelectedEntry.InstallationID.Equals(installationID))
                {
                    this.SelectedEntry = null;
                }
            }

            base.RemoveInstallation(installationID);
        }

        #endregion  // private methods
    }
}
