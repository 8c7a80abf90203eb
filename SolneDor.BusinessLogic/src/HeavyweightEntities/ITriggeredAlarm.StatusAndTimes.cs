/*
 * Status, start and end times, installation id and alarm id of a triggered alarm, and whether it
 * has ended or been processed.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public partial interface ITriggeredAlarm
    {
        AlarmStatus Status { get; }

		bool AlarmEnded { get; }

        DateTime EndTime { get; }
        DateTime Time { get; }

        Guid InstallationID { get; }

        long AlarmID { get; }


        bool Processed { get; }
    }
}
