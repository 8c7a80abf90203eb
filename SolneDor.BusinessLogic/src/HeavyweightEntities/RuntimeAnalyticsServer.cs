/*
 * Runtime application type for the analytics server, adding only a class name constant and its own
 * logger.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeAnalyticsServer : RuntimeVersatileApplication
    {
        private const string Class = "RuntimeAnalyticsServer";
        private ILogger _log = LoggerFactory.GetLogger(typeof(RuntimeAnalyticsServer));

        public RuntimeAnalyticsServer()
        {
        }
    }
}
