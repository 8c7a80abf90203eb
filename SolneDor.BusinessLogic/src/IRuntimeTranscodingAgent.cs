/*
 * Declares allocation of a transcoding channel for a requester under a token and timeout,
 * returning a long.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;
#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IRuntimeTranscodingAgent
    {
        MethodResult<long> AllocateTranscodingChannel(long requesterId, IToken contextToken, VmsTimeout timeout);
    }
}
