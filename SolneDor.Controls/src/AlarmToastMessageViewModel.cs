/*
 * Keeps a toast listing the triggered alarms in step with the main window's alarm list, opening
 * and closing it as that list changes. Each change event notes whether an alarm was added and asks
 * for a deferred run, so a burst of changes ends in one refresh that copies the whole list on the
 * UI thread. After the refresh, an empty list closes the toast, and a non-empty list opens it only
 * if an add came in since the last refresh. Open is skipped while the toast is already open, while
 * alarm toasts are disabled in configuration, or during the snooze time after the last close;
 * Close starts that snooze time. Init must run before the custom button works, because the command
 * is created there.
 */
using GalaSoft.MvvmLight.Ioc;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace SolneDor.Controls
{
    public class AlarmToastMessageViewModel : ToastMessageViewModel
    {
        #region private Fields

        /// <summary>
        /// Set when an Add is seen and cleared after each deferred refresh; removals alone
        /// therefore never reopen the toast.
        /// </summary>
        private bool _newAlarm;
        private AlarmViewModel _selectedAlarm;
        private Action<TriggeredAlarm> _editCallback;
        /// <summary>
        /// Merges repeated requests from OnAlarmCollectionChanged into later calls of
        /// DelayedAlarmCollectionChanged; it is disposed in Dispose.
        /// </summary>
        private readonly IDelayedExecution _delayedExecution;

        #endregion private Fields

        #region public Properties
        /// <summary>
        /// Rebuilt as a whole from the main alarm list on each deferred refresh, not patched per
        /// change.
        /// </summary>
        public ObservableCollection<AlarmViewModel> AlarmsBinding { get; private set; }

        public AlarmViewModel SelectedAlarm
        {
            get { return _selectedAlarm; }
            set { Set(ref _selectedAlarm, value); }
        }

        public RelayCommand EditAlarmCommand { get; private set; }

        #endregion public Properties

        #region public Methods

        /// <summary>
        /// editCallback receives the TriggeredAlarm to edit; if it is null, the edit button does
        /// nothing.
        /// </summary>
        public AlarmToastMessageViewModel(Action openViewCallback, Action closeViewCallback, Action<TriggeredAlarm> editCallback)
            : base(openViewCallback, closeViewCallback)
        {
            _newAlarm = false;
            OpenViewCallback = openViewCallback;
            CloseViewCallback = closeViewCallback;
            _editCallback = editCallback;

            // delay alarm collection change handler, because it then handles all bulk changes within the time of delay
            _delayedExecution = new DelayedExecutionWithTimer(DelayedAlarmCollectionChanged, 250, 100000);

            AlarmsBinding = new ObservableCollection<AlarmViewModel>();
            // This subscription keeps the view model reachable from the alarm list until Dispose
            // removes it.
            ApplicationViewModel.ViewModel.MainWindow.AlarmList.Elements.CollectionChanged += OnAlarmCollectionChanged;
            Caption = Resource1.ToastHeaderAlarmMessages;
            CustomButtonCaption = Resource1.ToastButtonAlarmMessagesEdit;

            // A failure to build the content control is only logged, which leaves CustomControl
            // unset while the view model stays usable.
            try
            {
                CustomControl = new AlarmToastMessageContentControl();
            }
            catch (Exception exception)
            {
                Log.Error(nameof(AlarmToastMessageViewModel), $"Error Initializing {nameof(AlarmToastMessageContentControl)}: {exception.Message}");
            }
        }

        /// <summary>
        /// Commands are built here, not in the constructor, so the custom button has no command
        /// until Init runs.
        /// </summary>
        public override Error Init()
        {
            InitCommands();
            ShowSnoozeTimeOptions = true;
            return base.Init();
        }

        #region Dispose

        public override void Dispose()
        {
            // Unsubscribing first stops new refresh requests before the timer is disposed.
            ApplicationViewModel.ViewModel.MainWindow.AlarmList.Elements.CollectionChanged -= OnAlarmCollectionChanged;
            base.Dispose();
            _delayedExecution.Dispose();
        }

        #endregion Dispose

        #endregion public Methods

        #region private Methods

        #region Commands

        private void InitCommands()
        {
            // The command parameter is ignored, because the alarm is taken from the selection.
            CustomCommand = new RelayCommand((param) => EditAlarmCommandHandler());
        }

        #endregion Commands

        /// <summary>
        /// Callback when alarms are added or removed from the main alarmlist
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAlarmCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On embedded configurations alarm changes are ignored, so the toast is never
            // refreshed or opened from here.
            if (ConfigurationManager.Conf.IsEmbedded)
            {
                return;
            }

            // Only additions mark the toast for opening; removals and resets still request a
            // refresh, which can close it.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this._newAlarm = true;
            }

            this._delayedExecution.RequestExecution();
        }

        private void DelayedAlarmCollectionChanged()
        {
            if (ConfigurationManager.Conf.IsEmbedded)
            {
                return;
            }

            // When CheckAccess fails, the method runs itself again through DelegateUtils and
            // returns, so the bound collection is changed only where access is granted.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(DelayedAlarmCollectionChanged);
                return;
            }

            AlarmsBinding.ClearAndAddRange(ApplicationViewModel.ViewModel.MainWindow.AlarmList.Elements);

            // alarms in list ?
            if (AlarmsBinding.Count == 0)
            {
                // autoclose
                DelegateUtils.BeginInvoke(Close);
                Close();
            }
            // open toast if a new alarm arrive …
            else if (_newAlarm)
            {
                DelegateUtils.BeginInvoke(Open);
                Open();
            }
            // The flag is cleared in every case. For example, if an alarm is added and removed
            // again within one delay, the refresh sees zero alarms, closes the toast and drops the
            // flag, so nothing opens later.
            _newAlarm = false;
        }

        /// <summary>
        /// Handles the EditAlarm command. Invokes the callback with the selected alarm or, if none is selected, the first one.
        /// </summary>
        private void EditAlarmCommandHandler()
        {
            var alarm = this.SelectedAlarm;

            if (alarm == null && AlarmsBinding.Count > 0)
            {
                alarm = AlarmsBinding[0];
            }

            // Trigger callback if available
            if (alarm != null && this._editCallback != null)
            {
                this._editCallback(alarm.TriggeredAlarm);
            }
        }
        #endregion private Methods

        protected override void Open()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(Open);
                return;
            }

            // TimeToSnooze is added as minutes to the last close. For example, with 5 and a close
            // at 10:00, a new alarm at 10:03 keeps the toast closed, while one at 10:06 opens it.
            if (IsOpen ||
                ConfigurationManager.Conf.DisableAlarmToastMessage ||
                LastOccurence.AddMinutes(TimeToSnooze) > DateTime.Now)
            {
                return;
            }

            // Each opening resets the snooze choice to the default, so a choice made before the
            // last close does not carry over.
            SelectedSnoozeTime = DefaultSnoozeTime;
            IsOpen = true;
            base.Open();
        }

        protected override void Close()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(Close);
                return;
            }

            if (!IsOpen)
            {
                return;
            }

            // A snooze choice of -1 turns the alarm toast off in configuration, which makes every
            // later Open return early; any other value turns it back on.
            ConfigurationManager.Conf.DisableAlarmToastMessage = TimeToSnooze == -1;
            // This starts the snooze window that Open compares against.
            LastOccurence = DateTime.Now;

            IsOpen = false;
            base.Close();
        }
    }
}
