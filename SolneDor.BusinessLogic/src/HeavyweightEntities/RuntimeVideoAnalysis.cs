using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Heavyweight Entity for a Runtime Video Analysis device.
    /// </summary>
    public class RuntimeVideoAnalysis : RuntimeVersatileApplication
    {
        /// <summary>
        /// Name of this module. It is kept next to the logger for log output.
        /// </summary>
        private const string Class = "Video Analysis Module";
        private ILogger _log = LoggerFactory.GetLogger(typeof(RuntimeVideoAnalysis));

    }
}
