/*
 * Fetches a newline-separated list of event identifiers from a named-pipe service and hands it to
 * callers. Connect() reads host, pipe name, connect timeout and poll interval from appSettings,
 * logs them, and passes them to the four-argument Connect. That method builds a Client<string> and
 * subscribes OnObjectReceived to it. When the service sends a string, OnObjectReceived stores it
 * and signals a ManualResetEvent. The EventIdentifiers getter blocks on that event, stops the
 * client and returns the stored text, so a connection must be made before the getter is read or it
 * waits with no timeout.
 */
using System;
using System.Configuration;
using System.Threading;
using LANRINIX.Technology.IPC.NamedPipe;
using LANRINIX.Technology.Util;

namespace OcularisEventServer
{
    public class EventIdentifierProvider : LogConsumer, IDisposable
    {
        //input from configuration
        private string m_eventIdentifiers = string.Empty;
        private string m_providerHost = string.Empty;
        private string m_providerPipe = string.Empty;
        private string m_pipeHost = string.Empty;
        private string m_pipeName = string.Empty;
        private int m_connectTimeout = 1000;
        private int m_pollInterval = 1000;

        private Client<string>      m_pipeClient       = null;
        /// <summary>
        /// Starts unsignaled. The parameterless Connect resets it and OnObjectReceived sets it, so
        /// it shows whether identifiers have arrived since that Connect.
        /// </summary>
        private ManualResetEvent    m_identifiersReceived = new ManualResetEvent(false);

        private bool disposed = false;

        public string EventIdentifiers
        {
            get
            {
                // Waits with no timeout for OnObjectReceived. The event stays set afterward, so
                // later reads return at once, and each read stops the client if one is held.
                m_identifiersReceived.WaitOne();
                if (null != m_pipeClient) m_pipeClient.Stop();
                return m_eventIdentifiers;
            }
        }

        public EventIdentifierProvider(ILog logger) 
            : base(logger)
        {

        }

        ~EventIdentifierProvider()
        {
            // Takes the same path as an explicit Dispose call.
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true) ;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    m_identifiersReceived.Dispose();

                    if (null != m_pipeClient)
                    {
                        m_pipeClient.Dispose();
                    }
                }
                disposed = true;
            }
        }

        public bool Connect()
        {
            // Clears any earlier signal so EventIdentifiers waits for a value from this
            // connection.
            m_identifiersReceived.Reset();

            var config = ConfigurationManager.AppSettings;
            ConfigurationManager.RefreshSection("appSettings");
            
            m_pipeHost         = config["identifier-service-host"];
            m_pipeName         = config["identifier-service-pipe"];
            // int.TryParse writes 0 when a key is absent or is not a number, so the 1000 ms
            // defaults become 0 in that case.
            int.TryParse(config["identifier-service-connect-timeout"], out m_connectTimeout);
            int.TryParse(config["identifier-service-poll-interval"], out m_pollInterval);

            string cfgBanner = string.Format("Event identifier provider configuration loaded from file:{0}<{1}>{0}{2}{0}{3}{0}{4}{0}{5}",
                Environment.NewLine,
                AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
                string.Format("Pipe Host:       {0}", m_pipeHost),
                string.Format("Pipe Name:       {0}", m_pipeName),
                string.Format("Connect Timeout: {0}", m_connectTimeout),
                string.Format("Poll Interval:   {0}", m_pollInterval));

            Log(cfgBanner, LogMessageType.Information);

            // Only an empty string ends the call here. A key missing from appSettings gives null,
            // which passes this test and goes on to connect.
            if (string.Empty == m_pipeHost)
            {
                return false;
            }

            return Connect(m_pipeHost, m_pipeName, m_connectTimeout, m_pollInterval);
        }

        public bool Connect(string pipeHost, string pipeName, int connectTimeout, int pollInterval)
        {
            Log("Connecting to event identifier provider..", LogMessageType.Information);

            m_pipeHost      = pipeHost;
            m_pipeName      = pipeName;
            m_connectTimeout = connectTimeout;
            m_pollInterval  = pollInterval;

            // Any earlier client is stopped before its reference is replaced.
            if (null != m_pipeClient)
            {
                m_pipeClient.Stop();
                m_pipeClient = null;
            }

            m_pipeClient = new Client<string>(base.LogProvider, m_pipeHost, m_pipeName, m_connectTimeout, m_pollInterval);
            // The handler is attached before Connect is called, so it is already in place when a
            // string arrives.
            m_pipeClient.ObjectReceived += OnObjectReceived;
            return m_pipeClient.Connect(m_pipeHost, m_pipeName, false);
        }

        public void Disconnect()
        {
            if (null != m_pipeClient)
            {
                m_pipeClient.Stop();
                m_pipeClient = null;
            }
        }

        public void OnObjectReceived(object sender, ObjectReceivedEventArgs<string> e)
        {
            // The text is stored as received. For the log only, lines are joined with commas, so
            // "A\nB" is logged as "A, B".
            m_eventIdentifiers = e.obj;
            Log(
                string.Format(
                    "Event identifiers received:" 
                    + "\r\n{0}",
                    string.Join(", ", m_eventIdentifiers.Split('\n'))),
                LogMessageType.Information);

            // Signaling comes last, so a caller blocked in EventIdentifiers is released only after
            // m_eventIdentifiers holds the new text.
            m_identifiersReceived.Set();
        }
    }

}     
