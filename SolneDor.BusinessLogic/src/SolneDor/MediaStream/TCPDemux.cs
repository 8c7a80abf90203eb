using System;
using System.Linq;
using System.Net.Sockets;
using SolneDor.Base;
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.MediaStream
{
    /// <summary>
    /// Reader steps: find the sync point, read the header in parts, then read the frame body.
    /// </summary>
    internal enum TCPDemuxSocketReaderStates
    {
        Synchronize,
        ReadHeaderPart,
        ReadHeader,
        ReadFrame
    }

    /// <summary>
    /// Shared TCP connection that carries several sessions and sends frames to receivers by session
    /// ID.
    /// </summary>
    public interface ITCPDemux
    {
        /// <summary>
        /// Raised when the shared socket fails; every session on it is affected.
        /// </summary>
        event SolneDor.BusinessLogic.MediaStream.OnConnectionBrokenHandler OnConnectionBroken;

        long DemuxID { get; }

        /// <summary>
        /// Does some house keeping after the last reference to this object has been released
        /// </summary>
        void FreeCommonResources();

        /// <summary>
        /// only one misc. frame per connection
        /// </summary>
        void Open(StreamReceiver imageStream, UInt64 sessionId);

        /// <summary>
        /// Removes a sesion-id from the sessionlist
        /// </summary>
        void RemoveSession(UInt64 sessionId);

        /// <summary>
        /// Raises OnConnectionBroken with the given details.
        /// </summary>
        void RaiseOnConnectionBroken(ConnectionBrokenEventArgs e);

        /// <summary>
        /// Socket that carries the video data of all sessions.
        /// </summary>
        Socket VideoDataSocket { get; set; }
        ServerAddress RemoteHost { get; set; }
    }
}
