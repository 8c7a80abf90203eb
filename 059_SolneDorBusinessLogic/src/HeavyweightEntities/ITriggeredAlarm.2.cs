using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// EndTime is only meaningful once AlarmEnded is true. RecordingCameraIDs should be read only
    /// when RecordingCameraIDsValid is true.
    /// </summary>
    public interface ITriggeredAlarm
    {
        Alarm Alarm { get; }
        HeavyweightEvent Event { get; }
        AlarmStatus Status { get; }

		bool AlarmEnded { get; }

        DateTime EndTime { get; }
        DateTime Time { get; }

        Guid InstallationID { get; }

        long EventID { get; }
        long AlarmID { get; }

        bool RecordingCameraIDsValid { get; }
        IList<long> RecordingCameraIDs { get; }

        bool Processed { get; }
    }
}
