using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;

/// <summary>The listener the web server takes its requests from (HttpListener through HttpListenerAdapter).</summary>
public interface IHttpListener
{
    HttpListenerPrefixCollection Prefixes { get; }

    bool IsListening { get; }

    IHttpContext GetContext();

    void Start();

    void Stop();
}

/// <summary>One request of the camera with the response to it.</summary>
public interface IHttpContext
{
    IHttpRequest Request { get; }

    IHttpResponse Response { get; }
}

public interface IHttpRequest
{
    string RawUrl { get; }

    string HttpMethod { get; }

    NameValueCollection Headers { get; }

    Stream InputStream { get; }
}

public interface IHttpResponse
{
    int StatusCode { get; set; }

    Stream OutputStream { get; }

    NameValueCollection Headers { get; }

    string ContentType { get; set; }

    bool SendChunked { get; set; }

    long ContentLength64 { get; set; }

    void AppendHeader(string name, string value);
}
