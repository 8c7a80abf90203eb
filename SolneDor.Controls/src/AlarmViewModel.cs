using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.Alarms;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.Controls.ViewModels.SurveillanceMode;
using SolneDor.ImageResources;
using AlarmActionType = SolneDor.Controls.ViewModels.Alarms.AlarmActionType;

namespace SolneDor.Controls
{
    /// <summary>
    /// One triggered alarm in the alarm lists: its name, priority, status and classification, and, read when
    /// first asked for, the operators' comments and classifications and the recordings around it. Choosing
    /// another status or classification tells the installation what the operator did.
    /// </summary>
    public class AlarmViewModel : AbstractViewModel, IDisposable
    {
        private readonly IAlarmDetailsInitializer _detailsInitializer;
        private readonly ObservableCollection<ArchiveDetailsCommentViewModel> _comments = new ObservableCollection<ArchiveDetailsCommentViewModel>();
        private readonly ObservableCollection<ArchiveDetailsClassificationViewModel> _classifications = new ObservableCollection<ArchiveDetailsClassificationViewModel>();
        private readonly ObservableCollection<ArchiveDetailsRecordingViewModel> _recordings = new ObservableCollection<ArchiveDetailsRecordingViewModel>();
        private bool _updating;

        public AlarmViewModel(TriggeredAlarm triggeredAlarm)
        {
            TriggeredAlarm = (ITriggeredAlarm)triggeredAlarm;
            var installation = InstallationManager.GetInstance().GetInstallation(triggeredAlarm.InstallationID);
            _detailsInitializer = new AlarmDetailsInitializer(installation, this);

            Actions = new GenericListViewModel<AlarmStatusViewModel>(
                Enum.GetValues(typeof(AlarmActionType)).Cast<AlarmActionType>().Select(type => new AlarmStatusViewModel(type)).ToList());
            var classifications = installation == null ? null
                : ((IEntityRepository)installation.EntityAgent).GetHeavyweightEntityByID<AlarmClassifications>((long)EntityTypes.AlarmClassifications, null).ReturnValue;
            AvailableClassifications = new GenericListViewModel<AlarmClassification>(classifications?.Classifications ?? new System.Collections.Generic.List<AlarmClassification>());
            ImageIdentifier = new ImageIdentifier(triggeredAlarm.InstallationID, triggeredAlarm.Alarm.MediaID, 16);

            UpdateAll();
            Actions.SelectionChanged += OnActionSelected;
            AvailableClassifications.SelectionChanged += OnClassificationSelected;
        }

        public ITriggeredAlarm TriggeredAlarm { get; }

        public Guid InstallationID => TriggeredAlarm.InstallationID;

        public long EventID => TriggeredAlarm.EventID;

        public long AlarmID => TriggeredAlarm.AlarmID;

        public DateTime Time => TriggeredAlarm.Time;

        public string Priority => TriggeredAlarm.Alarm.Priority.ToString();

        public string Description => TriggeredAlarm.Alarm.Description;

        public ImageIdentifier ImageIdentifier { get; }

        public Brush BackgroundColor => TriggeredAlarm.Alarm.HasDefaultBackgroundColor ? null
            : new SolidColorBrush(Color.FromArgb(TriggeredAlarm.Alarm.BackgroundColor.A, TriggeredAlarm.Alarm.BackgroundColor.R,
                TriggeredAlarm.Alarm.BackgroundColor.G, TriggeredAlarm.Alarm.BackgroundColor.B));

        /// <summary>
        /// The statuses the operator can give the alarm; the selected one is the alarm's current status.
        /// </summary>
        public GenericListViewModel<AlarmStatusViewModel> Actions { get; }

        public string Status => Actions.SelectedItem?.Text;

        public GenericListViewModel<AlarmClassification> AvailableClassifications { get; }

        public AlarmClassification Classification => AvailableClassifications.SelectedItem;

        public ObservableCollection<ArchiveDetailsCommentViewModel> Comments => InitDetails(_comments);

        public ObservableCollection<ArchiveDetailsClassificationViewModel> Classifications => InitDetails(_classifications);

        public ObservableCollection<ArchiveDetailsRecordingViewModel> Recordings => InitDetails(_recordings);

        /// <summary>
        /// Reads the alarm's name and status again; the lists call it from worker threads.
        /// </summary>
        public void UpdateAll()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(UpdateAll);
                return;
            }

            _updating = true;
            Text = TriggeredAlarm.Alarm.Name;
            var actionType = GetActionType(TriggeredAlarm.Status);
            Actions.SelectedItem = Actions.Elements.FirstOrDefault(action => action.ActionType == actionType);
            RaisePropertyChanged(nameof(Status));
            _updating = false;
        }

        public void Dispose()
        {
            Actions.SelectionChanged -= OnActionSelected;
            AvailableClassifications.SelectionChanged -= OnClassificationSelected;
        }

        private T InitDetails<T>(T details)
        {
            if (!_detailsInitializer.Initialized)
            {
                _detailsInitializer.Init();
            }
            return details;
        }

        private static AlarmActionType GetActionType(AlarmStatus status)
        {
            switch (status)
            {
                case AlarmStatus.Active:
                    return AlarmActionType.ACTIVATED;
                case AlarmStatus.Deferred:
                    return AlarmActionType.DEFERRED;
                case AlarmStatus.Rejected:
                    return AlarmActionType.REJECTED;
                case AlarmStatus.Confirmed:
                case AlarmStatus.Processed:
                    return AlarmActionType.CONFIRMED;
                default:
                    return AlarmActionType.NEW;
            }
        }

        /// <summary>
        /// The operator chose a status: the alarm manager announces it; the alarm takes it on when the
        /// installation reports the event back.
        /// </summary>
        private void OnActionSelected(AlarmStatusViewModel action)
        {
            if (_updating || action == null)
            {
                return;
            }
            var alarmManager = InstallationManager.GetInstance().AlarmManager;
            switch (action.ActionType)
            {
                case AlarmActionType.ACTIVATED:
                    alarmManager.AlarmActivated(TriggeredAlarm);
                    break;
                case AlarmActionType.CONFIRMED:
                    alarmManager.AlarmConfirmed(TriggeredAlarm, null);
                    break;
                case AlarmActionType.DEFERRED:
                    alarmManager.AlarmDeferred(TriggeredAlarm, null);
                    break;
                case AlarmActionType.REJECTED:
                    alarmManager.AlarmRejected(TriggeredAlarm, null);
                    break;
            }
            RaisePropertyChanged(nameof(Status));
        }

        private void OnClassificationSelected(AlarmClassification classification)
        {
            var installation = InstallationManager.GetInstance().GetInstallationFacade(InstallationID);
            if (classification == null || installation == null)
            {
                return;
            }
            installation.Announce(new AlarmClassified(EventID, AlarmID, installation.AuthAgent.CurrentUserID, DateTime.Now)
            {
                InstallationID = InstallationID,
                ClassificationId = classification.ID
            });
            RaisePropertyChanged(nameof(Classification));
        }
    }
}
