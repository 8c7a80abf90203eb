/*
 * Device management limits for frame-rate deltas, dropped frames and packet loss per recording
 * kind; the statistics notification time range also writes each new value into the global
 * configuration.
 */
using SolneDor.Base.Configuration;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class DeviceManagementThresholds
    {
        public bool Enabled;
        public int StandardRecordingMilliFpsDelta;
        public long StandardRecordingMaximumFramesDropped;
        public int AlarmRecordingMilliFpsDelta;
        public long AlarmRecordingMaximumFramesDropped;
        public int MaximumPacketLossMilliPercentage;

        private long _mdbStatisticsNotificationsTimeRange;
        public long MDBStatisticsNotificationsTimeRange
        {
            get { return _mdbStatisticsNotificationsTimeRange; }
            set
            {
                // A value is copied to ConfigurationManager.Conf only when it changes, so
                // assigning the same value again leaves the configuration untouched.
                if (_mdbStatisticsNotificationsTimeRange != value)
                {
                    _mdbStatisticsNotificationsTimeRange = value;
                    ConfigurationManager.Conf.MDBStatisticsNotificationsTimeRange = value;
                }
            }
        }
    }
}
