/*
 * Editable copy of a camera management entity's recording thresholds. UpdateViewModel loads the
 * entity's milli-unit integers as decimal values and rebuilds the time range choices, and
 * UpdateEntity writes them back rounded to whole milli values. Every property change goes through
 * RaisePropertyChanged, which also sets ValuesChanged, so the flag tracks edits made since the
 * last load.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;

namespace SolneDor.Controls.ViewModels
{
    public class DeviceManagementThresholdsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Public field that any change notification sets; only a load that finds thresholds clears
        /// it.
        /// </summary>
        public bool ValuesChanged = false;

        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    // Disabling also resets the selected time range to Undefined, which raises its
                    // own notification before Enabled's.
                    if (!value)
                        SelectedTimeRange = new TimeRangeItem(TimeRange.Undefined);
                    RaisePropertyChanged();
                }
            }
        }

        private double _maxPacketLoss;
        public double MaxPacketLoss
        {
            get { return _maxPacketLoss; }
            set
            {
                // Doubles are compared through Equals4DigitPrecision rather than ==, so an
                // assignment that helper counts as equal stores nothing and raises no
                // notification.
                if (!_maxPacketLoss.Equals4DigitPrecision(value))
                {
                    _maxPacketLoss = value;
                    RaisePropertyChanged();
                }
            }
        }

        private double _standardFpsDelta;
        public double StandardFpsDelta
        {
            get { return _standardFpsDelta; }
            set
            {
                if (!_standardFpsDelta.Equals4DigitPrecision(value))
                {
                    _standardFpsDelta = value;
                    RaisePropertyChanged();
                }
            }
        }

        private long _standardMaxFramesDropped;
        public long StandardMaxFramesDropped
        {
            get { return _standardMaxFramesDropped; }
            set
            {
                if (_standardMaxFramesDropped != value)
                {
                    _standardMaxFramesDropped = value;
                    RaisePropertyChanged();
                }
            }
        }

        private double _alarmFpsDelta;
        public double AlarmFpsDelta
        {
            get { return _alarmFpsDelta; }
            set
            {
                if (!_alarmFpsDelta.Equals4DigitPrecision(value))
                {
                    _alarmFpsDelta = value;
                    RaisePropertyChanged();
                }
            }
        }

        private long _alarmMaxFramesDropped;
        public long AlarmMaxFramesDropped
        {
            get { return _alarmMaxFramesDropped; }
            set
            {
                if (_alarmMaxFramesDropped != value)
                {
                    _alarmMaxFramesDropped = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Null until UpdateViewModel finds thresholds on an entity.
        /// </summary>
        public IEnumerable<TimeRangeItem> AvailableTimeRanges { get; private set; }

        private TimeRangeItem _selectedTimeRange = new TimeRangeItem(TimeRange.Undefined);
        public TimeRangeItem SelectedTimeRange
        {
            get { return _selectedTimeRange; }
            set
            {
                if (_selectedTimeRange != value)
                {
                    _selectedTimeRange = value;
                    RaisePropertyChanged();
                }
            }
        }

        public void UpdateViewModel(CameraManagement entity)
        {
            // A null entity raises ArgumentException; an entity without Thresholds leaves every
            // value, the choices and ValuesChanged as they were.
            if (entity == null)
                throw new System.ArgumentException("entity must not be null");

            if (entity.Thresholds != null)
            {
                Enabled = entity.Thresholds.Enabled;
                // Milli values become decimals here, so 1500 becomes 1.5.
                MaxPacketLoss = entity.Thresholds.MaximumPacketLossMilliPercentage / 1000d;
                StandardFpsDelta = entity.Thresholds.StandardRecordingMilliFpsDelta / 1000d;
                StandardMaxFramesDropped = (long)entity.Thresholds.StandardRecordingMaximumFramesDropped;
                AlarmFpsDelta = entity.Thresholds.AlarmRecordingMilliFpsDelta / 1000d;
                AlarmMaxFramesDropped = (long)entity.Thresholds.AlarmRecordingMaximumFramesDropped;

                var timeRanges = new ObservableCollection<TimeRangeItem>();
                // Items appear in this order in the choice list; the selection below matches them
                // by millisecond value.
                timeRanges.Add(new TimeRangeItem(TimeRange.Undefined));
                timeRanges.Add(new TimeRangeItem(TimeRange.OneWeek));
                timeRanges.Add(new TimeRangeItem(TimeRange.OneMonth));
                timeRanges.Add(new TimeRangeItem(TimeRange.OneHour));
                AvailableTimeRanges = timeRanges;

                // The selection comes from the global configuration, not from the entity; when no
                // item's milliseconds match, SelectedTimeRange becomes null.
                SelectedTimeRange = AvailableTimeRanges.FirstOrDefault(tr => tr.TimeRange.ToMilliseconds() == ConfigurationManager.Conf.MDBStatisticsNotificationsTimeRange);

                // Reset last, because every assignment above went through RaisePropertyChanged and
                // set the flag.
                ValuesChanged = false;
            }
        }

        public void UpdateEntity(CameraManagement entity)
        {
            if (entity == null)
                throw new System.ArgumentException("entity must not be null");

            // Thresholds is dereferenced without a check, so the entity must already carry it; the
            // frame counts are copied as they are.
            entity.Thresholds.Enabled = this.Enabled;
            // Rounded to whole milli values, so 1.5 becomes 1500 and 1.001 becomes 1001 although
            // 1.001 * 1000 is slightly below 1001 in binary floating point.
            entity.Thresholds.MaximumPacketLossMilliPercentage = (int)System.Math.Round(this.MaxPacketLoss * 1000);
            entity.Thresholds.StandardRecordingMilliFpsDelta = (int)System.Math.Round(this.StandardFpsDelta * 1000);
            entity.Thresholds.StandardRecordingMaximumFramesDropped = this.StandardMaxFramesDropped;
            entity.Thresholds.AlarmRecordingMilliFpsDelta = (int)System.Math.Round(this.AlarmFpsDelta * 1000);
            entity.Thresholds.AlarmRecordingMaximumFramesDropped = this.AlarmMaxFramesDropped;
            // The chosen range is stored on the entity, while UpdateViewModel reads it back from
            // configuration rather than from the entity.
            entity.Thresholds.MDBStatisticsNotificationsTimeRange = this.SelectedTimeRange.TimeRange.ToMilliseconds();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Set before the event is raised, so handlers already see the change flagged.
            ValuesChanged = true;
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
