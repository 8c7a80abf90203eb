using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Agent for core service requests such as manual summary logs; the proxy is created for the
    /// call and disposed in the finally block.
    /// </summary>
    public class CoreServiceAgent : SingleRequestAgent
    {
        private CoreServiceProxyImpl _proxy;

        public CoreServiceAgent(System.Guid installationID, long id)
            : base(InstallationManager.GetInstance().GetInstallation(installationID), id)
        {  }

        protected override Error CreateProxy(ICommunicationProtocol communicationProtocol, ISrpcRequestNameRepository requestNameRepository)
        {
            _proxy = new CoreServiceProxyImpl(communicationProtocol, requestNameRepository);
            return Error.OK;
        }

        /// <summary>
        /// Request an manual summary log file creation
        /// </summary>
        /// <param name="start">Start time of the summary log</param>
        /// <param name="end">End time of the summary log</param>
        /// <param name="filename">FileName of the log file</param>
        /// <returns>Error</returns>
        public Error CreateSummaryLogfile(System.DateTime start, System.DateTime end, string filename, VmsTimeout timeout)
        {
            try
            {
                Error error = InitProxy();
                if (error != Error.OK)
                {
                    return error;
                }
                // Start and end are converted with TimeConversion.DateTimeToLong before sending,
                // so the server receives long timestamps, not DateTime values.
                return _proxy.StartManualSummaryLog(TimeConversion.DateTimeToLong(start), TimeConversion.DateTimeToLong(end), filename, timeout);
            }
            finally
            {
                // Disposes even when InitProxy failed; the null check covers a proxy that was
                // never created.
                _proxy?.Dispose();
            }
        }
    }
}
