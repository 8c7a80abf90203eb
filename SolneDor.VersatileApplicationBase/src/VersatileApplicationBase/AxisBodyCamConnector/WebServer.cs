/*
 * Runs the connector's HTTP or HTTPS listener. Start binds the certificate when a handler is
 * given, registers the URI prefix, launches a dedicated accept thread and starts two timers; Stop
 * undoes these steps. The accept thread gives each request its own thread, which calls the shared
 * IHttpContextHandler and then closes the response stream. One timer probes the server's own URI
 * every ten minutes and sends a notification when the probe fails; the other revalidates the
 * certificate daily. Stop uses the timers Start creates, so Start must run first.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler;
using Timer = System.Timers.Timer;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector
{
    public class WebServer
    {
        /// <summary>
        /// This is the path segment appended to the server's own prefix for the reachability probe.
        /// </summary>
        public const string LANRATRA_ALIVE_CHECK = "LanratraAliveCheck";
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(WebServer));

        private readonly IHttpListener _listener;
        private readonly IHttpContextHandler _httpContextHandler;
        private int _listeningPort;


        private ICertificateHandler _certificateHandler;
        private Thread _listeningThread;
        private Timer _aliveCheckTimer;

        private Timer _certificateValidationTimer;
        /// <summary>
        /// This holds the prefix registered with the listener; the alive check reuses it so the
        /// probe uses the same scheme, host and port.
        /// </summary>
        private string _uri;

        private readonly INotificationHandler _notificationHandler;
        private readonly CertificateValidator _certificateValidator;

        public WebServer(IHttpContextHandler httpContextHandler, IHttpListener listener, INotificationHandler notificationHandler, CertificateValidator certificateValidator)
        {
            _httpContextHandler = httpContextHandler;
            _listener = listener;
            _notificationHandler = notificationHandler;
            _certificateValidator = certificateValidator;
        }


        public void Start(string ipAddress, int listeningPort, ICertificateHandler certificateHandler)
        {
            _listeningPort = listeningPort;
            _certificateHandler = certificateHandler;
            // Certificate setup runs before the prefix is added and the listener starts, so the
            // port is already bound when HTTPS traffic arrives.
            if (_certificateHandler != null)
            {
                InitCertificate();
                _certificateValidator.Validate(_certificateHandler.GetCertificateValidity());
            }

            var protocol = _certificateHandler == null ? "http" : "https";
            _uri = $"{protocol}://{ipAddress}:{_listeningPort}/";
            _listener.Prefixes.Add(_uri);

            // A non-null thread means Start already ran on this instance, so a repeat call throws.
            if (_listeningThread != null)
            {
                throw new InvalidOperationException("This WebServer instance is already running.");
            }

            Log.Info(nameof(ListeningThread), $"WebServer is listening on {ipAddress}:{_listeningPort}.");
            _listeningThread = new Thread(ListeningThread) {Name = "AxisBodyCamListener"};
            _listeningThread.Start();
            _aliveCheckTimer = new Timer();
            _aliveCheckTimer.Elapsed += AliveCheckTimerCallback;
            // 10 × 60 × 1000 = 600,000 ms, so the probe fires every ten minutes; System.Timers
            // raises Elapsed on thread-pool threads.
            _aliveCheckTimer.Interval = 10 * 60 * 1000;
            _aliveCheckTimer.Start();

            _certificateValidationTimer = new Timer();
            _certificateValidationTimer.Elapsed += CertificateValidationCallback;
            _certificateValidationTimer.Interval = 24 * 60 * 60 * 1000; // 24 h
            _certificateValidationTimer.Start();
        }

        /// <summary>
        /// Sends a GET to the server's own URI. The call returns quietly when it succeeds or when
        /// the HttpRequestException message contains "400 (Bad Request)"; any other failure sends
        /// the not-reachable notification.
        /// </summary>
        private void AliveCheckTimerCallback(object sender, EventArgs args)
        {
       
            // The callback accepts any server certificate, so the probe can complete the handshake
            // with whatever certificate is bound to the listener.
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = TrustAllCertificatesCallback
            };
            var client = new HttpClient(handler);

            // The request path is the LANRATRA_ALIVE_CHECK constant appended to the listener
            // prefix, so it reaches this same server through the same scheme and port.
            client.BaseAddress = new Uri(_uri + LANRATRA_ALIVE_CHECK);
            client.DefaultRequestHeaders.Accept.Clear();

            try
            {
                // because of the missing certificate, the call fails with an exception.
                // to test the availability of the server, we check if the exception message contains "400 (Bad Request)".
                // if it does the server is reachable otherwise we create a SMA
                client.GetStringAsync("").GetAwaiter().GetResult(); 
            }
            catch (HttpRequestException e)
            {
                if (e.Message.Contains("400 (Bad Request)")) return;
                _notificationHandler.SendNotification("Web server of Body worn VA module not reachable.", EventType.Event_Camera_Error, ErrorCode.AxisBodyCamConnectorNotReachableError);
            }
            catch (Exception)
            {
                _notificationHandler.SendNotification("Web server of Body worn VA module not reachable.", EventType.Event_Camera_Error, ErrorCode.AxisBodyCamConnectorNotReachableError);
            }
        }

        private void CertificateValidationCallback(object sender, EventArgs args)
        {
            // Runs once a day and passes the current validity to the same validator used during
            // Start.
            _certificateValidator.Validate(_certificateHandler.GetCertificateValidity());
        }

        private static bool TrustAllCertificatesCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
         System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        /// <summary>
        /// Stores the certificate first, then binds it to the listening port under this assembly's
        /// GUID, then logs its details.
        /// </summary>
        private void InitCertificate()
        {
            _certificateHandler.StoreCertificate();
            _certificateHandler.BindCertificateToPort(_listeningPort, GetApplicationId());

            string certificateInfo = _certificateHandler.GetCertificateInfo();
            LogCertificateInfo(certificateInfo);
        }

        private void LogCertificateInfo(string text)
        {
            // Splits on Environment.NewLine and drops empty lines; each remaining line is trimmed
            // and logged with two spaces of indent under a header entry.
            var certificateInfo = text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Log.Info(nameof(InitCertificate), "Used certificate:");
            certificateInfo.ForEach(line => Log.Info(nameof(InitCertificate), "  " + line.Trim()));
        }

        internal string GetApplicationId()
        {
            // The executing assembly must carry a GuidAttribute; otherwise versionInfo is null and
            // reading Value throws.
            var versionInfo = Assembly.GetExecutingAssembly().GetCustomAttribute<GuidAttribute>();
            return versionInfo.Value;
        }

        public void Stop()
        {
            // The timers stop first so that no probe or validation runs during shutdown. Stopping
            // the listener then makes IsListening false, which ends the accept loop.
            _certificateValidationTimer.Stop();
            _certificateValidationTimer.Dispose();

            _aliveCheckTimer.Stop();
            _aliveCheckTimer.Dispose();

            _listener.Stop();
            _certificateHandler?.UnBindCertificateFromPort(_listeningPort);

            if (_listeningThread == null)
            {
                return;
            }
            var sw = new Stopwatch();
            sw.Start();
            // Checks every 200 ms for up to 5,000 ms, about 25 checks, for the accept thread to
            // exit. A thread still alive after that is aborted, and the field is cleared so a
            // later Start passes its running check.
            while (sw.ElapsedMilliseconds < 5000 && _listeningThread.IsAlive)
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(200));
            }
            sw.Stop();
            if (_listeningThread.IsAlive)
            {
                _listeningThread.Abort();
            }
            _listeningThread = null;
        }

        private void ListeningThread()
        {
            try
            {
                // The listener starts on this thread, so a start failure ends the thread through
                // the finally block, which stops the listener and logs the shutdown.
                _listener.Start();

                while (_listener.IsListening)
                {
                    try
                    {
                        // GetContext blocks until a request arrives. An exception is logged and
                        // the loop keeps going for as long as the listener still reports
                        // IsListening.
                        IHttpContext context = _listener.GetContext();
                        // Each request gets a new thread, so a slow handler does not delay
                        // accepting the next connection.
                        var thread = new Thread(HandleContext);
                        thread.Start(context);
                    }
                    catch (Exception e)
                    {
                        Log.Info(nameof(ListeningThread), $"Exception handling connection: {e}");
                    }
                }
            }
            finally
            {
                _listener?.Stop();
                Log.Info(nameof(ListeningThread), $"WebServer has terminated.");
            }
        }

        private void HandleContext(object state)
        {
            // Thread.Start passes the context as object, so it is type-checked before use.
            if (state is IHttpContext context)
            {
                try
                {
                    _httpContextHandler.Handle(context);
                }
                catch (Exception exception)
                {
                    Log.Error(nameof(HandleContext), $"Exception occurred while handling {context.Request}: " + exception);
                }
                finally
                {
                    // The stream is closed in finally, so the response ends whether the handler
                    // returned or threw; the null-conditional skips a missing stream.
                    context.Response.OutputStream?.Close();
                }
            }
            else
            {
                Log.Error(nameof(HandleContext), $"Unknown state: {state}");
            }
        }
    }
}
