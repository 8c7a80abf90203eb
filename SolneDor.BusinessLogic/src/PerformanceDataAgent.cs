/*
 * Fetches performance data for the installation and id given to the constructor. CreateProxy
 * builds and initializes the request proxy. GetPerformanceData runs the base class's InitProxy,
 * makes one request and wraps the response in a PerformanceData object.
 */
using System;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;
using SolneDor.DataAccess.Srpc.Responses;

namespace SolneDor.BusinessLogic
{
    public class PerformanceDataAgent : SingleRequestAgent
    {
        private PerformanceDataProxy _proxy;

        public PerformanceDataAgent(Guid installationID, long id)
            : base(InstallationManager.GetInstance().GetInstallation(installationID), id)
        {  }

        protected override Error CreateProxy(ICommunicationProtocol communicationProtocol, ISrpcRequestNameRepository requestNameRepository)
        {
            _proxy = new PerformanceDataProxy();
            // The proxy's Init result is returned, so a failed initialization is reported as the
            // error rather than OK.
            return _proxy.Init(communicationProtocol, requestNameRepository);
        }

        public MethodResult<PerformanceData> GetPerformanceData(VmsTimeout timeout)
        {
            try
            {
                Error error = InitProxy();
                if (error != Error.OK)
                {
                    return new MethodResult<PerformanceData>(error);
                }

                MethodResult<GetPerformanceDataRsp> getPerformanceData = _proxy.GetPerformanceData(timeout);
                if (getPerformanceData.Result != Error.OK)
                {
                    return new MethodResult<PerformanceData>(getPerformanceData.Result);
                }

                return new MethodResult<PerformanceData>(new PerformanceData(getPerformanceData.ReturnValue));
            }
            finally
            {
                // Runs on every path, including the early error returns; the null check covers a
                // proxy that was never created.
                _proxy?.Dispose();
            }
        }
    }
}
