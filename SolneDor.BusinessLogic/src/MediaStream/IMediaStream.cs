using System;
using System.Net;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    /// Answer when a connection is broken
    /// </summary>
    /// <param name="connectionBrokenEventArgs">information about the connection broken</param>
    public delegate void OnConnectionBrokenHandler(ConnectionBrokenEventArgs connectionBrokenEventArgs);

    public interface IMediaStream:IDisposable
    {
        /// <summary>
        /// Gets or sets new image stream.
        /// </summary>
        /// <value>
        /// The new image stream.
        /// </value>
        Action<MediaFrameList> OnNewImageStream { get; set; }

#pragma warning disable 1591
        event OnConnectionBrokenHandler OnConnectionBroken;
#pragma warning restore 1591

        /// <summary>
        /// Gets or sets a value indicating whether [wait_for_next_full_frame].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [wait_for_next_full_frame]; otherwise, <c>false</c>.
        /// </value>
        bool WaitForNextFullFrame { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether audio media stream should only deliver audio frames.
        /// Set audioOnly to true for seamless change between different camera streams in a role.
        /// Set audioOnly to false if only audio stream is needed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [only_deliver_audio_frames]; otherwise, <c>false</c>.
        /// </value>
        bool AudioOnly { get; set; }

        /// <summary>
        /// Gets the session ID for this media stream.
        /// </summary>
        ulong SessionID { get; }

        /// <summary>
        /// Gets the TCP demux instance.
        /// </summary>
        long DemuxID { get; }

        /// <summary>
        /// Clears the queue
        /// </summary>
        void ClearQueue();

#pragma warning disable 1591
        /// <summary>
        /// Returns false if the stream could not be set up. isLive tells live streaming apart from
        /// playback.
        /// </summary>
        bool Init(EntityType parentEntityType, EntityType entityType, ulong sessionID, Guid installationID, long entID, string host, int port, VsMulticast multicast, bool isLive);
#pragma warning restore 1591

        /// <summary>
        /// Informs objects who registered to the OnNewImageStream handler about the queue length
        /// </summary>
        void GetStatistics(out int queueLength, out long completeFrames, out long incompleteFrames, out long processedSegments, out long unprocessedSegments, out long invalidSegments);

        /// <summary>
        /// Resets statistics
        /// </summary>
        void ResetStatistics();

        /// <summary>
        /// Gets or sets the transaction ID that was last used for a certain operation.
        /// </summary>
        ushort TransactionID { get; set; }

        /// <summary>
        /// Sends audio data to server
        /// </summary>
        /// <param name="audioMediaFrame">The audio media frame to be send.</param>
        Error SendAudioData(MediaFrame audioMediaFrame);
    }

#pragma warning disable 1591
    public interface IMediaStruct
    {
        DateTime Timestamp { get; }
        int ContentFrameNumber { get; }
        int TotalSegments { get; }
        ulong SessionID { get; }
        int Length { get; }
    }

    /// <summary>
    /// Contravariant in TFrame, so a receiver of a base frame type can be used where a more derived
    /// type is expected.
    /// </summary>
    public interface IStreamReceiver<in TFrame>
    {
        void EnqueueFrame(TFrame frame);

        bool AnyAudioFrameReceived { get; }

        bool WaitForNextFullFrame { get; set; }

        int MaximumSegmentsPerContentFrame { get; }

        ulong SessionID { get; }
        long EntityID { get; }

        VsMulticast Multicast { get; }

        /// <summary>
        /// Gets or sets the transaction ID that was last used for a certain operation.
        /// </summary>
        ushort TransactionID { get; set; }
    }

    public interface ITCPDemux
    {
        event OnConnectionBrokenHandler OnConnectionBroken;

        long DemuxID { get; }
        void FreeCommonResources();

        /// <summary>
        /// One demux serves many sessions, told apart by sessionId. RemoveSession must be called
        /// for each session that is opened.
        /// </summary>
        void Open(IStreamReceiver<TcpMediaStreamFrame> imageStream, ulong sessionId);
        void RemoveSession(ulong sessionId);

        void RaiseOnConnectionBroken(ConnectionBrokenEventArgs e);

        System.Net.Sockets.Socket VideoDataSocket { get; set; }
        ServerAddress RemoteHost { get; set; }
    }

    public interface ITcpDemuxManager
    {
        event OnConnectionBrokenHandler StaticOnConnectionBroken;

        void FreeCommonResources();
        /// <summary>
        /// Instances are looked up from the given parameters, so callers may get back a demux that
        /// is shared with other sessions.
        /// </summary>
        ITCPDemux GetInstance(long entityID, ulong sessionID, string host, int port, Guid installationID);
    }

    public interface IUDPDemux
    {
        /// <summary>
        /// Registers the session.
        /// </summary>
        /// <param name="imageStream">The IStreamReceiver</param>
        /// <param name="sessionId">session id</param>
        /// <returns>
        /// returns true if receive loop is running
        /// </returns>
        bool Open(IStreamReceiver<byte[]> imageStream, ulong sessionId);


        /// <summary>
        /// Closes the specified an media stream.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        void Close(ulong sessionId);

        /// <summary>
        /// Determines whether [is session ID valid] [the specified session ID].
        /// </summary>
        /// <param name="sessionId">The session ID.</param>
        /// <returns>
        ///   <c>true</c> if [is session ID valid] [the specified session ID]; otherwise, <c>false</c>.
        /// </returns>
        bool IsSessionIDValid(ulong sessionId);


        /// <summary>
        /// Sends audio data.
        /// </summary>
        /// <param name="audioBytes">The audio bytes.</param>
        /// <param name="endPoint">The end point.</param>
        /// <param name="sessionID">The session ID.</param>
        Error SendAudioData(byte[] audioBytes, IPEndPoint endPoint, ulong sessionID);
    }

    public interface IUDPDemuxManager
    {
        /// <summary>
        /// Separate instances are kept for unicast and multicast.
        /// </summary>
        IUDPDemux GetInstance(bool multicastEnabled);
    }

    /// <summary>
    /// The states of the TCP demux socket reader
    /// </summary>
    internal enum TCPDemuxSocketReaderStates
    {
        /// <summary>
        /// Search for the network token containing the header information
        /// </summary>
        Synchronize,

        /// <summary>
        /// Read the header part with the version and header information
        /// 
        /// This part has a fixed size that is independent of the chosen 
        /// protocol version
        /// </summary>
        ReadHeaderPart,
        /// <summary>
        /// Read the remainder of the header
        /// 
        /// The rest of the header has a variable size that depends on the 
        /// chosen protocol version
        /// </summary>
        ReadHeader,

        /// <summary>
        /// Read and process the frame
        /// </summary>
        ReadFrame
    }
    #pragma warning restore 1591
}
