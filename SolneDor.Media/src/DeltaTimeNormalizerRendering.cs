/*
 * Paces the rendering of buffered media frames by sleeping the rendering thread between frames,
 * and steers the amount of buffered time toward a target. Each call adds the peek frame's
 * timestamp to the inherited statistics and takes the mean from CalculateMeanTime. It then
 * stretches or shrinks that delay by how far the queue's time range lies from the target, and
 * sleeps for whatever part of the delay has not already passed since the previous call. The
 * inherited stopwatch carries the time between calls; it and MyLastTimes are reset when the range
 * is negative or far too large.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Threading;

namespace SolneDor.Media
{
    public class DeltaTimeNormalizerRendering : DeltaTimeNormalizer
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(DeltaTimeNormalizerRendering));

        /// <summary>
        /// Wanted buffered time range, in the same unit as DelayTime, which is compared with
        /// ElapsedMilliseconds. It also caps the mean in CalculateMeanTime.
        /// </summary>
        private int _targetBufferSize;
        /// <summary>
        /// Half-width of the band around the target in which the delay is left unchanged: with
        /// target 100 and 30, ranges above 70 and up to 130 get no adjustment.
        /// </summary>
        public int Granularity = 30;

        public DeltaTimeNormalizerRendering(int numberOfFrameTimes, int bufferSize, string camName)
            : base(numberOfFrameTimes, camName)
        {
            _targetBufferSize = bufferSize;
            NumberOfFrameTimes = numberOfFrameTimes;
        }

        public DeltaTimeNormalizerRendering(int numberOfFrameTimes, string camName)
            : base(numberOfFrameTimes, camName)
        {
            // Default target when no buffer size is given.
            _targetBufferSize = 100;
            NumberOfFrameTimes = numberOfFrameTimes;
        }

        /// <summary>
        /// Calculates the delay time that has to be waited before a new frame should rendered.
        /// </summary>
        /// <param name="peekFrame"></param>
        /// <param name="newestFrame"></param>
        /// <param name="bufferCount"></param>
        /// <returns></returns>
        public override bool CheckIfFrameTimeNeedsToWait(MediaFrame peekFrame, MediaFrame newestFrame, int bufferCount)
        {
            long currentFPSTimeInMs = peekFrame.TimeStamp;

            AddNewTimestampToStats(currentFPSTimeInMs);

            long myMeanTime = CalculateMeanTime();

            //implemented with timestamps instead of buffercount because timestamps are more preciser.
            long DelayTime = myMeanTime;
            // The time range between the peek frame and the newest frame drives every adjustment
            // below.
            long bufferTimeRange = GetQueueTimeRange(peekFrame, newestFrame);

            #region fix videoloss related mediabuffers
            // A negative range still runs through the else-if chain below, since this if stands
            // alone. With the stopwatch stopped, sleepFor becomes 0, so no sleep happens on this
            // call.
            if (bufferTimeRange < 0)
            {
                DelayTime = 0;
                Log.Error("CheckIfFrameTimeNeedsToWait", CamName, "Resync TimeStampNormalizer, negative bufferTimeRange");
                NormalizerStopWatch.Reset();
                NormalizerStopWatch.Stop();
                MyLastTimes.Clear();
            }
            // A range over three times the target drops the pacing for this call: no sleep, a
            // stopped stopwatch and an emptied MyLastTimes.
            if (bufferTimeRange > _targetBufferSize * 3)
            {
                DelayTime = 0;
                NormalizerStopWatch.Reset();
                NormalizerStopWatch.Stop();
                MyLastTimes.Clear();
            }
            #endregion
            #region long buffer, decrease timeout
            else if (bufferTimeRange > _targetBufferSize + (myMeanTime * 5))
            {
                DelayTime = DelayTime - (long)(myMeanTime * 0.4);
            }
            else if (bufferTimeRange > _targetBufferSize + (myMeanTime * 4))
            {
                DelayTime = DelayTime - (long)(myMeanTime * 0.3);
            }
            else if (bufferTimeRange > _targetBufferSize + (myMeanTime * 3))
            {
                DelayTime = DelayTime - (long)(myMeanTime * 0.2);
            }
            else if (bufferTimeRange > _targetBufferSize + (myMeanTime * 2))
            {
                DelayTime = DelayTime - (long)(myMeanTime * 0.10);
            }
            else if (bufferTimeRange > _targetBufferSize + Granularity)
            {
                DelayTime = DelayTime - (long)(myMeanTime * 0.05);
            }
            #endregion
            #region short buffer, increase timeout
            else if (bufferTimeRange <= _targetBufferSize - Granularity)
            {
                if (bufferTimeRange > _targetBufferSize - (myMeanTime * 2))
                {
                    DelayTime = DelayTime + (long)(myMeanTime * 0.05);
                }
                else if (bufferTimeRange > _targetBufferSize - (myMeanTime * 3))
                {
                    DelayTime = DelayTime + (long)(myMeanTime * 0.10);
                }
                else if (bufferTimeRange > _targetBufferSize - (myMeanTime * 4))
                {
                    DelayTime = DelayTime + (long)(myMeanTime * 0.2);
                }
                else if (bufferTimeRange > _targetBufferSize - (myMeanTime * 5))
                {
                    DelayTime = DelayTime + (long)(myMeanTime * 0.3);
                }
                else if (bufferTimeRange > _targetBufferSize - (myMeanTime * 6))
                {
                    DelayTime = DelayTime + (long)(myMeanTime * 0.4);
                }
                else if (bufferTimeRange > 0)
                {
                    DelayTime = DelayTime + (long)(myMeanTime * 0.6);
                }
                else if (bufferTimeRange <= 0)
                {
                    DelayTime = DelayTime + (long)(myMeanTime * 0.7);
                }
            }
            #endregion

            #region put threadsleep
            // Subtracts the time already spent since the previous call returned, so time outside
            // this method counts toward the delay; with delay 42 and 10 elapsed, it sleeps 32.
            long sleepFor = DelayTime - NormalizerStopWatch.ElapsedMilliseconds;
            // After a reset the stopwatch is stopped, so the next frame is not delayed.
            if (!NormalizerStopWatch.IsRunning)
                sleepFor = 0;

            if (sleepFor > 1 && DelayTime != 0)
            {
                #region fix to not sleep too long
                // Caps the sleep at three means, for example 120 for a mean of 40.
                if (sleepFor > myMeanTime * 3)
                {
                    Log.Debug("CheckIfFrameTimeNeedsToWait", CamName, " Calculated Delay Time too high: " + sleepFor.ToString() + " Limit to: " + (myMeanTime * 3).ToString());
                    sleepFor = myMeanTime * 3;
                }
                #endregion
                Thread.Sleep((int)sleepFor);
            }
            // Restarting here makes the next call measure from the moment this frame was released.
            NormalizerStopWatch.Reset();
            NormalizerStopWatch.Start();

            // Always returns false; the waiting is done inside by sleeping.
            return false;

            #endregion
        }

        /// <summary>
        /// Treats a base mean above the target buffer size as invalid and returns 0. With target
        /// 100, a mean of 150 becomes 0, which zeroes DelayTime and every adjustment, so no sleep
        /// happens until the mean falls back within the target.
        /// </summary>
        protected override long CalculateMeanTime()
        {
            long tmp = base.CalculateMeanTime();
            if (tmp > _targetBufferSize)
            {
                tmp = 0;
            }
            return tmp;
        }

    }
}
