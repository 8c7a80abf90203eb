/*
 * Asks the backend, through a proxy, to allocate a transcoding channel for a requester, and
 * returns either the allocated channel id or an error. CreateProxy overrides the base class hook
 * and stores the proxy in _proxy. AllocateTranscodingChannel calls InitProxy first and disposes
 * that proxy in its finally block.
 */
using System;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
  public class RuntimeTranscodingAgent : SingleRequestAgent, IRuntimeTranscodingAgent
  {
    #region fields

    private IRuntimeTranscodingProxy _proxy;

    #endregion

    #region initialization

    public RuntimeTranscodingAgent(IInstallationFacade installation, long entityId)
        : base(installation, entityId)
    { }

    #endregion

    protected override Error CreateProxy(SolneDor.DataAccess.ICommunicationProtocol communicationProtocol, SolneDor.DataAccess.Srpc.ISrpcRequestNameRepository requestNameRepository)
    {
      // A new proxy replaces any earlier one on each call, and the error from its Init is returned
      // unchanged.
      _proxy = new RuntimeTranscodingProxy();

      return _proxy.Init(communicationProtocol, requestNameRepository);
    }

    public MethodResult<long> AllocateTranscodingChannel(long requesterId, BusinessLogic.JwtToken.IToken contextToken, SolneDor.Base.VmsTimeout timeout)
    {
      // The finally block disposes the proxy if it implements IDisposable. This happens on every
      // path, including the early error returns.
      try
      {
        var error = InitProxy();
        if (error != Error.OK)
        {
          return new MethodResult<long>(error);
        }

        AllocateTranscodingChannelReq request;
        // With a context token, the token-carrying request subtype is sent with the serialized
        // token bytes. Without one, the plain request is sent.
        if (contextToken != null)
        {
          request = new AllocateTranscodingChannelWithTokenRequest
          {
            RequesterID = requesterId,
            TokenBytes = contextToken.SerializedToken,
          };
        }
        else
        {
          request = new AllocateTranscodingChannelReq
          {
            RequesterID = requesterId,
          };
        }

        var response = _proxy.AllocateTranscodingChannel(request, timeout);

        // backend error
        if (response.Result != Error.OK)
        {
          // Backend errors are passed through unchanged. The allocated channel id is read only
          // when the result is OK.
          return new MethodResult<long>(response.Result);
        }

        return new MethodResult<long>(response.ReturnValue.AllocatedChannelID);
      }
      finally
      {
        (_proxy as IDisposable)?.Dispose();
      }
    }
  }
}
