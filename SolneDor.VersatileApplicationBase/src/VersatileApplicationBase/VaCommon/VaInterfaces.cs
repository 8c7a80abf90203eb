using System.Collections.Generic;
using System.IO;
using Lanratra.Analytics.Contract.DataClasses;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Decides which alarms of a device are raised and ended, from the alarms it reports for each frame.
    /// </summary>
    public interface IAlarmTriggerStrategy<T>
    {
        void SetCurrentAlarms(IEnumerable<T> alarms);

        IEnumerable<T> GetAlarmsToTrigger();

        IEnumerable<T> GetEndedAlarmsToTrigger();
    }
}

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    /// <summary>Sends a device's tracking data (objects, paths, rules) to the clients that show it.</summary>
    public interface ITrackingDataWriter
    {
        void ResetConnection();

        void SendTrackingData(TrackingDataInformation trackingDataInformation);
    }
}

namespace SolneDor.VersatileApplicationBase.LprExport
{
    /// <summary>Writes one recognised plate with its master data (and image) to an export format.</summary>
    public interface ILprExporter
    {
        ILprExporter FillData(LprData lprData, LprMasterData masterData, InstallationFacade facade);

        ILprExporter FillImage(bool exportImage, LprData lprData);

        void Serialize(TextWriter writer);
    }
}
