/*
 * Holds the state of one warmup run: a timer, running and finished flags, a timeout, and a goto
 * timestamp and transaction ID that use -1 for unset.
 */
using SolneDor.Base;

namespace SolneDor.Media
{
	public class PrivacyWarmup
	{
		public System.Threading.Timer Timer;
		public bool IsCurrentlyRunning;
		public bool IsFinished;
		public readonly long Timeout;
		public long GotoTimestamp = -1;
		public int TransactionID = -1;

		public PrivacyWarmup(long timeout)
		{
			Timeout = timeout;
		}

		public long GetTimestamp(StreamMode streamMode, long initializationTimeStamp)
		{
			// Playback with a positive initialization timestamp starts from that timestamp; every
			// other case uses the current time.
			if (streamMode == StreamMode.PLAYBACK && initializationTimeStamp > 0)
			{
				return initializationTimeStamp;
			}

			return TimeConversion.NowAsLong;
		}

		public void WarmupCompleted()
		{
			IsCurrentlyRunning = false;
			IsFinished = true;
		}
	}
}
