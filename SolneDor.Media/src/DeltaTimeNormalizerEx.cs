/*
 * Paces frames toward a target span of buffered timestamps by sleeping inside the call instead of
 * returning true. On every call, whatever the frame type, it averages the recent timestamp gaps.
 * It then stretches or shortens that per-frame interval depending on how the queued span compares
 * with TargetBufferSize. It sleeps for whatever part of the interval has not already elapsed since
 * the previous call, restarts the stopwatch and records the timestamp. It reuses the base history
 * and stopwatch but not the P-frame counter or pause flag, and always returns false.
 */
using System;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class DeltaTimeNormalizerEx : DeltaTimeNormalizer
    {
        private static Logger Log = LoggerFactory.GetLogger(typeof(DeltaTimeNormalizerEx));

        // How big should the target buffer size be
        int TargetBufferSize;

        /// <summary>
        /// Spans above the target but within Granularity of it leave the interval unchanged; spans
        /// below the target but within Granularity get the smallest lengthening.
        /// </summary>
        int Granularity = 30; // +-TargetBufferSize

        public DeltaTimeNormalizerEx(int numberOfFrameTimes, int bufferSize, string camName) : base(numberOfFrameTimes, camName)
        {
            this.TargetBufferSize = bufferSize;
            this.NumberOfFrameTimes = numberOfFrameTimes;
        }

        public DeltaTimeNormalizerEx(int numberOfFrameTimes, string camName)
            : base(numberOfFrameTimes, camName)
        {
            this.TargetBufferSize = 300;
            this.NumberOfFrameTimes = numberOfFrameTimes;
        }

        public override bool NormalizeFrameTime(BlockingQueue<SampleHandlerMediaFrame> SampleQueue)
        {
            SolneDor.Base.FrameType frameType = SampleQueue.Peek().FrameType;
            long currentTime = SampleQueue.Peek().TimeStamp;

            //Calculate Average DeltaTime, filter out 0
            long averageDT = 0;
            long validIterations = 0;
            for (int i = 1; i < MyLastTimes.Count - 1; ++i)
            {
                long tmp = MyLastTimes[i + 1] - MyLastTimes[i];
                if (tmp != 0)
                {
                    averageDT += tmp;
                    ++validIterations;
                }
            }

            if (MyLastTimes.Count > 0)
            {
                averageDT += (currentTime - MyLastTimes[MyLastTimes.Count - 1]);
                ++validIterations;
            }

            if (averageDT != 0 && validIterations != 0)
            {
                averageDT = (long)averageDT / validIterations;
            }
            else
            {
                averageDT = 0;
            }

            // An average above the target, such as after a long gap in the stream, is dropped so
            // that this frame is not delayed.
            if (averageDT > TargetBufferSize)
            {
                averageDT = 0;
            }

            SampleHandlerMediaFrame sampleLast = SampleQueue.Last();
            long queueTime = 0;
            if (sampleLast.TimeStamp != 0)
            {
				queueTime = sampleLast.TimeStamp - currentTime;
			}
            
            // The stopwatch restarts on every call here, so the target is one average gap rather
            // than a multiple of it.
            long deltaTime = averageDT;

            if (queueTime < 0)
            {
                deltaTime = 0;
                Log.Error("NormalizeFrameTime", CamName, "Resync TimeStampNormalizer, negative bufferTimeRange");
                NormalizerStopWatch.Reset();
                NormalizerStopWatch.Stop();
                MyLastTimes.Clear();
            }

            // Above twice the target the history is cleared and there is no wait; with a target of
            // 300 and an average of 40, a span of 560 is over 540 and gives 40 - 12 = 28.
            if (queueTime > (TargetBufferSize + TargetBufferSize))
            {                
                deltaTime = 0;
                NormalizerStopWatch.Reset();
                NormalizerStopWatch.Stop();
                MyLastTimes.Clear();

            }
            else if (queueTime > (TargetBufferSize * 1.9))              
            {
                deltaTime -= (long)(averageDT * 0.4);
            }
            else if (queueTime > (TargetBufferSize * 1.8))              
            {
                deltaTime -= (long)(averageDT * 0.3);
            }
            else if (queueTime > (TargetBufferSize * 1.7))  
            {
                deltaTime -= (long)(averageDT * 0.2);
            }
            else if (queueTime > (TargetBufferSize * 1.5))  
            {
                deltaTime -= (long)(averageDT * 0.2);
            }
            else if (queueTime > (TargetBufferSize + Granularity))  
            {
                deltaTime -= (long)(averageDT * 0.1);
            }
            else if (queueTime <= (TargetBufferSize))
            {
                if (queueTime > (TargetBufferSize - Granularity))
                {
                    deltaTime += (long)(averageDT * 0.1);
                }
                else if (queueTime > (TargetBufferSize * 0.5))
                {
                    deltaTime += (long)(averageDT * 0.2);
                }
                else if (queueTime > (TargetBufferSize * 0.3))
                {
                    deltaTime += (long)(averageDT * 0.3);
                }
                else if (queueTime > (TargetBufferSize * 0.2))
                {
                    deltaTime += (long)(averageDT * 0.4);
                }
                else if (queueTime > (TargetBufferSize * 0.1))
                {
                    deltaTime += (long)(averageDT * 0.5);
                }
                else if (queueTime > (0))
                {
                    deltaTime += (long)(averageDT * 0.6);
                }
                else if (queueTime <= (0))
                {
                    deltaTime += (long)(averageDT * 0.7);
                }
            }

            long diff = deltaTime - NormalizerStopWatch.ElapsedMilliseconds;
            if (!NormalizerStopWatch.IsRunning)
            {
                diff = 0;
            }
            // I-frames wait 5 ms less than other frames.
            if (frameType == FrameType.I_Frame)
            {
                diff -= 5;
            }

            // Sleeps only when diff is over 3 and the target is nonzero, and never longer than
            // TargetBufferSize; with a target of 28 and 10 ms elapsed the thread sleeps 18.
            if (diff > 3 && deltaTime!=0)
			{
                if (diff > TargetBufferSize)
                {                    
                    Log.Info("NormalizeFrameTime", CamName, " Calculated Delay Time too high: " + diff.ToString() + " Limit to: " + TargetBufferSize.ToString());
                    diff = TargetBufferSize;
                    // probably the stream is pause between motion intervals
				}
                System.Threading.Thread.Sleep((int)diff);

            }

            // Restarted after the sleep, so the next call measures only the time since this call
            // ended.
            NormalizerStopWatch.Reset();
            NormalizerStopWatch.Start();

            // Warns only when the history is full, fewer than 3 frames are queued and the frame is
            // more than half an average gap late.
            if (diff < -averageDT / 2 && SampleQueue.Count < 3 && MyLastTimes.Count == (NumberOfFrameTimes - 1))
            {   
                Log.Warn("NormalizeFrameTime", CamName, " Image Buffer underrun.... : " + diff.ToString() + "ms, if this happens too often please raise the Image Buffer Size ");
            }

            MyLastTimes.Add(currentTime);
            while (MyLastTimes.Count >= NumberOfFrameTimes)
			{
				MyLastTimes.RemoveAt(0);
			}

            // The bar has 20 dashes with a '#' inserted at the queued span divided by twice the
            // target, scaled to 20 and clamped to 0..20; a target of 300 and a span of 300 put it
            // at index 10.
            if(Log.IsDebugEnabled() && frameType == FrameType.I_Frame){

                SampleHandlerMediaFrame sampleLastLocal = SampleQueue.Last();
                long queueTimeLocal = 0;
                if (sampleLastLocal.TimeStamp != 0)
                {
                    queueTimeLocal = sampleLastLocal.TimeStamp - currentTime;
                }
                
                String timeRangeStr = "--------------------";
                int delayPosition = (int)(queueTimeLocal / (TargetBufferSize * 2.0) * 20.0);

                if (delayPosition > 20)
                {
                    delayPosition = 20;
                }
                if (delayPosition < 0 )
                {
                    delayPosition = 0;
                }
                timeRangeStr = timeRangeStr.Insert(delayPosition, "#");
                if (MyLastTimes.Count == (NumberOfFrameTimes - 1))
                {
                    Log.Debug("NormalizeFrameTime", CamName, "{" + timeRangeStr + "}" + queueTimeLocal.ToString());
                }
            }

            return false;
        }
    }
}
