using System.Net;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;

/// <summary>
/// Adapter of a the HttpContext https://docs.microsoft.com/en-us/dotnet/api/system.net.httplistenercontext in order to unit test all
/// methods
/// </summary>
public class HttpContextAdapter : IHttpContext
{
    /// <summary>
    /// The Http request
    /// </summary>
    public IHttpRequest Request { get; }

    /// <summary>
    /// The Http response
    /// </summary>
    public IHttpResponse Response { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpContextAdapter" />
    /// </summary>
    /// <param name="context">context to store</param>
    public HttpContextAdapter(HttpListenerContext context)
    {
        // Each HttpListenerContext gets a request and response adapter, so handlers depend only on
        // the interfaces and can be tested without a listener.
        Request = new HttpRequestAdapter(context.Request);
        Response = new HttpResponseAdapter(context.Response);
    }
}
