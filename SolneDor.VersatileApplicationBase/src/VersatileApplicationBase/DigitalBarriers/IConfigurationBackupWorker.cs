using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
    /// <summary>
    /// Reads the analytics configurations of a module's devices from time to time (ConfigurationBackupWorker).
    /// </summary>
    public interface IConfigurationBackupWorker
    {
        /// <summary>Raised after each pass, so that the devices look for changed scenarios.</summary>
        event Action CheckForNewScenarios;

        /// <summary>Reads a device's analytics configuration and parameters and stores them with its entity.</summary>
        MethodResult<Tuple<string, string>> ReadConfigurationAndParameters(IDigitalBarriersRestClient restClient, AnalyticsServer3DDevice device, int analyticsId);
    }
}
