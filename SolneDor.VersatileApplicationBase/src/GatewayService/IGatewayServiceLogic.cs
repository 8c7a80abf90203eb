using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// What the gateway's handlers use of the service: the internal members, the open sessions and their state,
    /// and a transcoding channel configured for a stream.
    /// </summary>
    public interface IGatewayServiceLogic : IGatewayServiceLogicInternal
    {
        Dictionary<string, SessionContext> ClientSessions { get; }

        /// <summary>OK for an open session, else the error its requests are answered with.</summary>
        ErrorCode CheckSessionState(string sessionID);

        /// <summary>The ID of a transcoding channel configured with the settings for the session's user.</summary>
        MethodResult<long> FindTranscodingChannelAndConfigureIt(TranscodingChannelSettings settings, SessionContext context);
    }
}
