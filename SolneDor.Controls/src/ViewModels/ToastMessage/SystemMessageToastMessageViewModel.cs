/*
 * Shows a toast for system messages that mirrors the main window's SystemEventList. Each change in
 * that list records whether items were added and requests a debounced refresh. The refresh copies
 * the list into SystemMessagesBinding, closes the toast when the list is empty, and opens it only
 * after an addition. Open respects the configured disable flag and the snooze window. Close stores
 * that flag and the time the snooze window starts from. In embedded configuration, list changes
 * are ignored.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls.ViewModels.SurveillanceMode;
using SolneDor.Controls.ViewModels.ToastMessage;
using SolneDor.Controls.ViewModels.Events;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.ToastMessage
{
    public class SystemMessageToastMessageViewModel : ToastMessageViewModel
    {
        /// <summary>
        /// Handle the new Event later to prevent flickering in the case that the notification is only
        /// supposed to change its content.
        /// </summary>
        private readonly IDelayedExecution _delayedExecution;

        /// <summary>
        /// Set only by Add notifications and cleared after every refresh, so removals and resets
        /// update the contents without reopening the toast.
        /// </summary>
        private bool _newMessage;

        public ObservableCollection<SystemEventViewModel> SystemMessagesBinding { get; private set; }

        public SystemMessageToastMessageViewModel(Action openViewCallback, Action closeViewCallback)
            : base(openViewCallback, closeViewCallback)
        {
            try
            {
                // If the content control cannot be created, the error is logged and construction
                // continues without it.
                CustomControl = new SystemMessageToastMessageContentControl();
            }
            catch (Exception ex)
            {
                Log.Error(nameof(SystemMessageToastMessageViewModel),
                    "Error Initializing " + nameof(SystemMessageToastMessageContentControl) + ": " + ex.Message);
            }

            _delayedExecution = new DelayedExecutionWithTimer(DelayedAlarmCollectionChanged, 250, 100000);

            SystemMessagesBinding = new ObservableCollection<SystemEventViewModel>();
            // Requires ApplicationViewModel.ViewModel.MainWindow to exist when this view model is
            // constructed.
            ApplicationViewModel.ViewModel.MainWindow.SystemEventList.Elements.CollectionChanged += OnSystemMessagesCollectionChanged;
            Caption = Resource1.ToastHeaderSystemMessages;
            SystemMessagesBinding = new ObservableCollection<SystemEventViewModel>();
            ShowSnoozeTimeOptions = true;
            CustomButtonCaption = Resource1.SystemRemoveSelected;
        }

        private bool _isEveryItemSelected;
        public bool IsEveryItemSelected
        {
            get { return _isEveryItemSelected; }
            set
            {
                // The main list's selection flag is pushed only when the value actually changes.
                if (Set(ref _isEveryItemSelected, value))
                {
                    if (value) ApplicationViewModel.ViewModel.MainWindow.SystemEventList.IsEveryItemSelected = true;
                    else ApplicationViewModel.ViewModel.MainWindow.SystemEventList.IsEveryItemSelected = false;
                }
            }
        }

        private void OnSystemMessagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ConfigurationManager.Conf.IsEmbedded)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                _newMessage = true;
            }

            _delayedExecution.RequestExecution();
        }

        private void DelayedAlarmCollectionChanged()
        {
            if (ConfigurationManager.Conf.IsEmbedded)
            {
                return;
            }

            if (!DelegateUtils.CheckAccess())
            {
                // Invoke blocks until the UI thread has run the refresh, unlike the BeginInvoke
                // used in the merged list.
                DelegateUtils.Invoke(DelayedAlarmCollectionChanged);
                return;
            }

            SystemMessagesBinding.ClearAndAddRange(ApplicationViewModel.ViewModel.MainWindow.SystemEventList.Elements);
            // An empty list closes the toast whether or not a message was just added.
            if (SystemMessagesBinding.Count == 0)
                Close();
            else if (_newMessage)
            {
                Open();
            }

            _newMessage = false;
        }

        public override Error Init()
        {
            // The button captioned for removing selected entries calls the main system event
            // list's RemoveSelectedCommandHandler.
            CustomCommand = new RelayCommand(ApplicationViewModel.ViewModel.MainWindow.SystemEventList.RemoveSelectedCommandHandler);

            return base.Init();
        }

        public override void Dispose()
        {
            base.Dispose();

            _delayedExecution.Dispose();
        }

        protected override void Open()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(Open);
                return;
            }

            // An open toast is not reopened. Snooze example: with LastOccurence at 10:00 and
            // TimeToSnooze 15, opening is suppressed until 10:15.
            if (IsOpen || ConfigurationManager.Conf.DisableSystemMessageToastMessage || LastOccurence.AddMinutes(TimeToSnooze) > DateTime.Now)
            {
                return;
            }

            // Each opening resets the snooze choice to its default.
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

            // Closing with TimeToSnooze -1 disables future toasts through the configuration, and
            // any other value enables them again. LastOccurence starts the next snooze window.
            ConfigurationManager.Conf.DisableSystemMessageToastMessage = (TimeToSnooze == -1);
            LastOccurence = DateTime.Now;
            IsOpen = false;

            base.Close();
        }
    }
}
