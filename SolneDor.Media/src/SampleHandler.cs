/*
 * Base for handlers that queue media frames. It keeps a blocking queue with its lock, stop and
 * ready flags, and frame counters, and Dispose stops the handler and empties the queue under
 * SampleHandlerLock.
 */
using System;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.Media
{
	public abstract class SampleHandler : IDisposable
	{
		protected int DataBufferSize = 1;
		protected int FramesDeliveredProperty;
		protected int FramesReceivedProperty;
		protected bool Stop;
		protected IntPtr DataPointer;
		protected static ILogger Log { get; set; }
		protected object SampleHandlerLock = new object();

		public TimeStampTracker TimestampTracker { get; set; }
		public bool Ready { get; set; }
		public bool LastFrameDelivered { get; set; }
		public bool Initialized { get; set; }
		internal BlockingQueue<MediaFrame> SampleQueue;

		internal void StopHandler()
		{
			Stop = true;
		}

		internal void StartHandler()
		{
			Ready = true;
		}

		/// <summary>
		/// A nonzero result is only logged: negative values as DirectShowError, positive values as
		/// DirectShowWarning. The static Log must already be assigned before such a result arrives.
		/// </summary>
		internal static void CheckForError(int hr, string additionalText)
		{
			if (hr != 0)
			{
				string errorText = DirectShowLib.DES.DESError.GetErrorText(hr);
				string errorType = (hr < 0) ? "DirectShowError" : "DirectShowWarning";
				Log.Warn(errorType, additionalText + ":" + errorText);
			}
		}

		protected long SampleQueueTimeRange
		{
			get
			{
				// The span is the absolute difference between the head and tail timestamps, for
				// example 400 for 1000 and 1400; it is 0 for zero or one queued frames.
				lock (SampleQueue.SyncRoot)
				{
					if (SampleQueue.Count <= 1)
					{
						return 0;
					}

					return Math.Abs(SampleQueue.Peek().TimeStamp - SampleQueue.Last().TimeStamp);
				}
			}
		}

		/// <summary>
		/// Clears the sample queue
		/// </summary>
		public virtual void Dispose()
		{
			lock (SampleHandlerLock)
			{
				//Stop the handler & reset variables
				StopHandler();

				//Clear the queue
				SampleQueue.Clear();
			}
		}
	}
}
