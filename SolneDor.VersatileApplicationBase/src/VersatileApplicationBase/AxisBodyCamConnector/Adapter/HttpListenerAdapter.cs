using System;
using System.Net;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;

/// <summary>
/// Adapter of a the Http Listener https://docs.microsoft.com/en-us/dotnet/api/system.net.httplistener in order to unit test the endpoint handling
/// </summary>
public class HttpListenerAdapter : IHttpListener, IDisposable
{
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(HttpListenerAdapter));
    private readonly HttpListener _listener;

    /// <summary>
    /// A collection that contain Uniform Resource Identifier (URI) prefixes the HttpListener object is configured to handle
    /// </summary>
    public HttpListenerPrefixCollection Prefixes => _listener.Prefixes;

    /// <summary>
    /// Indicates if it is listening.
    /// </summary>
    public bool IsListening => _listener.IsListening;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="HttpListenerAdapter"/>.
    /// </summary>
    internal HttpListenerAdapter() => _listener = new HttpListener();
    
    /// <summary>
    /// Closes the HTTP listener.
    /// </summary>
    public void Dispose()
    {
        // Close is only called while listening; a listener that never started is left as it is.
        if (_listener.IsListening)
            _listener.Close();
    }

    /// <summary>
    /// Provides access to incoming request data through the adapter
    /// </summary>
    public IHttpContext GetContext()
    {
        // Blocks until a request arrives; a stopped or closed listener throws here.
        var context = _listener.GetContext();
        return new HttpContextAdapter(context);
    }

    /// <summary>
    /// Allows the HTTP listener to start receiving requests.
    /// </summary>
    public void Start()
    {
        try
        { 
            // A failed start, for example from a missing URL reservation or a port in use, is only
            // logged. Callers must check IsListening.
            _listener.Start();
        }
        catch (Exception e)
        {
            Log.Error(nameof(Start),
                $"Cannot start Listener because of {e.Message}");
        }
    }

    /// <summary>
    /// Stops the Listener
    /// </summary>
    public void Stop()
    {
        if (_listener.IsListening)
        {
            _listener.Stop();
        }
    }
}
