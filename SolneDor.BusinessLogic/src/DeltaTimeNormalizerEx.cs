/*
 * Decides, for each queued media frame, whether playback should keep waiting before releasing it.
 * It does this by comparing the time elapsed on the inherited stopwatch with a wait time built
 * from the mean frame interval. The queue overload only extracts the oldest frame, newest frame
 * and count, then hands them to the override. The override records the oldest timestamp and takes
 * the capped mean. It measures how much time the buffer spans and lets CorrectWaittime stretch or
 * shrink the wait around TargetBufferSize. It returns true while more than 3 ms remain; otherwise
 * it logs, restarts the stopwatch and returns false.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{	
	public class DeltaTimeNormalizerEx : DeltaTimeNormalizer
	{		                        
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DeltaTimeNormalizerEx));

        /// <summary>
        /// Compared against timestamp differences between oldest and newest frame, so it is in
        /// timestamp units; 300 by default.
        /// </summary>
        public int TargetBufferSize { get; private set; }

		public DeltaTimeNormalizerEx(int numberOfFrameTimes, string camName, int bufferSize = 300) : base(numberOfFrameTimes, camName)
        {                                 
			TargetBufferSize = bufferSize;
            NumberOfFrameTimes = numberOfFrameTimes;
		}

        public bool CheckIfFrameTimeNeedsToWait(BlockingQueue<MediaFrame> sampleQueue)
        {
            // An empty queue releases immediately without touching the statistics or the
            // stopwatch.
            if (sampleQueue.Count == 0)
            {
                return false;
            }
            // The queue head is treated as the oldest frame and its last element as the newest.
            var olderstFrame = sampleQueue.Peek();
            var newestframe = sampleQueue.Last();
            int bufferCount = sampleQueue.Count;

            return CheckIfFrameTimeNeedsToWait(olderstFrame, newestframe, bufferCount);
        }

        public override bool CheckIfFrameTimeNeedsToWait(MediaFrame oldestFrame, MediaFrame newestframe, int buffercount)
        {
            if (buffercount == 0)
            {
                return false;
            }
            // The oldest timestamp goes into the inherited statistics before the mean is computed,
            // so the mean already includes it.
            AddNewTimestampToStats(oldestFrame.TimeStamp);
            long meantime = CalculateMeanTime();
            long waittime = meantime;
            long bufferTimeRange = 0;

            // A zero timestamp on either end leaves the range at 0, which CorrectWaittime treats
            // as an empty buffer and lengthens the wait by 70% of the mean.
            if (newestframe.TimeStamp != 0 && oldestFrame.TimeStamp != 0)
            {
                bufferTimeRange = newestframe.TimeStamp - oldestFrame.TimeStamp; 
            }
            // A negative range means the newest frame is older than the oldest. CorrectWaittime
            // still runs afterwards, so the result is 0 plus 70% of the mean.
            if (bufferTimeRange < 0)
            {
                Log.Error("CheckIfFrameTimeNeedsToWait", CamName, "Resync TimeStampNormalizer, negative bufferTimeRange");
                waittime = 0;
                Reset();
            }

            waittime = CorrectWaittime(bufferTimeRange, waittime, meantime);

            // This is the time still left since the last release. Example: mean 40, range 300 with
            // target 300 leaves wait 40; after 25 ms elapsed, 15 remain and the method returns
            // true.
            var actualwaittime = waittime - NormalizerStopWatch.ElapsedMilliseconds;

			// A stopped stopwatch, such as after CorrectWaittime hits the over-full case, releases
			// the frame at once.
			if (NormalizerStopWatch.IsRunning == false)
				actualwaittime = 0;  // kann nur passieren im LifeAusnahmefall wenn viele Errors auftreten

            // Key frames are given 5 ms less wait.
            if (oldestFrame.FrameType == FrameType.Key)
            {
                actualwaittime = actualwaittime - 5;
            }

            // A wait of 0 never blocks, and anything of 3 ms or less is released rather than
            // waited for.
            if (actualwaittime > 3 && waittime!=0)
            {
                return true; // restlichen Tims sleepen fertig
            }
            // Buffer underrun
            if ((actualwaittime < -(meantime / 2)) && buffercount < 3 && MyLastTimes.Count == (NumberOfFrameTimes - 1))
            {
                // Warns only when the frame is late by more than half the mean, fewer than 3
                // frames are buffered, and the statistics window holds NumberOfFrameTimes - 1
                // entries.
                Log.Warn("CheckIfFrameTimeNeedsToWait", CamName, " Image Buffer underrun.... : " + actualwaittime + "ms, if this happens too often please raise the Image Buffer Size ");
            }
            LogBufferState(oldestFrame.FrameType, bufferTimeRange);
            // Restarting here makes the next frame's wait count from this release.
            NormalizerStopWatch.Restart();
            return false; //keine Pause nötig 
        }

        /// <summary>
        /// Debug-only, key frames only. It draws a 20-character bar with '#' at
        /// range/(2*target)*20, clamped to 0..20. Example: target 300, range 300 puts it at 10; 600
        /// or more appends it at the end.
        /// </summary>
        private void LogBufferState(FrameType frameType, long bufferTimeRange)
        {
            if (Log.IsDebugEnabled() && frameType == FrameType.Key)
            {
                string arrowVisualizer = "--------------------";
                var arrowPos = (int)((double)bufferTimeRange / ((double)TargetBufferSize * 2) * 20);
                if (arrowPos > 20)
                {
                    arrowPos = 20;
                }
                if (arrowPos < 0)
                {
                    arrowPos = 0;
                }
                arrowVisualizer = arrowVisualizer.Insert(arrowPos, "#");

                if (MyLastTimes.Count == (NumberOfFrameTimes - 1))
                {
                    Log.Debug("CheckIfFrameTimeNeedsToWait", CamName, "{" + arrowVisualizer + "}" + bufferTimeRange);
                }
            }
        }

        /// <summary>
        /// Bands the buffer span against the target. Above 1.4x the wait shrinks by 10–40% of the
        /// mean to drain the buffer; 0.6x–1.4x leaves it as is; below that it grows by 10–70%.
        /// Example: target 300, range 560 (&gt;540) with mean 40 gives 40 - 12 = 28.
        /// </summary>
        private long CorrectWaittime(long bufferTimeRange, long waittime, long meantime)
        {
            // More than twice the target drops the wait and stops the stopwatch. It also clears
            // the time history, so following frames pass without waiting until the statistics
            // refill.
            if (bufferTimeRange > TargetBufferSize * 2)
            {
                waittime = 0;// hammer danach zurücksetzen!
                NormalizerStopWatch.Reset();
                NormalizerStopWatch.Stop();
                MyLastTimes.Clear();
            }
            else if (bufferTimeRange > TargetBufferSize * 1.9)
            {
                waittime = waittime - (long)(meantime * 0.4);
            }
            else if (bufferTimeRange > TargetBufferSize * 1.8)
            {
                waittime = waittime - (long)(meantime * 0.3);
            }
            else if (bufferTimeRange > TargetBufferSize * 1.7)
            {
                waittime = waittime - (long)(meantime * 0.2);
            }
            else if (bufferTimeRange > TargetBufferSize * 1.5)
            {
                waittime = waittime - (long)(meantime * 0.2);
            }
            else if (bufferTimeRange > TargetBufferSize * 1.4)
            {
                waittime = waittime - (long)(meantime * 0.1);
            }
            else if (bufferTimeRange <= TargetBufferSize * 1.4 && bufferTimeRange > TargetBufferSize * 0.6)
            {
            }
            else if (bufferTimeRange > TargetBufferSize * 0.5)
            {
                waittime = waittime + (long)(meantime * 0.1);
            }
            else if (bufferTimeRange > TargetBufferSize * 0.3)
            {
                waittime = waittime + (long)(meantime * 0.2);
            }
            else if (bufferTimeRange > TargetBufferSize * 0.2)
            {
                waittime = waittime + (long)(meantime * 0.3);
            }
            else if (bufferTimeRange > TargetBufferSize * 0.1)
            {
                waittime = waittime + (long)(meantime * 0.4);
            }
            else if (bufferTimeRange > 0)
            {
                waittime = waittime + (long)(meantime * 0.6);
            }
            else if (bufferTimeRange <= 0)
            {
                waittime = waittime + (long)(meantime * 0.7);
            }
            return waittime;
        }

        /// <summary>
        /// A mean above TargetBufferSize becomes 0. Every correction in CorrectWaittime is then a
        /// fraction of 0, so the wait stays 0 and frames are not held.
        /// </summary>
        protected override long CalculateMeanTime()
        {
            long calcMeanTime = base.CalculateMeanTime();
            // meanTime kann maximal so groß wie buffersize sein
            if(calcMeanTime > TargetBufferSize)
            {
                calcMeanTime = 0;
            }
            return calcMeanTime;
        }
    }
}
