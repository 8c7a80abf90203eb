using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.MediaStream
{
    /// <summary>
    /// One TCP connection to a device manager that carries the frames of several streaming sessions; TCPDemuxManager opens
    /// it and starts its socket reader, which hands each frame to the stream receiver of its session.
    /// </summary>
    public class TCPDemux : Demuxer, ITCPDemux
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TCPDemux));

        internal static bool Exiting = false;

        private readonly Dictionary<ulong, WeakReference> _imageStreams = new Dictionary<ulong, WeakReference>();
        private readonly object _imageStreamsLock = new object();

        internal bool Initialized = false;
        internal bool NewDispatchHeader;
        internal bool ConnectionIsBroken = false;
        internal string OriginalRemoteHost;
        internal int OriginalRemotePort;
        internal byte[] LastDispatchHeader;
        internal Thread DemuxThread;
        internal TCPDemuxSocketReader TcpDemuxThreadClass;
        internal bool TcpPortReady;
        internal long DemuxIDProperty;

        public event SolneDor.BusinessLogic.MediaStream.OnConnectionBrokenHandler OnConnectionBroken;

        public Socket VideoDataSocket { get; set; }

        public ServerAddress RemoteHost { get; set; }

        public Guid RemoteInstallationID { get; set; } = Guid.Empty;

        public long DemuxID => DemuxIDProperty;

        public override void FreeCommonResources()
        {
            Exiting = true;
            TCPDemuxManager.FreeCommonResources();
        }

        internal void CloseDemux()
        {
            TcpDemuxThreadClass?.Close();
        }

        public void Open(StreamReceiver imageStream, ulong sessionId)
        {
            lock (_imageStreamsLock)
            {
                _imageStreams[sessionId] = new WeakReference(imageStream);
            }
        }

        public void RemoveSession(ulong sessionId)
        {
            lock (_imageStreamsLock)
            {
                _imageStreams.Remove(sessionId);
            }
        }

        public void RaiseOnConnectionBroken(ConnectionBrokenEventArgs e)
        {
            if (ConnectionIsBroken)
            {
                CloseDemux();
            }
            OnConnectionBroken?.Invoke(new SolneDor.BusinessLogic.MediaStream.ConnectionBrokenEventArgs(e.SolneDorMessage));
        }

        internal StreamReceiver GetReceiver(ulong sessionId)
        {
            lock (_imageStreamsLock)
            {
                return _imageStreams.TryGetValue(sessionId, out var reference) ? reference.Target as StreamReceiver : null;
            }
        }

        internal void ConnectionBroken(string message)
        {
            ConnectionIsBroken = true;
            Log.Info("ConnectionBroken", message);
            RaiseOnConnectionBroken(new ConnectionBrokenEventArgs(message + "[" + RemoteHost.Host + ":" + RemoteHost.Port + "]"));
        }
    }
}
