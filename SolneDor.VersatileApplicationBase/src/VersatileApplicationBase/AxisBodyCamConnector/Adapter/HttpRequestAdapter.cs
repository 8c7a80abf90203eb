using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;

/// <summary>
/// Adapter of a the HttpRequest https://docs.microsoft.com/en-us/dotnet/api/system.net.httplistenerrequest in order to unit test all
/// methods
/// </summary>
internal class HttpRequestAdapter : IHttpRequest
{
    /// <summary>
    /// Members pass straight through to HttpListenerRequest, so the body stream can only be read
    /// once.
    /// </summary>
    private readonly HttpListenerRequest _request;

    /// <summary>
    /// The raw url
    /// </summary>
    public string RawUrl => _request.RawUrl;

    /// <summary>
    /// The http method identifier
    /// </summary>
    public string HttpMethod => _request.HttpMethod;

    /// <summary>
    /// The headers of the request
    /// </summary>
    public NameValueCollection Headers => _request.Headers;

    /// <summary>
    /// The Stream of the body
    /// </summary>
    public Stream InputStream => _request.InputStream;

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpRequestAdapter" />
    /// </summary>
    /// <param name="request">http request to store</param>
    public HttpRequestAdapter(HttpListenerRequest request)
    {
        // A null request is rejected here, so the members below never meet a null request.
        _request = request ?? throw new ArgumentNullException(nameof(request));
    }
}
