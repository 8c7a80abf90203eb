/*
 * Sends a transcoding-channel allocation request through the inherited TrySend and turns the reply
 * into a typed response.
 */
namespace SolneDor.DataAccess
{
    using SolneDor.Base;
    using SolneDor.DataAccess.Srpc.Requests;
    using SolneDor.DataAccess.Srpc.Responses;

    public class RuntimeTranscodingProxy : Proxy, IRuntimeTranscodingProxy
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RuntimeTranscodingProxy));

        /// <summary>
        /// On any result other than Error.OK, the error is logged and returned in a MethodResult
        /// that holds no response. Otherwise the returned GObject is parsed by
        /// AllocateTranscodingChannelRsp.FromGObject.
        /// </summary>
        public MethodResult<AllocateTranscodingChannelRsp> AllocateTranscodingChannel(AllocateTranscodingChannelReq allocateTranscodingChannelReq, VmsTimeout timeout)
        {
            var result = this.TrySend(allocateTranscodingChannelReq.ToGObject(), false, timeout);
            if (result.Result != Error.OK)
            {
                Log.Error("AllocateTranscodingChannel", string.Format("Getting GetPerformanceData failed: {0}", result.Result));
                return new MethodResult<AllocateTranscodingChannelRsp>(result.Result);
            }
            return new MethodResult<AllocateTranscodingChannelRsp>(AllocateTranscodingChannelRsp.FromGObject(result.ReturnValue));
        }
    }
}
