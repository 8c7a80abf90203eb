/*
 * Read-only view of a grid layer: its name, its lock state, its video wall screen module, and the
 * alarm it shows.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public interface IGridLayerInfo
    {
        string Name { get; }

        bool IsLocked { get; }

        long VideowallScreenModuleID { get; }
        bool IsVideoWall { get; }
        Guid VideowallScreenModuleInstallationID { get; }

        long OriginalEntityID { get; }

        long AlarmEventID { get; }
        long AlarmEventTime { get; }
        bool UseDetailedAlarmView { get; }
    }
}
