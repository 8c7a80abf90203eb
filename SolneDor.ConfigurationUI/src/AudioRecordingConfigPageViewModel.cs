/*
 * Edits the audio recording settings of an AudioSourceEntity: whether standard and alarm recording
 * are on, their maximum recording times split into days and hours, and the time range used for
 * standard recording. UpdateViewModel builds a TimeRangeListViewModel for the layer's branch,
 * selects the entry matching the stored time range ID, converts the stored millisecond limits into
 * day and hour fields, and may then warn about settings that are not time based. UpdateEntity
 * writes the fields back, converting days and hours to milliseconds and marking both recordings as
 * time based. The enable flags, the day and hour fields and TimeRange are dependency properties
 * whose change callback is OnPagePropertyChanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;
using System.Text;

namespace SolneDor.ConfigurationUI
{
    public class AudioRecordingConfigPageViewModel : ConfigPageViewModel
    {
        public static readonly DependencyProperty EnableStandardRecordingProperty = DependencyProperty.Register("EnableStandardRecording",
            typeof(bool), typeof(AudioRecordingConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty EnableAlarmRecordingProperty = DependencyProperty.Register("EnableAlarmRecording",
            typeof(bool), typeof(AudioRecordingConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty TimeStandardRecordingDaysProperty = DependencyProperty.Register("TimeStandardRecordingDays",
            typeof(long), typeof(AudioRecordingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty TimeStandardRecordingHoursProperty = DependencyProperty.Register("TimeStandardRecordingHours",
            typeof(long), typeof(AudioRecordingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty TimeAlarmRecordingDaysProperty = DependencyProperty.Register("TimeAlarmRecordingDays",
            typeof(long), typeof(AudioRecordingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty TimeAlarmRecordingHoursProperty = DependencyProperty.Register("TimeAlarmRecordingHours",
            typeof(long), typeof(AudioRecordingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Entity of the selected time range, kept in step with TimeRanges.SelectedEntry by
        /// TimeRangesChange and UpdateViewModel; UpdateEntity saves its ID.
        /// </summary>
        public static readonly DependencyProperty TimeRangeProperty = DependencyProperty.Register("TimeRange",
            typeof(LightweightEntity), typeof(AudioRecordingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public LightweightEntity TimeRange
        {
            get { return (LightweightEntity)GetValue(TimeRangeProperty); }
            set { SetValue(TimeRangeProperty, value); }
        }

        private TimeRangeListViewModel _timeRanges;
        public TimeRangeListViewModel TimeRanges
        {
            get { return _timeRanges; }

            private set
            {
                if (Equals(_timeRanges, value)) return;
                _timeRanges = value;
                RaisePropertyChanged("TimeRanges");
            }
        }

        /// <summary>
        /// Callback the time range list invokes; it copies the selected entry's entity into
        /// TimeRange before reporting a page change, so the saved ID follows the user's choice.
        /// </summary>
        private void TimeRangesChange()
        {
            TimeRange = TimeRanges.SelectedEntry.Entity;
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        public bool EnableStandardRecording
        {
            get { return (bool)GetValue(EnableStandardRecordingProperty); }
            set{ SetValue(EnableStandardRecordingProperty, value); }
        }

        public bool EnableAlarmRecording
        {
            get { return (bool)GetValue(EnableAlarmRecordingProperty); }
            set { SetValue(EnableAlarmRecordingProperty, value); }
        }

        /// <summary>
        /// As loaded, the day fields hold whole days and the hour fields only the 0 to 23 hour
        /// remainder; UpdateEntity adds them back together.
        /// </summary>
        public long TimeStandardRecordingDays
        {
            get { return (long)GetValue(TimeStandardRecordingDaysProperty); }
            set { SetValue(TimeStandardRecordingDaysProperty, value); }
        }

        public long TimeStandardRecordingHours
        {
            get { return (long)GetValue(TimeStandardRecordingHoursProperty); }
            set { SetValue(TimeStandardRecordingHoursProperty, value); }
        }

        public long TimeAlarmRecordingDays
        {
            get { return (long)GetValue(TimeAlarmRecordingDaysProperty); }
            set { SetValue(TimeAlarmRecordingDaysProperty, value); }
        }

        public long TimeAlarmRecordingHours
        {
            get { return (long)GetValue(TimeAlarmRecordingHoursProperty); }
            set { SetValue(TimeAlarmRecordingHoursProperty, value); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public AudioRecordingConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.VoIP_Recording;
            IgnoreModified = false;
        }

        /// <summary>
        /// Shows one informational dialog when either the standard or the alarm recording is not
        /// time based. The dialog is titled with the warning message, and its text gives the
        /// description and then the entity's name.
        /// </summary>
        private void CheckForOldConfiguration()
        {
            AudioSourceEntity audio = LayerHeavyweightEntity as AudioSourceEntity;
            if (audio != null)
            {
                if (!audio.StandardRecording.TimeBasedRecording || !audio.AlarmRecording.TimeBasedRecording)
                {
                    string header = Resource1.Configuration_Video_UpdateTimebasedRecordingWarningMessage;
                    StringBuilder messageBuilder = new StringBuilder();
                    messageBuilder.AppendLine(Resource1.Configuration_Video_UpdateTimebasedRecordingWarningDescription);
                    messageBuilder.AppendLine(LayerHeavyweightEntity.Name);

                    DelegateUtils.ResetWaitCursor();

                    VmsDialogs.ShowInfo(header, messageBuilder.ToString());
                }
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified is raised before the base update, so the assignments below run with
            // it set; it is lowered just before the warning check.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            TimeRanges = new TimeRangeListViewModel(LayerHeavyweightEntity.InstallationID, LayerLightweightEntity.GetBranchID(),
                TimeRangesChange);

            // Both branches start from Elements[0], so the list needs at least one entry; a stored
            // ID of 0 or less keeps that first entry.
            if (((AudioSourceEntity)LayerHeavyweightEntity).StandardRecording.TimeRangeID <= 0)
            {
                TimeRanges.SelectedEntry = TimeRanges.Elements[0];
                TimeRange = TimeRanges.SelectedEntry.Entity;
            }
            else
            {
                // If no entry matches the stored ID, the first entry is selected.
                TimeRanges.SelectedEntry = TimeRanges.Elements[0];
                TimeRange = TimeRanges.SelectedEntry.Entity;
                // The loop does not stop at a match, so if several entries shared the stored ID,
                // the last one would end up selected.
                foreach (EntitySelectionViewModel lwe in TimeRanges.Elements)
                {
                    if (((AudioSourceEntity)LayerHeavyweightEntity).StandardRecording.TimeRangeID == lwe.Entity.ID)
                    {
                        TimeRanges.SelectedEntry = lwe;
                        TimeRange = TimeRanges.SelectedEntry.Entity;
                    }
                }
            }

            AudioSourceEntity audio = LayerHeavyweightEntity as AudioSourceEntity;
            if (audio != null)
            {
                EnableStandardRecording = audio.StandardRecording.RecordingEnabled;
                EnableAlarmRecording = audio.AlarmRecording.RecordingEnabled;

                // Only whole days and the hour component survive. For example, 90,000,000 ms is 25
                // hours, giving 1 day and 1 hour. 5,400,000 ms (1.5 hours) becomes 0 days and 1
                // hour and is saved back as 3,600,000 ms.
                TimeSpan recordingRange = TimeSpan.FromMilliseconds(audio.StandardRecording.MaxRecordingTime);
                TimeStandardRecordingDays = (long)(recordingRange.TotalDays);
                TimeStandardRecordingHours = recordingRange.Hours;

                recordingRange = TimeSpan.FromMilliseconds(audio.AlarmRecording.MaxRecordingTime);
                TimeAlarmRecordingDays = (long)(recordingRange.TotalDays);
                TimeAlarmRecordingHours = recordingRange.Hours;

                IgnoreModified = false;
                CheckForOldConfiguration();
            }
        }

        /// <summary>
        /// Writes only when the layer entity is an AudioSourceEntity; otherwise nothing changes.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            AudioSourceEntity audio = LayerHeavyweightEntity as AudioSourceEntity;
            if (audio != null)
            {
                // Any negative time range ID is stored as -1, so -5 becomes -1, while 0 and
                // positive IDs pass through unchanged.
                audio.StandardRecording.TimeRangeID = TimeRange.ID < 0 ? -1 : TimeRange.ID;
                audio.StandardRecording.RecordingEnabled = EnableStandardRecording;
                // Days and hours are added as TimeSpans and stored as whole milliseconds, so 1 day
                // and 1 hour saves 90,000,000; hour values above 23 simply add more time.
                TimeSpan maxRecordingTime = TimeSpan.FromDays(TimeStandardRecordingDays) + TimeSpan.FromHours(TimeStandardRecordingHours);
                audio.StandardRecording.MaxRecordingTime = (long)maxRecordingTime.TotalMilliseconds;
                // Marking both recordings as time based is what stops CheckForOldConfiguration
                // from warning about this entity on the next load.
                audio.StandardRecording.TimeBasedRecording = true;

                audio.AlarmRecording.TimeBasedRecording = true;
                audio.AlarmRecording.RecordingEnabled = EnableAlarmRecording;
                maxRecordingTime = TimeSpan.FromDays(TimeAlarmRecordingDays) + TimeSpan.FromHours(TimeAlarmRecordingHours);
                audio.AlarmRecording.MaxRecordingTime = (long)maxRecordingTime.TotalMilliseconds;
            }
        }
    }
}
