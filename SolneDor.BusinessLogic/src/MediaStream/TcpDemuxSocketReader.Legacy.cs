/*
 * Reads a TCP byte stream of framed media data and hands each complete frame to the receiver
 * registered for its session ID. ReadStreamingDataInternal opens the socket streams and runs a
 * state loop. The loop moves between reading a 26-byte header, reading the frame body, and
 * resynchronizing byte by byte on the 3-byte magic when a header does not match. Header fields
 * give the session ID, frame number, transaction ID and frame size; a header with size zero or
 * less, or frame number -1, is a ping that only updates LastPingReceived. Finished frames go into
 * the queue of the receiver returned by GetStreamReceiver, and that receiver's DataAvailable event
 * is set. End of stream is reported through ConnectionBroken, and FreeResources runs when the loop
 * ends or Close is called.
 */
#region

using System;
using System.Collections.Generic;
using System.Net.Sockets;

using System.IO;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using SolneDor.MediaStream;

#endregion

namespace SolneDor.BusinessLogic.MediaStream
{
    class TcpDemuxSocketReader
    {
        #region privat in members

        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sliding 4-byte window used while resynchronizing: bytes 0 to 2 are matched against the
        /// magic, and the upper nibble of byte 3 against hierarchy level 1.
        /// </summary>
        private readonly byte[] _sync = new byte[4];

        /// <summary>
        /// Holds one full 26-byte header in ReadHeader. After a resync only 22 bytes are read into
        /// it, because Synchronize already consumed the first 4 header bytes.
        /// </summary>
        private readonly byte[] _headerBuffer = new byte[26];
        #endregion

        #region Constructor

        internal TcpDemuxSocketReader(Socket dataSocket)
        {
            if (_dataSocket != null)
            {
                FreeResources();
            }

            _dataSocket = dataSocket;
        }
        #endregion
        #region Internal members

        /// <summary>
        /// Updated whenever a ping header is parsed; until then it holds the construction time.
        /// </summary>
        internal DateTime LastPingReceived = DateTime.Now;
        internal void ReadStreamingDataInternal()
        {
            try
            {
                // 1 MiB socket receive buffer, matched by the 1 MiB BufferedStream below.
                _dataSocket.ReceiveBufferSize = 1048576;
                // The only way for closing the tcpClient.GetStrem() seems to be the creation of an other stream
                // At the end of this stream.close() will be called for closing the net stream.

                _dummyNetWriteStream = new NetworkStream(_dataSocket, FileAccess.Write, true);
                // This read stream does not own the socket; the socket is closed through the write
                // stream above, which was created owning it.
                _netStream = new NetworkStream(_dataSocket, FileAccess.Read, false);
                _dataStream = new BufferedStream(_netStream, 1048576);
                // Blocks in the state loop until the socket disconnects, Close or TcpDemux.Exiting
                // stops it, or a read throws.
                ReadStreamingData();
                Log.Debug("ReadStreamingData", "TcpDemuxThread exit");
            }
            catch (EndOfStreamException)
            {
                // Raised when a read hits end of stream. ReadHeader, ReadHeaderPart, Synchronize
                // and ReadFrame all signal this by throwing EndOfStreamException.
                ConnectionBroken?.Invoke(
                    "TCPDemuxThread: Exception in TCPDemuxthread, closing connection...");
            }
            catch (Exception ex)
            {
                // During shutdown, exceptions from reads on closed streams are expected, so they
                // are logged at debug level only.
                if (TcpDemux.Exiting)
                {
                    Log.Debug("ReadStreamingData", "TcpDemuxThread exit");
                }
                else
                {
                    Log.Error("ReadStreamingData", "TcpDemuxThread exception: " + ex);
                }
            }
            finally
            {
                // Runs on every exit path of the loop, whether it returned normally or threw.
                FreeResources();
            }
        }

        #endregion
        #region Private members
        
        /// <summary>
        /// Called with a message when the stream ends; it may be null, since it is invoked with ?.
        /// </summary>
        internal Action<string> ConnectionBroken;

        /// <summary>
        /// Maps the session ID from a frame header to its receiver. FreeResources clears it, after
        /// which SendFrame drops frames.
        /// </summary>
        internal Func<ulong, StreamReceiver> GetStreamReceiver;

        
        /// <summary>
        /// Closing the write stream closes the socket, because that stream owns it; closing the
        /// BufferedStream also closes the read NetworkStream beneath it. Errors are logged, and the
        /// socket and receiver lookup are cleared either way.
        /// </summary>
        void FreeResources()
        {
            try
            {
                if (_dummyNetWriteStream != null)
                {
                    _dummyNetWriteStream.Close();
                    _dummyNetWriteStream = null;
                }

                if (_dataStream != null)
                {
                    _dataStream.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Error("freeResources", "TcpDemuxThread close dummyNetWriteStream: Exception: " + ex);
            }

            _dataSocket = null;
            GetStreamReceiver = null;
        }

        void ReadStreamingData()
        {
            InitStateData();
            _state = TCPDemuxSocketReaderStates.ReadHeader;
            // Starts in ReadHeader, expecting the stream to begin on a header boundary; any
            // mismatch falls back to Synchronize. Each state method reads once and may change
            // _state.
            while (_dataSocket.Connected)
            {
                switch (_state)
                {
                    case TCPDemuxSocketReaderStates.Synchronize:
                        Synchronize();
                        break;
                    case TCPDemuxSocketReaderStates.ReadHeaderPart:
                        ReadHeaderPart();
                        break;
                    case TCPDemuxSocketReaderStates.ReadHeader:
                        ReadHeader();
                        break;
                    case TCPDemuxSocketReaderStates.ReadFrame:
                        ReadFrame();
                        break;
                    default:
                        // An unknown state is treated as lost sync.
                        _state = TCPDemuxSocketReaderStates.Synchronize;
                        break;
                }
                // Checked after each step, so Close or a global exit ends the loop once the
                // current read returns.
                if (TcpDemux.Exiting || _closing)
                {
                    break;
                }
            }
        }
        #region State Methods

        /// <summary>
        /// Resets the position within the current header or frame and zeroes the sync window, so a
        /// new match needs four fresh bytes from the stream. _frameNr, _transactionID and
        /// _frameBytes are left as they are.
        /// </summary>
        void InitStateData()
        {
            _frameSize = 0;
            _frameOffset = 0;
            _sessionID = 0;

            for (int i = 0; i < 4; ++i)
            {
                _sync[i] = 0;
            }
        }

        void Synchronize()
        {
            // Each call reads one byte into the last slot of the window, so the window is tested
            // one byte further along the stream per call.
            int nRead = _dataStream.Read(_sync, 3, 1);
            if (TcpDemux.Exiting)
            {
                // We are done
                return;
            }
            if (nRead == 0)
            {
                Log.Info("Synchronize", "Requested packet length: " + (26 - _frameOffset));
                throw new EndOfStreamException();
            }

            // test, if we have a valid header, start reading the header
            if (
            (ByteArraySerializer.ReadIntX(_sync, 3, 0) == 6219756)
            &&
             (((int)ByteArraySerializer.ReadIntX(_sync, 1, 3) & 0xF0) >> 4) == 1
               )
            {
                // The 4 matched bytes are the start of a header, so the offset resets to 0 and
                // ReadHeaderPart reads the remaining 22 bytes.
                InitStateData();
                _state = TCPDemuxSocketReaderStates.ReadHeaderPart;
                return;
            }

            // if not, slide the window by one
            for (int i = 0; i < 3; ++i)
            {
                // Example: a window holding a b c d that fails the test becomes b c d, and the
                // next byte is read into slot 3.
                _sync[i] = _sync[i + 1];
            }
        }

        void ReadHeaderPart()
        {
            // Fills the 22 header bytes that follow the 4 sync bytes. A read may return fewer, so
            // _frameOffset accumulates across calls until it reaches 22.
            int nRead = _dataStream.Read(_headerBuffer, _frameOffset, 22 - _frameOffset);
            if (TcpDemux.Exiting)
            {
                // We are done
                return;
            }
            if (nRead == 0)
            {
                Log.Info("ReadHeader", "Requested packet length: " + (26 - _frameOffset));
                throw new EndOfStreamException();
            }

            _frameOffset += nRead;

            if (_frameOffset == 22)
            {

                // Everything read...
                InitStateData();

                // Offsets here are 4 less than in ReadHeader because the buffer starts after the
                // sync bytes. Session ID is at 0 (4 in a full header), transaction ID at 8 (12),
                // frame number at 10 (14) and frame size at 14 (18).
                _sessionID = (ulong)ByteArraySerializer.ReadIntX(_headerBuffer, 8, 0);

                _frameSize = ByteArraySerializer.ReadInt4(_headerBuffer, 14);
                int frameNr = ByteArraySerializer.ReadInt4(_headerBuffer, 10);

                // PING received?
                if (_frameSize <= 0 || frameNr == -1)
                {
                    // A ping has no body, so the next header is read directly without a resync.
                    Log.Debug("readHeaderPart", "TcpDemux: Ping received");
                    LastPingReceived = DateTime.Now;
                    _state = TCPDemuxSocketReaderStates.ReadHeader;
                    return;
                }

                _frameNr = frameNr;

                _transactionID = (ushort) ByteArraySerializer.ReadIntX(_headerBuffer, 2, 8);

                // Sizes above 100000000 bytes are rejected, and the reader resyncs instead of
                // allocating the buffer.
                if (_frameSize > 100000000)
                {
                    Log.Info("ReadHeader", "Frame size bigger as allowed: Frame size: " + _frameSize);
                    InitStateData();
                    _state = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }
                if (_frameSize <= 0)
                {
                    Log.Info("ReadHeader", "Frame size invalid. Try resync: " + _frameSize);
                    InitStateData();
                    _state = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }

                Log.Info("ReadHeaderPart", "Resync completed successfully");

                // A new array for each frame, so the array passed on by SendFrame is not written
                // again for the next frame.
                _frameBytes = new byte[_frameSize];
                _state = TCPDemuxSocketReaderStates.ReadFrame;
            }
        }

        void ReadHeader()
        {
            int nRead = 0;
            // Up to three reads that return 0 are retried with 100 ms pauses before the connection
            // counts as closed.
            const int MAXRETRY = 3;

            int nTries = 0;
            do
            {
                try
                {
                    nRead = _dataStream.Read(_headerBuffer, _frameOffset, 26 - _frameOffset);
                    if (TcpDemux.Exiting)
                    {
                        // We are done
                        return;
                    }

                    if (nRead == 0)
                    {
                        Log.Info("ReadHeader", "DM does not send any data. Retry count: " + nTries + " Requested packet length: " + (26 - _frameOffset));
                        System.Threading.Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    Log.Info("ReadHeader", "Network Exception: " + ex);
                    // nRead is still 0 here, because the loop only repeats after a zero read, so
                    // the check below turns the exception into EndOfStreamException.
                    break;
                }
                nTries++;
            } while(nRead == 0 && nTries < MAXRETRY);

            // Also ends the loop when the socket reports disconnected even though bytes arrived.
            if (nRead <= 0 || !_dataSocket.Connected)
            {
                Log.Info("ReadHeader", "DM closed content stream connection.");
                throw new EndOfStreamException();
            }

            _frameOffset += nRead;

            // Parsing waits until all 26 bytes have arrived, over one or more calls.
            if (_frameOffset == 26)
            {
                // A header without the magic may still be a ping that begins with the 4-byte value
                // 0xDABADABA. Its size and frame number sit at the same offsets as in a normal
                // header.
                if (ByteArraySerializer.ReadIntX(_headerBuffer, 3, 0) != 6219756)
                {
                    // Check if Ping
                    if ((uint)ByteArraySerializer.ReadIntX(_headerBuffer, 4, 0) == 0xDABADABA)
                    {
                        // Everything read...
                        InitStateData();

                        _frameSize = ByteArraySerializer.ReadInt4(_headerBuffer, 18);
                        int frameNr = ByteArraySerializer.ReadInt4(_headerBuffer, 14);
                        // PING received?
                        if (_frameSize <= 0 || frameNr == -1)
                        {
                            Log.Debug("[readHeader]", "TcpDemux: Ping received");
                            LastPingReceived = DateTime.Now;
                            _state = TCPDemuxSocketReaderStates.ReadHeader;
                            return;
                        }
                    }

                    // Other data without the magic forces a resync. This includes a 0xDABADABA
                    // header with a positive size and a frame number other than -1.
                    Log.Info("ReadHeader", "Failed to find Magic. Resync");

                    InitStateData();
                    _state = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }
                // The upper nibble of byte 3 must be hierarchy level 1, the same rule Synchronize
                // applies.
                if (((int)ByteArraySerializer.ReadIntX(_headerBuffer, 1, 3) & 0xF0) >> 4 != 1)
                {
                    Log.Info("ReadHeader", "Failed Header hierarchy. Resync");
                    InitStateData();
                    _state = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }

                // Everything read...
                InitStateData();

                // Full-header layout: the session ID is 8 bytes at offset 4, the transaction ID 2
                // bytes at 12, the frame number at 14 and the frame size at 18.
                _sessionID = (ulong) ByteArraySerializer.ReadIntX(_headerBuffer, 8, 4);
                _frameSize = ByteArraySerializer.ReadInt4(_headerBuffer, 18);
                int frameNumber12 = ByteArraySerializer.ReadInt4(_headerBuffer, 14);

                // PING received?
                if (_frameSize <= 0 || frameNumber12 == -1)
                {
                    Log.Debug("[readHeader]", "TcpDemux: Ping received");
                    LastPingReceived = DateTime.Now;
                    _state = TCPDemuxSocketReaderStates.ReadHeader;
                    return;
                }

                if (_frameSize > 100000000)
                {
                    Log.Info("ReadHeader", "Frame size bigger as allowed: Frame size: " + _frameSize);
                    InitStateData();
                    _state = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }
                if (_frameSize <= 0)
                {
                    Log.Info("ReadHeader", "Frame size invalid. Try resync: " + _frameSize);
                    InitStateData();
                    _state = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }

                _frameNr = frameNumber12;

                _transactionID = (ushort)ByteArraySerializer.ReadIntX(_headerBuffer, 2, 12);

                _frameBytes = new byte[_frameSize];
                _state = TCPDemuxSocketReaderStates.ReadFrame;
            }
        }

        void ReadFrame()
        {
            int nRead = 0;
            // Same retry and end-of-stream handling as ReadHeader.
            const int MAXRETRY = 3;

            int nTries = 0;
            do
            {
                try
                {
                    // Reads into the rest of the frame. Example: for a 5000-byte frame with 3000
                    // bytes already read, it asks for up to 2000 bytes at offset 3000.
                    nRead = _dataStream.Read(_frameBytes, _frameOffset, _frameSize - _frameOffset);
                    if (TcpDemux.Exiting)
                    {
                        // We are done
                        return;
                    }

                    if (nRead == 0)
                    {
                        Log.Info("ReadFrame", "DM does not send any data. Retry count: " + nTries + " Requested packet length: " + (26 - _frameOffset));
                        System.Threading.Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    Log.Info("ReadFrame", "Network Exception: " + ex);
                    break;
                }
                nTries++;
            } while (nRead == 0 && nTries < MAXRETRY);

            if (nRead <= 0 || !_dataSocket.Connected)
            {
                Log.Info("ReadFrame", "DM closed content stream connection.");
                throw new EndOfStreamException();
            }

            long receiveTime = 0;

            _frameOffset += nRead;
            // Once the body is complete, the frame is handed on and the reader expects a header at
            // the next byte.
            if (_frameOffset == _frameSize)
            {
                SendFrame(receiveTime);
                InitStateData();
                _state = TCPDemuxSocketReaderStates.ReadHeader;
            }
        }

        void SendFrame(long receiveTime)
        {
            try
            {
                // Null after FreeResources or if never assigned; the frame is dropped.
                if (GetStreamReceiver == null)
                {
                    Log.Error("[tcpDemuxThreadClass.sendFrame]", "No GetStreamReceiver delegate");
                    return;
                }

                // A null result means no receiver has this session, and the frame is dropped
                // without logging.
                var mediaStream = GetStreamReceiver.Invoke(_sessionID);

                if (mediaStream != null)
                {
                    // Taking the receiver's QueueLock keeps this enqueue from interleaving with
                    // the dequeue on the receiver's consumer thread.
                    lock (mediaStream.QueueLock)
                    {
                        Queue<object> inputQueue = mediaStream.InputQueue;

                        System.Threading.AutoResetEvent dataAvailable = mediaStream.DataAvailable;
                        if ((inputQueue != null) && (dataAvailable != null))
                        {
                            inputQueue.Enqueue(new TcpMediaStreamFrame(_frameBytes, _transactionID, _frameNr, receiveTime));

                            // Wakes the receiver's thread waiting on this event.
                            dataAvailable.Set();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("SendFrame", "Exception : " + ex);
            }
        }

        #endregion
        #region Private state members

        /// <summary>
        /// Current step of the loop in ReadStreamingData.
        /// </summary>
        TCPDemuxSocketReaderStates _state;

        int _frameNr;

        int _frameSize;

        /// <summary>
        /// Bytes filled so far in the header buffer or the frame array, depending on state; reset
        /// by InitStateData.
        /// </summary>
        int _frameOffset;

        ulong _sessionID;

        ushort _transactionID;

        byte[] _frameBytes;

        /// <summary>
        /// Set by Close; the loop checks it after each step.
        /// </summary>
        bool _closing;

        #endregion

        #region Private Members
        Socket _dataSocket;

        NetworkStream _netStream;

        /// <summary>
        /// Created only so the socket can be closed through it; nothing is written to it.
        /// </summary>
        NetworkStream _dummyNetWriteStream;

        BufferedStream _dataStream;
        #endregion
        #region Close

        internal void Close()
        {
            // Set first so the loop stops even if a read in progress returns normally.
            _closing = true;

            FreeResources();
        }
        #endregion
        #endregion
    }
}
