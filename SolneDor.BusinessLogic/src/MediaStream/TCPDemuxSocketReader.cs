/*
 * Reads framed media data from one connected TCP socket and hands each complete frame to the
 * receiver that GetStreamReceiver returns for the frame's session ID. ReadStreamingDataInternal
 * opens the streams and blocks in ReadStreamingData, a state machine in which ReadHeader fills a
 * 26-byte header and ReadFrame fills the payload. Synchronize and ReadHeaderPart slide through the
 * bytes one at a time to regain alignment after bad data. Ping headers only refresh
 * LastPingReceived. A closed connection surfaces as EndOfStreamException, which invokes
 * ConnectionBroken; every exit ends in FreeResources, and Close stops the loop from outside.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    ///     Internal TcpDemux Class
    /// </summary>
    internal class TCPDemuxSocketReader
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TCPDemuxSocketReader));

        /// <summary>
        /// Data Socket
        /// </summary>
        private Socket _dataSocket;
        /// <summary>
        /// Read-only view of the socket that does not own it; _dataStream reads through it with a 1
        /// MB buffer.
        /// </summary>
        private NetworkStream _netStream;
        /// <summary>
        /// Owns the socket, so closing it also closes the socket.
        /// </summary>
        private NetworkStream _dummyNetWriteStream;
        private BufferedStream _dataStream;
        /// <summary>
        /// Sliding window of the last four bytes during resync: three sync bytes and the short
        /// header byte.
        /// </summary>
        private readonly byte[] _sync = new byte[4];  //! Sync Wort Buffer

        /// <summary>
        /// Filled over as many reads as needed, with _frameOffset tracking how far; the resync path
        /// uses only the first 22 bytes.
        /// </summary>
        private readonly byte[] _headerBuffer = new byte[26];    //! Longheader Buffer

        /// <summary>
        ///     wird aufgerufen wenn die verbindung unterbrochen wurde
        /// </summary>
        internal Action<string> ConnectionBroken;

        /// <summary>
        /// Refreshed on every ping header; until the first ping it holds the construction time.
        /// </summary>
        internal DateTime LastPingReceived = DateTime.Now;

        private TCPDemuxSocketReaderStates _state;             //!Decode State
        private int _frameNr;                                  //! current framenr
        private int _frameSize;                                //! current framesize
        /// <summary>
        /// Counts the bytes already in whichever buffer the current state fills; InitStateData sets
        /// it back to 0.
        /// </summary>
        private int _frameOffset;                              //! current data offset
        private ulong _sessionID;                               //! 64 Bit session Identifier
        private ushort _transactionID;
        /// <summary>
        /// Set by Close; the loop checks it after each step.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// A new array is allocated for every frame, so the next frame's reads do not write into
        /// one already handed on.
        /// </summary>
        private byte[] _frameBytes;

        /// <summary>
        /// Delegate to return the media stream which has to receive byte array
        /// </summary>
        internal Func<ulong, IStreamReceiver<TcpMediaStreamFrame>> GetStreamReceiver;

        /// <summary>
        /// The Demux is only created from the singleton TcpDemux itself, so the constructor is meant to be internal
        /// </summary>
        /// <param name="dataSocket"></param>
        internal TCPDemuxSocketReader(Socket dataSocket)
        {
            // No I/O happens until ReadStreamingDataInternal is called.
            _dataSocket = dataSocket;
        }

        internal void ReadStreamingDataInternal()
        {
            try
            {
                // Set dummy networkStream to get ACK from OS
                _dataSocket.ReceiveBufferSize = 1048576;
                _dummyNetWriteStream = new NetworkStream(_dataSocket, FileAccess.Write, true);

                // Not owning the socket, so the socket's lifetime follows _dummyNetWriteStream
                // alone.
                _netStream = new NetworkStream(_dataSocket, FileAccess.Read, false);
                _dataStream = new BufferedStream(_netStream, 1048576);
                // Blocks until the socket disconnects, the demux exits, Close is called or an
                // exception escapes.
                ReadStreamingData();

                Log.Debug("ReadStreamingData", "TcpDemuxThread exit");
            }
            catch (EndOfStreamException)
            {
                // Only an end of stream reports a broken connection; other exceptions are just
                // logged.
                ConnectionBroken?.Invoke("TCPDemuxThread: Exception in TCPDemuxthread, closing connection...");
            }
            catch (Exception e)
            {
                // During shutdown the exception is expected and logged at debug level.
                if (TcpDemux.Exiting)
                    Log.Debug("ReadStreamingData", "TcpDemuxThread exit");
                else
                    Log.Error("ReadStreamingData", "TcpDemuxThread exception: " + e);
            }
            finally
            {
                // Runs on every exit path, including after an exception.
                FreeResources();
            }
        }
        private void FreeResources()
        {
            // Free other state (managed objects).
            try
            {
                // Closing the owning write stream also closes the socket.
                if (_dummyNetWriteStream != null)
                {
                    _dummyNetWriteStream.Close();
                    _dummyNetWriteStream = null;
                }

                if (_dataStream != null)
                {
                    // _dataStream is not set to null, so a second call, from Close and then the
                    // finally block, closes it again.
                    _dataStream.Close();
                }
            }
            catch (Exception e)
            {
                Log.Error("freeResources", "TcpDemuxThread close dummyNetWriteStream: Exception: " + e);
            }

            _dataSocket = null;

            // free supplier references and events
            GetStreamReceiver = null;
        }
        private void ReadStreamingData()
        {
            // Starts in ReadHeader on the assumption that the stream begins at a header boundary;
            // any unknown state falls back to Synchronize.
            InitStateData();
            _state = TCPDemuxSocketReaderStates.ReadHeader;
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
                        _state = TCPDemuxSocketReaderStates.Synchronize;
                        break;
                }
                // A stop takes effect only after the blocking read in the current step returns.
                if (TcpDemux.Exiting)
                    return;
                if (_closing)
                    return;
            }
        }
        private void InitStateData()
        {
            // Frame number and transaction ID are not reset; they are overwritten before the next
            // frame is sent.
            _frameSize = 0;
            _frameOffset = 0;

            _sessionID = 0;
            for (var i = 0; i < 4; i++)
                _sync[i] = 0;
        }
        private void Synchronize()
        {
            // Reads one byte into the last slot of the window.
            var count = _dataStream.Read(_sync, 3, 1);
            if (TcpDemux.Exiting)
                return;

            // A read of 0 bytes means the peer closed the connection.
            if (count == 0)                                      //Verbindung geschlossen
            {
                Log.Info("Synchronize", "Requested packet length: " + (26 - _frameOffset));
                throw new EndOfStreamException();
            }

            // The first three window bytes are compared with the sync constant; the upper nibble
            // of byte 3 must be 1, so 0x13 is accepted and 0x23 is not.
            var syncWord = (uint)ByteArraySerializer.ReadIntX(_sync, 3, 0);
            if (syncWord == 0x5ee896)
            {
                var shortHeader = (int)ByteArraySerializer.ReadIntX(_sync, 1, 3);
                var length = (shortHeader & 0xf0) >> 4;
                if (length == 1)     //  immer nur 1 lang
                {
                    // Resets _frameOffset so ReadHeaderPart fills _headerBuffer from 0, and clears
                    // the window for any later resync.
                    InitStateData();                                 //! frame loeschen
                    _state = TCPDemuxSocketReaderStates.ReadHeaderPart;
                    return;
                }
            }

            // Shifts the window left, so [a,b,c,d] becomes [b,c,d,d]; the next read then
            // overwrites slot 3.
            for (var i = 0; i < 3; i++)
                _sync[i] = _sync[i + 1];
        }
        private void ReadHeaderPart()
        {
            // Synchronize already consumed the first four header bytes, so only 22 remain and
            // every field sits four bytes earlier than in ReadHeader: session ID at 0, transaction
            // ID at 8, frame number at 10 and size at 14.
            var tempCount = _dataStream.Read(_headerBuffer, _frameOffset, 22 - _frameOffset);
            if (TcpDemux.Exiting)
                return;

            if (tempCount == 0)                                  //Verbindung geschlossen
            {
                Log.Info("ReadHeader", "Requested packet length: " + (26 - _frameOffset));
                throw new EndOfStreamException();
            }

            // Partial reads add up; the state stays the same until all 22 bytes are in.
            _frameOffset += tempCount;
            if (_frameOffset == 22)
            {
                // Called before the fields are read because it zeroes _sessionID and _frameSize;
                // it also sets _frameOffset to 0 for ReadFrame.
                InitStateData();                                 //! frame nur ggf. loeschen
                _sessionID = (ulong)ByteArraySerializer.ReadIntX(_headerBuffer, 8, 0);    //  SessionID lesen

                _frameSize = ByteArraySerializer.ReadInt4(_headerBuffer, 14);

                var zahl = ByteArraySerializer.ReadInt4(_headerBuffer, 10);
                // A ping is a size of zero or less or a frame number of -1; reading goes back to
                // normal header reads, now aligned.
                if (_frameSize <= 0 || zahl == -1)
                {
                    Log.Debug("readHeaderPart", "TcpDemux: Ping received");
                    LastPingReceived = DateTime.Now;
                    _state = TCPDemuxSocketReaderStates.ReadHeader;
                    return;
                }
                _frameNr = zahl;
                _transactionID = (ushort)ByteArraySerializer.ReadIntX(_headerBuffer, 2, 8);
                // Frames over 100,000,000 bytes start a resync instead of being allocated.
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

                _frameBytes = new byte[_frameSize];
                _state = TCPDemuxSocketReaderStates.ReadFrame;
            }
        }
        private void ReadHeader()
        {
            var tempCount = 0;
            // Up to three reads that return 0 are tried, each followed by a 100 ms sleep, so about
            // 300 ms pass before the connection counts as closed.
            var retry = 0;
            //!Lese neuen LongHeader
            do
            {
                try
                {
                    tempCount = _dataStream.Read(_headerBuffer, _frameOffset, 26 - _frameOffset);
                    if (TcpDemux.Exiting)       // tcp_fmn_exit_flag
                        return;
                    if (tempCount == 0)
                    {
                        Log.Info("ReadHeader", "DM does not send any data. Retry count: " + retry + " Requested packet length: " + (26 - _frameOffset));
                        Thread.Sleep(100);
                    }
                }
                catch (Exception e)
                {
                    // tempCount is still 0 when the loop breaks here, so the check below turns any
                    // read exception into EndOfStreamException.
                    Log.Info("ReadHeader", "Network Exception: " + e);
                    break;
                }

                retry++;
            } while (tempCount == 0 && retry < 3);
            //Verbindung geschlossen
            if (tempCount <= 0 || !_dataSocket.Connected)
            {
                Log.Info("ReadHeader", "DM closed content stream connection.");
                throw new EndOfStreamException();
            }

            // Partial reads add up; the header is parsed only once all 26 bytes are in.
            _frameOffset += tempCount;
            if (_frameOffset == 26)
            {
                // Header layout: bytes 0 to 2 sync, 3 short header, 4 to 11 session ID, 12 and 13
                // transaction ID, 14 to 17 frame number, 18 to 21 size.
                var syncWord = (uint)ByteArraySerializer.ReadIntX(_headerBuffer, 3, 0);
                if (syncWord == 0x5ee896)         // Sync-Word?
                {
                    var shortHeader = (int)ByteArraySerializer.ReadIntX(_headerBuffer, 1, 3);
                    var length = (shortHeader & 0xf0) >> 4;
                    if (length != 1)          //  immer nur 1 lang
                    {
                        Log.Info("ReadHeader", "Failed Header hierarchy. Resync");
                        InitStateData();
                        _state = TCPDemuxSocketReaderStates.Synchronize;
                        return;
                    }

                    // Called before the fields are read because it zeroes _sessionID and
                    // _frameSize.
                    InitStateData();                            //! frame loeschen
                    _sessionID = (ulong)ByteArraySerializer.ReadIntX(_headerBuffer, 8, 4);    //  SessionID lesen
                    _frameSize = ByteArraySerializer.ReadInt4(_headerBuffer, 18);

                    var zahl = ByteArraySerializer.ReadInt4(_headerBuffer, 14);
                    if (_frameSize <= 0 || zahl == -1)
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

                    _frameNr = zahl;
                    _transactionID = (ushort)ByteArraySerializer.ReadIntX(_headerBuffer, 2, 12);
                    _frameBytes = new byte[_frameSize];
                    _state = TCPDemuxSocketReaderStates.ReadFrame;
                    return;
                }

                // Ping-Header mit eigenem 4 Byte Magic
                var pingMagic = (uint)ByteArraySerializer.ReadIntX(_headerBuffer, 4, 0);
                // A header with the 4-byte ping constant counts as a ping only if its size is zero
                // or less or its number is -1; otherwise it falls through to the resync below.
                if (pingMagic == 0xDABADABA)
                {
                    InitStateData();
                    _frameSize = ByteArraySerializer.ReadInt4(_headerBuffer, 18);
                    var pingNr = ByteArraySerializer.ReadInt4(_headerBuffer, 14);
                    if (_frameSize <= 0 || pingNr == -1)
                    {
                        Log.Debug("[readHeader]", "TcpDemux: Ping received");
                        LastPingReceived = DateTime.Now;
                        _state = TCPDemuxSocketReaderStates.ReadHeader;
                        return;
                    }
                }
                Log.Info("ReadHeader", "Failed to find Magic. Resync");
                InitStateData();
                _state = TCPDemuxSocketReaderStates.Synchronize;
            }
        }

        private void ReadFrame()
        {
            var tempCount = 0;
            var retry = 0;

            //!Frame lesen
            do
            {
                try
                {
                    // Asks only for the bytes still missing, so a read never runs into the next
                    // header.
                    tempCount = _dataStream.Read(_frameBytes, _frameOffset, _frameSize - _frameOffset);
                    if (TcpDemux.Exiting)       // tcp_fmn_exit_flag
                        return;
                    if (tempCount == 0)
                    {
                        Log.Info("ReadFrame", "DM does not send any data. Retry count: " + retry + " Requested packet length: " + (26 - _frameOffset));
                        Thread.Sleep(100);
                    }
                }
                catch (Exception e)
                {
                    Log.Info("ReadFrame", "Network Exception: " + e);
                    break;
                }
                retry++;
            } while (tempCount == 0 && retry < 3);

            //Verbindung geschlossen
            if (tempCount <= 0 || !_dataSocket.Connected)
            {
                Log.Info("ReadFrame", "DM closed content stream connection.");
                throw new EndOfStreamException();
            }
            var receiveTime = 0L;
            _frameOffset += tempCount;
            // For example, a 5000-byte frame read as 4096 and then 904 bytes completes on the
            // second call.
            if (_frameOffset == _frameSize)
            {
                SendFrame(receiveTime);
                InitStateData();
                _state = TCPDemuxSocketReaderStates.ReadHeader;
            }
        }

        private void SendFrame(long receiveTime)
        {
            // Exceptions are caught so that a failing receiver does not end the read loop.
            try
            {
                if(GetStreamReceiver == null)
                {
                    Log.Error("SendFrame","No GetStreamReceiver delegate");
                    return;
                }
                var stream = GetStreamReceiver.Invoke(_sessionID);
                // Frames for a session with no receiver are dropped without a log.
                if (stream == null)
                    return;
                stream.EnqueueFrame(new TcpMediaStreamFrame(_frameBytes, _transactionID, _frameNr, receiveTime));
            }
            catch (ObjectDisposedException ode)
            {
                Log.Debug("SendFrame", "ObjectDisposedException: " + ode.Message);
            }
            catch (Exception e)
            {
                Log.Info("SendFrame", "Exception : " + e);
            }
        }

        /// <summary>
        /// Marks the reader as closing so the loop returns after its current step, then releases
        /// the streams and the socket.
        /// </summary>
        internal void Close()
        {
            _closing = true;
            FreeResources();
        }
    }
}
