/*
 * Paces playback of a queue of media frames by comparing the time elapsed since the last I-frame
 * with the time the P-frames after it are expected to take. The caller passes the queue with the
 * next frame at its front. I-frames record their timestamp and restart the stopwatch. Each P-frame
 * takes its due time from the average gap in the recent timestamp history, shortened when the
 * queue holds a large span of data. A true result means the front frame is not yet due; nothing is
 * recorded, so the same frame can be checked again.
 */
using System;
using SolneDor.Base;
using SolneDor.DataAccess;
using System.Collections.Generic;
using SolneDor.BusinessLogic;

namespace SolneDor.Media
{
    public class DeltaTimeNormalizer
    {
        private static Logger Log = LoggerFactory.GetLogger(typeof(DeltaTimeNormalizer));

        /// <summary>
        /// Counts P-frames released since the last I-frame or resync; it multiplies the average gap
        /// because the stopwatch keeps running from the last I-frame.
        /// </summary>
        int PFrameCounter = 0;

        /// <summary>
        /// Recent frame timestamps, oldest first; trimming keeps at most NumberOfFrameTimes - 1
        /// entries, so NumberOfFrameTimes must be at least 1 or the trim loop calls RemoveAt on an
        /// empty list.
        /// </summary>
        internal List<long> MyLastTimes = new List<long>();
        internal System.Diagnostics.Stopwatch NormalizerStopWatch = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Set when the queued span first exceeds 1000, so the warning and resync happen once per
        /// episode; only the 250 to 1000 bands clear it.
        /// </summary>
        bool Paused = false;
        public int NumberOfFrameTimes = 0;

        public string CamName = "";

        public DeltaTimeNormalizer(int numberOfFrameTimes, string camName)
        {
            NumberOfFrameTimes = numberOfFrameTimes;

            if (camName != null)
            {
                this.CamName = camName;
            }
        }

        public void Reset()
        {
            MyLastTimes.Clear();
            NormalizerStopWatch.Reset();
            NormalizerStopWatch.Stop();

            Log.Debug("Reset", CamName, "Resync TimeStampNormalizer because of Reset");

            PFrameCounter = 0;
        }

        public virtual bool NormalizeFrameTime(BlockingQueue<SampleHandlerMediaFrame> SampleQueue)
        {
            SolneDor.Base.FrameType frameType = SampleQueue.Peek().FrameType;
            long currentTime = SampleQueue.Peek().TimeStamp;

            if (frameType == SolneDor.Base.FrameType.I_Frame)
            {
                MyLastTimes.Add(currentTime);
                while (MyLastTimes.Count >= NumberOfFrameTimes)
                {
                    MyLastTimes.RemoveAt(0);
                }

                NormalizerStopWatch.Reset();
                NormalizerStopWatch.Start();
                PFrameCounter = 0;
                       
                return false;
           }

            if (frameType == SolneDor.Base.FrameType.P_Frame)
            {
                if (PFrameCounter > NumberOfFrameTimes)
                {
                    Log.Error("NormalizeFrameTime", CamName, "Resync TimeStampNormalizer, more P-Frames in a row than expected");
                    NormalizerStopWatch.Reset();
                    NormalizerStopWatch.Stop();
                    MyLastTimes.Clear();
                    PFrameCounter = 0;
                }

                //Calculate Average DeltaTime, filter out 0
                long averageDT = 0;
                long validIterations = 0;
                // Starting at 1 skips the gap between the two oldest entries, zero gaps are
                // ignored, and the gap from the newest entry to the current frame is always
                // counted; with history 0, 40, 80, 120 and current 160 the gaps 40, 40, 40 average
                // to 40.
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

                // Expected time since the I-frame: with the counter at 2 and an average of 40 this
                // is 120.
                long deltaTime = (PFrameCounter + 1) * averageDT;

                SampleHandlerMediaFrame sampleLast = SampleQueue.Last();
                long queueTime = 0;
                if (sampleLast.TimeStamp != 0)
                {
                    queueTime = sampleLast.TimeStamp - currentTime;
                }

                // The span of timestamps still queued shortens the wait so playback catches up; a
                // span of 300 takes 10 percent of 40 off, giving 116.
                if (queueTime > 1000)                
                {
                    deltaTime = 0;
                    if (!Paused)
                    {
                        Log.Warn("NormalizeFrameTime", CamName, "Resync TimeStampNormalizer, more than 1 second of buffered Video Data, timestamp Normalizer is Paused to catch up");
                        NormalizerStopWatch.Reset();
                        NormalizerStopWatch.Stop();
                        MyLastTimes.Clear();
                        PFrameCounter = 0;
                        Paused = true;
                    }
                    
                }
                else if (queueTime > 750)                
                {
                    deltaTime -= (long)(averageDT * 0.5);
                    Paused = false;
                }
                else if (queueTime > 500)                
                {
                    deltaTime -= (long)(averageDT * 0.25);
                    Paused = false;
                }
                else if (queueTime > 250)                
                {
                    deltaTime -= (long)(averageDT * 0.1);
                    Paused = false;
                }

                long diff = deltaTime - NormalizerStopWatch.ElapsedMilliseconds;
                // A stopped stopwatch, after a reset and before the next I-frame, gives no
                // reference point, so the frame is released at once.
                if (!NormalizerStopWatch.IsRunning)
                {
                    diff = 0;
                }


                // With 100 ms elapsed the example diff is 16, so true is returned and the frame
                // stays at the front.
                if (diff > 1)
                {
                    return true;
                }

                if (diff < -averageDT / 2 && SampleQueue.Count < 3 && MyLastTimes.Count == (NumberOfFrameTimes - 1))
                {
                    Log.Debug("NormalizeFrameTime", CamName, " Frame arrived too late.... : " + diff.ToString() + " Frametype: " + frameType.ToString() + " PFramecounter : " + PFrameCounter);
                }

                // Only released P-frames enter the history and advance the counter.
                MyLastTimes.Add(currentTime);
                while (MyLastTimes.Count >= NumberOfFrameTimes)
                {
                    MyLastTimes.RemoveAt(0);
                }
                PFrameCounter++;
              
                return false;
            }
            else
            {
                return false;
            }                
         }

    }
}
