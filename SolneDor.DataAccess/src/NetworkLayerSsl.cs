/*
 * Wraps an already connected socket and its SslStream so that messages can be sent and incoming
 * data read as frames of a known size. Init must come first, because Send and the reader thread
 * both use the stream it stores. StartListeningForData starts a background thread. That thread
 * reads exactly the requested number of bytes and passes them to the callback, and the callback
 * returns how many bytes to read next. One ManualResetEvent, set by StopReading, stops the reader
 * whether the stop comes from a restart, from Dispose or from the end of the stream. Send writes a
 * header, then optional data, under a lock, and reports failures as Error values.
 */
using SolneDor.Base;
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;

namespace SolneDor.DataAccess
{
    public class NetworkLayerSsl : INetworkLayer, IDisposable
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(NetworkLayerSsl));
        private SslStream _stream;
        private string _name;
        private Socket _socket;
        private Thread _listenerThread;
        /// <summary>
        /// Set by StopReading to end the read loop. Listen waits on it together with each pending
        /// read, and StartListeningForData resets it only after the previous thread has been
        /// joined.
        /// </summary>
        private readonly ManualResetEvent _stopReadingEvent = new ManualResetEvent(false);
        private bool _disposed;
        /// <summary>
        /// Set by StartListeningForData. Its return value is the byte count of the next frame to
        /// read, and zero ends the loop.
        /// </summary>
        private Func<byte[], int> _onDataReceived;

        public Action<ConnectionState> OnConnectionStateChanged { set; get; }

        public bool Connected
        {
            get
            {
                // Any exception while reading the socket state is logged and reported as not
                // connected.
                try
                {
                    return _socket != null && _socket.Connected;
                }
                catch (Exception ex)
                {
                    _log.Warn(nameof(Connected), "Exception check socket: " + ex);
                }

                return false;
            }
        }

        public void Init(Socket socket, SslStream stream)
        {
            // SetSocket throws before either field is assigned if the socket is not connected, so
            // a failed Init leaves _socket and _stream unchanged.
            SetSocket(socket);
            _stream = stream;
        }

        public void Dispose()
        {
            // The stop event is set first so that a listener waiting on a read wakes, breaks out
            // and can be joined. The stream is closed only after that thread has ended.
            StopReading();

            if (_listenerThread != null)
            {
                _listenerThread.Join();
                _listenerThread = null;
            }

            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }

            if (_socket != null)
            {
                try
                {
                    _socket.Close();
                    _socket = null;
                }
                catch (Exception ex)
                {
                    _log.Debug(nameof(Dispose), _name, "Exception while closing socket: " + ex.Message);
                }
            }

            _disposed = true;
        }

        private void StopReading()
        {
            _stopReadingEvent.Set();
        }

        private void SetSocket(Socket socket)
        {
            if (!socket.Connected)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }

            _socket = socket;
        }

        private void CallConnectionStateChanged(ConnectionState newState)
        {
            OnConnectionStateChanged?.Invoke(newState);
        }

        /// <summary>
        /// Runs on the listener thread. It reads one frame of tobeReadBytes bytes, gives it to the
        /// callback and uses the returned count as the size of the next frame. It repeats until it
        /// is stopped, disconnected, handed a short frame or given a zero.
        /// </summary>
        private void Listen(object state)
        {
            CallConnectionStateChanged(ConnectionState.Opened);
            // state is the boxed initialBytesToRead that StartListeningForData passes to
            // Thread.Start.
            var tobeReadBytes = (int)state;
            var array = new byte[2048];

            try
            {
                while (ShouldListenForIncomingData())
                {
                    // read the requested number of bytes in chunks until the whole chunk is read
                    // or the read has been cancelled (Stop)
                    var totalRead = 0;

                    var memoryStream = new MemoryStream();

                    while (totalRead < tobeReadBytes)
                    {
                        // Each read asks for at most 2048 bytes. For a 5000-byte frame with full
                        // reads, the requests are 2048, 2048 and 904.
                        int bytesToBeReadThisRun = Math.Min(array.Length, tobeReadBytes - totalRead);
                        var ar = BeginReadData(array, 0, bytesToBeReadThisRun, null);

                        // Index 1 means the stop event fired before the read finished. The frame
                        // stays incomplete, so the check after the inner loop ends the outer loop.
                        if (WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle, _stopReadingEvent }) == 1)
                        {
                            break;
                        }

                        var bytesRead = EndReadData(ar);

                        // Zero bytes means the peer closed the stream. Setting the stop event here
                        // also makes ShouldListenForIncomingData return false.
                        if (bytesRead == 0)
                        {
                            StopReading();
                            break;
                        }

                        memoryStream.Write(array, 0, bytesRead);

                        totalRead += bytesRead;
                    }

                    // A frame cut short by a stop or by the end of the stream never reaches the
                    // callback.
                    if (_onDataReceived == null || totalRead != tobeReadBytes)
                    {
                        break;
                    }

                    if (totalRead > 0)
                    {
                        // The callback receives exactly the bytes requested and returns the size
                        // of the next frame.
                        tobeReadBytes = _onDataReceived.Invoke(memoryStream.ToArray());
                        if (tobeReadBytes == 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Info(nameof(Listen), _name, ex.ToString());
            }

            // Reached on every exit, normal or by exception, so each Opened raised at the start is
            // followed by Closed.
            CallConnectionStateChanged(ConnectionState.Closed);
        }

        private bool ShouldListenForIncomingData()
        {
            // WaitOne(0) below only tests the event and never blocks.
            bool shouldReceive = Connected;

            // responsible for Stop()
            if (_stopReadingEvent.WaitOne(0))
            {
                shouldReceive = false;
            }

            // responsible for Dispose()
            if (_disposed)
            {
                shouldReceive = false;
            }

            return shouldReceive;
        }

        public Error Send(byte[] header, byte[] data)
        {
            // Locking keeps the header and data of concurrent sends from interleaving on the
            // stream.
            lock (this)
            {
                if (!Connected)
                {
                    _log.Info(nameof(Send), _name, "Socket not connected - sending not possible");
                    return new Error(ErrorCode.Network_NotConnected);
                }

                try
                {
                    if (data != null)
                    {
                        // header must not be null. A null header throws, and the general catch
                        // reports it as Unknown.
                        WriteData(header, 0, header.Length);
                        WriteData(data, 0, data.Length);
                        Flush();
                    }
                    else
                    {
                        WriteData(header, 0, header.Length);
                        Flush();
                    }
                }
                catch (IOException ex)
                {
                    _log.Info(nameof(Send), _name, $"{nameof(IOException)} in {nameof(WriteData)}: {ex}");
                    // A write failure is treated as a lost connection: subscribers get Closed and
                    // the caller gets an error code instead of an exception.
                    CallConnectionStateChanged(ConnectionState.Closed);

                    return new Error(ErrorCode.Network_WriteReadError);
                }
                catch (Exception ex)
                {
                    _log.Info(nameof(Send), _name, $"{nameof(Exception)} in {nameof(WriteData)}: {ex}");
                    CallConnectionStateChanged(ConnectionState.Closed);

                    return new Error(ErrorCode.Unknown);
                }

                return Error.OK;
            }
        }


        public Error StartListeningForData(int initialBytesToRead, Func<byte[], int> dataReceivedCallback, string name)
        {
            if (initialBytesToRead < 0 || dataReceivedCallback == null)
            {
                return new Error(ErrorCode.Unknown);
            }

            // A running listener is stopped and joined before the event is reset. Otherwise it
            // could miss the stop signal.
            if (_listenerThread != null)
            {
                StopReading();
                _listenerThread.Join();
                _listenerThread = null;
            }

            _name = name;
            _onDataReceived = dataReceivedCallback;
            _listenerThread = new Thread(Listen)
            {
                Name = "Network listen for " + _name,
                IsBackground = true
            };

            // Reset before Start so that the new thread does not see the old stop signal and exit
            // at once.
            _stopReadingEvent.Reset();
            _listenerThread.Start(initialBytesToRead);

            return new Error(ErrorCode.NoError);
        }

        public MethodResult<byte[]> Serialize(GObject obj)
        {
            // A null object gives SRPC_InvalidGObject, while a throwing serializer or a null
            // result gives Unknown, so callers only need to check the error.
            if (obj == null)
            {
                _log.Info(nameof(Serialize), _name, "GObject is null");
                return new MethodResult<byte[]>(new Error(ErrorCode.SRPC_InvalidGObject));
            }

            byte[] objSerialized;
            try
            {
                objSerialized = ByteArraySerializer.GObjectToByteArray(obj);
            }
            catch (Exception ex)
            {
                _log.Info(nameof(Serialize), _name, "Error with serializing the GObject: " + ex.Message);
                return new MethodResult<byte[]>(new Error(ErrorCode.Unknown));
            }

            if (objSerialized == null)
            {
                return new MethodResult<byte[]>(new Error(ErrorCode.Unknown));
            }

            return new MethodResult<byte[]>(objSerialized);
        }

        private IAsyncResult BeginReadData(byte[] array, int offset, int count, AsyncCallback callback)
        {
            // No callback is passed. Listen sees completion through AsyncWaitHandle and then calls
            // EndReadData.
            return _stream.BeginRead(array, offset, count, callback, _stream);
        }

        private int EndReadData(IAsyncResult result)
        {
            return _stream.EndRead(result);
        }

        private void WriteData(byte[] array, int offset, int count)
        {
            _stream.Write(array, offset, count);
        }

        private void Flush()
        {
            _stream.Flush();
        }
    }
}
