using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;

/// <summary>
/// Adapter of a the HttpResponse https://docs.microsoft.com/en-us/dotnet/api/system.net.httplistenerresponse in order to unit test all
/// methods
/// </summary>
public class HttpResponseAdapter : IHttpResponse
{
    /// <summary>
    /// Members pass straight through to HttpListenerResponse. Headers and status take effect only
    /// until the body starts being written.
    /// </summary>
    private readonly HttpListenerResponse _response;

    /// <summary>
    /// The status code of the response
    /// </summary>
    public int StatusCode
    {
        get { return _response.StatusCode; }
        set { _response.StatusCode = value; }
    }

    /// <summary>
    /// The output stream of the body
    /// </summary>
    public Stream OutputStream => _response.OutputStream;

    /// <summary>
    /// The headers of the response
    /// </summary>
    public NameValueCollection Headers => _response.Headers;

    /// <summary>
    /// The object-class of the response body as string
    /// </summary>
    public string ContentType
    {
        get { return _response.ContentType; }
        set { _response.ContentType = value; }
    }

    /// <summary>
    /// The flag chunked transfers to quickly give the Body Cam the response
    /// </summary>
    public bool SendChunked
    {
        get { return _response.SendChunked; }
        set { _response.SendChunked = value; }
    }

    /// <summary>
    /// The length of the content
    /// </summary>
    public long ContentLength64
    {
        get { return _response.ContentLength64; }
        // Set this before writing to OutputStream; a body that does not match the declared length
        // makes HttpListener throw.
        set { _response.ContentLength64 = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpResponseAdapter" />
    /// </summary>
    /// <param name="response">http response to store</param>
    public HttpResponseAdapter(HttpListenerResponse response)
    {
        // A null response is rejected here, so the members above never meet a null response.
        _response = response ?? throw new ArgumentNullException(nameof(response));
    }

    #region methods

    /// <summary>
    /// Method to append header information
    /// </summary>
    /// <param name="name">The header name</param>
    /// <param name="value">The header value</param>
    public void AppendHeader(string name, string value)
    {
        _response.AppendHeader(name, value);
    }
        
    #endregion
}
