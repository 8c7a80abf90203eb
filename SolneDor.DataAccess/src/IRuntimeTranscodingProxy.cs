/*
 * Proxy with one call that sends an AllocateTranscodingChannelReq and returns an
 * AllocateTranscodingChannelRsp, bounded by a timeout.
 */
using SolneDor.Base;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;

namespace SolneDor.DataAccess
{
    public interface IRuntimeTranscodingProxy : IProxy
    {
        MethodResult<AllocateTranscodingChannelRsp> AllocateTranscodingChannel(AllocateTranscodingChannelReq allocateTranscodingChannelReq, VmsTimeout timeout);
    }
}
