/*
 * Holds the state of one TCP connection to a remote host, shared by several media streams that are
 * told apart by session ID. Open and RemoveSession maintain a session-to-receiver table under
 * _imageStreamsLock, and GetReceiver looks up the stream for an incoming session. ConnectionBroken
 * sets ConnectionIsBroken and then raises OnConnectionBroken, which closes the socket reader
 * before notifying subscribers.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Threading;
using System.Net.Sockets;
using System.Linq;
using SolneDor.Base;
using SolneDor.Base.Configuration;


namespace SolneDor.BusinessLogic.MediaStream
{
    public class TcpDemux : Demuxer, ITCPDemux
    {
        private readonly ITcpDemuxManager _tcpDemuxManager;
        internal bool Initialized = false;

        internal bool NewDispatchHeader;
        internal bool ConnectionIsBroken = false;

        internal string OriginalRemoteHost;
        internal int OriginalRemotePort;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TcpDemux));

        internal byte[] LastDispatchHeader;
        internal Thread DemuxThread;
        internal TCPDemuxSocketReader TcpDemuxThreadClass;
        internal bool TcpPortReady;

        internal long DemuxIDProperty;

        public event OnConnectionBrokenHandler OnConnectionBroken;

        public Socket VideoDataSocket { get; set; }
        public ServerAddress RemoteHost { get; set; }
        public Guid RemoteInstallationID { get; set; } = Guid.Empty;
        public long DemuxID => DemuxIDProperty;
        internal TcpDemux(ITcpDemuxManager tcpDemuxManager)
        {
            _tcpDemuxManager = tcpDemuxManager;
        }

        public override void FreeCommonResources()
        {
            Exiting = true;
            _tcpDemuxManager.FreeCommonResources();
        }

        internal void CloseDemux()
        {
            TcpDemuxThreadClass?.Close();
        }

        /// <summary>
        /// Weak references keep this table from holding streams alive. Once a stream is collected,
        /// its entry yields null from GetReceiver until it is removed.
        /// </summary>
        private readonly Dictionary<ulong, WeakReference> _imageStreams = new Dictionary<ulong, WeakReference>();
        private readonly object _imageStreamsLock = new object();

        /// <summary>
        /// Static, so one FreeCommonResources call sets it for every TcpDemux instance.
        /// </summary>
        internal static bool Exiting = false;
        /// <summary>
        /// An existing entry for the same session is replaced, so the last stream opened for a
        /// session ID receives its frames.
        /// </summary>
        public void Open(IStreamReceiver<TcpMediaStreamFrame> imageStream, ulong sessionId)
        {
            lock (_imageStreamsLock)
            {
                if (_imageStreams.ContainsKey(sessionId))
                {
                    _imageStreams.Remove(sessionId);
                }
                _imageStreams.Add(sessionId, new WeakReference(imageStream));
            }
        }

        public void RemoveSession(ulong sessionId)
        {
            try
            {
                lock (_imageStreamsLock)
                {
                    _imageStreams.Remove(sessionId);
                }
            }
            catch(Exception e)
            {
                Log.Error("Close", "Exception closing tcp imageStream: " + e);
            }
        }

        /// <summary>
        /// Subscribers run synchronously on the caller's thread. When the connection is marked
        /// broken, the reader is closed before they run.
        /// </summary>
        public void RaiseOnConnectionBroken(ConnectionBrokenEventArgs e)
        {
            if (ConnectionIsBroken)
            {
                CloseDemux();
            }
            if (OnConnectionBroken != null)
                OnConnectionBroken(e);
        }

        /// <summary>
        /// Returns null when the session is unknown, its stream has been collected, or the target
        /// is not a frame receiver. A TCPMediaStream whose DemuxID differs from this demux's ID is
        /// still returned; the mismatch is only logged.
        /// </summary>
        internal IStreamReceiver<TcpMediaStreamFrame> GetReceiver(ulong sessionId)
        {
            IStreamReceiver<TcpMediaStreamFrame> ret = null;
            lock (_imageStreamsLock)
            {
                _imageStreams.TryGetValue(sessionId, out var reference);
                if (reference != null)
                {
                    ret = reference.Target as IStreamReceiver<TcpMediaStreamFrame>;
                    var receiver = ret as TCPMediaStream;
                    if (receiver != null && receiver.DemuxID != DemuxID)
                    {
                        Log.Warn("GetReceiver", "Frame arrived from a DeviceManager we did not expect it from:");
                        Log.Warn("GetReceiver", "Frame should come from " + receiver.RemoteHost.Host + ":" + receiver.RemoteHost.Port);
                        Log.Warn("GetReceiver", "Frame actually came from " + RemoteHost.Host + ":" + RemoteHost.Port);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The flag is set before raising the event so that RaiseOnConnectionBroken closes the
        /// reader. The message gets "[host:port]" of RemoteHost appended.
        /// </summary>
        internal void ConnectionBroken(string message)
        {
            ConnectionIsBroken = true;
            // Add Remote Address to Message
            string messageExt = "[" + RemoteHost.Host + ":" + RemoteHost.Port.ToString() + "]";
            this.RaiseOnConnectionBroken(new ConnectionBrokenEventArgs(message + messageExt));
        }
    }
}
