using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler;

/// <summary>Handles the requests of one route of the camera's storage protocol.</summary>
public interface IRequestHandler
{
    /// <summary>Whether the request must carry a token that the auth route handed out.</summary>
    bool ValidateRequestToken { get; }

    bool CanHandleRequest(IHttpRequest request);

    AxisHttpStatusCode HandleRequest(IHttpRequest request, IHttpResponse response);
}

/// <summary>Handles every request the web server accepts.</summary>
public interface IHttpContextHandler
{
    void Handle(IHttpContext context);
}
