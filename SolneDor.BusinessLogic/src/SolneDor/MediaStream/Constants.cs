/*
 * Holds the fixed sizes, limits and magic values of the media stream protocol that the UDP reader
 * and content frame assembly check incoming data against.
 */
namespace SolneDor.MediaStream
{
	/// <summary>
	/// Constants of the media stream protocol.
	/// </summary>
	public class Constants
	{
		public const int UPDBufferSize = 5242880;
		/// <summary>
		/// Segment header bytes before the payload; the segment's frame size is read at offset 18
		/// and its byte offset at 22.
		/// </summary>
		public const int UDPHHeaderLen = 26;
		public const uint ShortMagicV5 = 4292524762u;
		public const uint MagicV5 = 3669678778u;
		public const uint MagicV6 = 6219756u;
		public const int MaxOldFrames = 20;
		public const int MaxIncompleteContentFrames = 5;
		public const int MaxQueueLenJpegFactor = 30;
		public const int MaxQueueLenPFrameFactor = 50;
		public const int MaxQueueLenIFrameFactor = 65;
		/// <summary>
		/// Input queue length at which the reader empties a stream's queue.
		/// </summary>
		public const int MaxUPDQueueLen = 1400;
		public const int MaxAudioQueueLen = 33;
		public const int TCPQueueTrimSize = 35;
		public const int UDPQueueTrimSize = 70;
		public const int MaxQueueLenInMsec = 250;
		public const int ContentFrameHeaderSize = 20;
	}
}
