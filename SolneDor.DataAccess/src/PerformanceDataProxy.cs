/*
 * Requests performance data by sending a GetPerformanceDataReq through the base Proxy's TrySend
 * with the caller's timeout. On Error.OK, the reply is parsed by GetPerformanceDataRsp.FromGObject
 * and returned as the value.
 */
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;
using SolneDor.Base;
using SolneDor.Srpc;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// This is the connector DataAccess layer for Performance Data.
    /// </summary>
    public class PerformanceDataProxy : Proxy, IPerformanceDataProxy
    {
        /// <summary>
        /// The log instance to use
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(PerformanceDataProxy));

        public MethodResult<GetPerformanceDataRsp> GetPerformanceData(VmsTimeout timeout)
        {
            GetPerformanceDataReq cmd = new GetPerformanceDataReq();
            MethodResult<GObject> srpcResult = TrySend(cmd.ToGObject(), false, timeout, false);

            if (srpcResult.Result == Error.OK)
            {
                GetPerformanceDataRsp rsp = GetPerformanceDataRsp.FromGObject(srpcResult.ReturnValue);
                return new MethodResult<GetPerformanceDataRsp>(rsp);
            }

            // Any non-OK result is logged and returned with its error and no value.
            Log.Error(nameof(GetPerformanceDataRsp), "Getting GetPerformanceData failed.");
            return new MethodResult<GetPerformanceDataRsp>(srpcResult.Result);
        }
    }
}
