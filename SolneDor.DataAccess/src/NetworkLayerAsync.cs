using System;
using System.Net.Sockets;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Transport on a plain socket that receives with BeginReceive. Each chunk is handed on
    /// whole, and the callback returns the size of the next chunk (0 ends listening). When the
    /// peer goes away, an accepted (incoming) connection reports Closed and an outgoing one Lost.
    /// </summary>
    public class NetworkLayerAsync : INetworkLayer
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(NetworkLayerAsync));

        private readonly object _sendLock = new object();
        private ISocket _socket;
        private bool _isIncoming;
        private string _name;
        private Func<byte[], int> _onDataReceived;
        private byte[] _chunk;
        private int _received;
        private volatile bool _disposed;

        public Action<ConnectionState> OnConnectionStateChanged { get; set; }

        public bool Connected
        {
            get
            {
                try
                {
                    return !_disposed && _socket != null && _socket.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Throws SocketException(NotConnected) if the socket is not connected.
        /// </summary>
        public void Init(ISocket socket, bool isIncoming)
        {
            if (!socket.Connected)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }
            _socket = socket;
            _isIncoming = isIncoming;
        }

        public Error StartListeningForData(int initialBytesToRead, Func<byte[], int> dataReceivedCallback, string name)
        {
            if (initialBytesToRead <= 0 || dataReceivedCallback == null)
            {
                return new Error(ErrorCode.Unknown);
            }
            _name = name;
            _onDataReceived = dataReceivedCallback;
            _chunk = new byte[initialBytesToRead];
            _received = 0;
            Receive();
            return Error.OK;
        }

        private void Receive()
        {
            try
            {
                _socket.BeginReceive(_chunk, _received, _chunk.Length - _received, SocketFlags.None, OnReceived, null);
            }
            catch (Exception e)
            {
                ConnectionEnded(e.Message);
            }
        }

        private void OnReceived(IAsyncResult ar)
        {
            int count;
            try
            {
                count = _socket.EndReceive(ar);
            }
            catch (Exception e)
            {
                ConnectionEnded(e.Message);
                return;
            }
            if (count == 0)
            {
                ConnectionEnded("closed by the remote side");
                return;
            }

            _received += count;
            if (_received < _chunk.Length)
            {
                Receive();
                return;
            }

            var next = _onDataReceived(_chunk);
            if (next <= 0 || _disposed)
            {
                return;
            }
            _chunk = new byte[next];
            _received = 0;
            Receive();
        }

        private void ConnectionEnded(string reason)
        {
            if (_disposed)
            {
                return;
            }
            Log.Info("ConnectionEnded", _name, reason);
            OnConnectionStateChanged?.Invoke(_isIncoming ? ConnectionState.Closed : ConnectionState.Lost);
        }

        public Error Send(byte[] header, byte[] data)
        {
            lock (_sendLock)
            {
                if (!Connected)
                {
                    return new Error(ErrorCode.Network_NotConnected);
                }
                var buffer = new byte[header.Length + (data?.Length ?? 0)];
                Array.Copy(header, buffer, header.Length);
                if (data != null)
                {
                    Array.Copy(data, 0, buffer, header.Length, data.Length);
                }
                try
                {
                    _socket.Send(buffer, 0, buffer.Length, SocketFlags.None);
                }
                catch (Exception e)
                {
                    Log.Info(nameof(Send), _name, e.GetType().Name + ": " + e.Message);
                    return new Error(ErrorCode.Network_WriteReadError);
                }
                return Error.OK;
            }
        }

        public MethodResult<byte[]> Serialize(GObject obj)
        {
            if (obj == null)
            {
                return new MethodResult<byte[]>(new Error(ErrorCode.SRPC_InvalidGObject));
            }
            try
            {
                return new MethodResult<byte[]>(ByteArraySerializer.GObjectToByteArray(obj));
            }
            catch (Exception e)
            {
                Log.Info(nameof(Serialize), _name, e.Message);
                return new MethodResult<byte[]>(new Error(ErrorCode.Unknown));
            }
        }

        public void Dispose()
        {
            _disposed = true;
            try
            {
                _socket?.Close();
            }
            catch (Exception e)
            {
                Log.Debug(nameof(Dispose), _name, e.Message);
            }
        }
    }
}
