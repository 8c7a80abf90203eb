using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Collections.Generic;

namespace SolneDor.MediaStream
{
	/// <summary>
	/// Represents a Media-Stream-Instance. Manages the Media-Stream.
	/// </summary>
    public interface MediaStream : IDisposable
	{
		/// <summary>
		/// Event that is triggered when a new segment of a Stream is received and can be processed by the client.
		/// </summary>
		Action<MediaFrame> OnNewImageStream
		{
			// Replaced by assignment rather than subscription, so only one handler is active at a
			// time.
			get;
			set;
		}

		/// <summary>
		/// Similar to OnNewImageStream but will output multiple frames at once (irregular frames at the beginning along with deinterlaced frames)
		/// </summary>
		Action<System.Collections.Generic.List<MediaFrame>> OnNewMultipleImageStream
		{
			// Used instead of OnNewImageStream when several frames, such as irregular opening
			// frames and deinterlaced frames, are handed over together.
			get;
			set;
		}

		/// <summary>
		/// Event that is triggered when connection to server is broken.
		/// </summary>
		event OnConnectionBrokenHandler OnConnectionBroken;
		/// <summary>
		/// Sets an flag which prevents that the first not complete frame is processed and provided to client.
		/// </summary>
		bool WaitForNextFullFrame { set; }
		/// <summary>
		/// Sets an flag to only receive Audio-Streams.
		/// </summary>
		bool AudioOnly { get; set; }
		/// <summary>
		/// Sets an flag to place the stream running (true) or stopped/paused (false)
		/// </summary>
		bool Running { set; }
		/// <summary>
		/// Session ID of the stream
		/// </summary>
		ulong SessionID { get;}
		/// <summary>
		/// Demuxer ID of the stream
		/// </summary>
		Int64 DemuxID { get;}
		/// <summary>
		/// Clears the data queue of the stream.
		/// </summary>
		void ClearQueue();
        /// <summary>
        /// Function to initialize an stream. This function is called after calling GetMediaStream. If this function is not called their are no data delivered via stream.
        /// </summary>
        /// <param name="parentEntityType"></param>
        /// <param name="entityType">Type of the Entity for which you get the mediaStream</param>
        /// <param name="sessionID">SessionID</param>
        /// <param name="installationID">Installation ID</param>
        /// <param name="entID">Entity ID</param>
        /// <param name="host">Host Address</param>
        /// <param name="port">Host Port </param>
        /// <param name="multicast">multicast parameters</param>
        /// <param name="isLive">Whether the stream is a live stream or an archive stream</param>
        /// <returns>True if the initialization is successful; False if an error occurs</returns>
        bool Init(EntityType parentEntityType, EntityType entityType, ulong sessionID, Guid installationID, Int64 entID, string host, int port, VsMulticast multicast, bool isLive);
        /// <summary>
        /// Returns information about the stream
        /// </summary>
        /// <param name="queueLength">The length of the data queue</param>
        /// <param name="completeFrames">Total number of received complete frames</param>
        /// <param name="incompleteFrames">Total number of received incomplete frames</param>
        /// <param name="processedSegments">Total number of received and processed segments</param>
        /// <param name="unprocessedSegments">Total number of received segments which can't be processed</param>
        /// <param name="invalidSegments">Total number of not valid segments</param>
        void GetStatistics(out int queueLength, out Int64 completeFrames, out Int64 incompleteFrames, out Int64 processedSegments, out Int64 unprocessedSegments, out Int64 invalidSegments);
        /// <summary>
        /// Resets all statisical informations of the stream
        /// </summary>
        void ResetStatistics();
        /// <summary>
        /// Gets or sets the transaction id of the stream.
        /// </summary>
        UInt16 TransactionID { get; set; }
		/// <summary>
		/// Sends an audio data to the machine.
		/// </summary>
		/// <param name="audioMediaFrame">The audioMediaFrame that should be send.</param>
		/// <returns>OK if the upload was successfull; otherwise an error.</returns>
		Error SendAudioData(MediaFrame audioMediaFrame);


	}

	/// <summary>
	/// Represents a delegate that is triggered when connection to a videosource is broken.
	/// </summary>
	/// <param name="connectionBrokenEventArgs">connection broken EventArgs</param>
	public delegate void OnConnectionBrokenHandler(ConnectionBrokenEventArgs connectionBrokenEventArgs);
}
