/*
 * Scans a whole archived time range for motion. Start asks the archive to stream frames to
 * DecodeFrames, which shrinks them to at most VGA size and queues them in Images. DecodeFrames
 * holds the producer back while more than 50 frames are queued. A worker thread running
 * ProcessFrames compares each queued frame with the one before it through ImageProcessor.IsMotion,
 * and records one result per motion event, skipping repeats within the dead time. Start polls for
 * cancellation every 100 ms while the worker runs; on cancel it stops the archive stream, joins
 * the worker and empties the queue.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SolneDor.Media;

namespace SolneDor.Media
{
    public class ISearchFull : ISearchImpl, ISearch
    {
        /// <summary>
        /// Progress and time estimates are refreshed only on every this many processed frames.
        /// </summary>
        protected static int FrameDistanceUpdate = 20;

        static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ISearchFull));

        /// <summary>
        /// Counts the 20 ms waits for frames, logged as total waiting time.
        /// </summary>
        private long _amountOfSleeping;

        public List<MediaFrame> Start()
        {
            if (!IsTimeValid())
            {
                return null;
            }

            ResetAllValues();

            RequestedImageTime = Math.Max(1, SearchStart);
            // Frames are requested before the worker starts, and frames arriving early wait in the
            // queue.
            RequestFrames();

            ISearchIPThread = new Thread(ProcessFrames)
            {
                Name = "ISearchIPThread",
                Priority = ThreadPriority.Normal,
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture
            };
            ISearchIPThread.Start();

            SearchStartedTime = DateTime.Now;

            while (!IsCanceled && !EndReached)
            {
                if (IsCancelled != null)
                {
                    IsCanceled = IsCancelled();
                }
                Thread.Sleep(100);
            }

            if (EndReached && !IsCanceled)
            {
                Cancel?.Invoke();
            }

            // On cancel the archive stream is stopped and EndReached set, then the worker is
            // joined and queued frames are dropped. After a normal end the worker has already set
            // EndReached after its loop.
            if (IsCanceled)
            {
                try
                {
                    ArchiveCameraGridObject.Stop();
                    EndReached = true;
                }
                catch (Exception ex)
                {
                    Log.Error("ISearchStartFullSearch", new Error(ErrorCode.ISearchStopFullSearchFailed) + ex.Message);
                }

                RequestedImageTime = SearchEnd;
                ISearchIPThread?.Join();
                lock (ImagesLock)
                {
                    Images.Clear();
                }
                GC.Collect();
            }

            Log.Info("ISearchStartFullSearch", $"{FpsProcessTotal} images processed within the search.");
            Log.Info("ISearchStartFullSearch", $"{ISearchResults.Count} results found within the search.");
            return ISearchResults;
        }

        private void ResetAllValues()
        {
            IsCanceled = false;
            // The value 1 keeps the worker's loop condition ActualImageTime < SearchEnd true until
            // the first frame sets a real time.
            ActualImageTime = 1;
            ISearchResults.Clear();
            Images.Clear();
            DeadTime = SearchPreferences.DeadTime;
            EndReached = false;
            Progress.Reset();
        }

        public void Stop()
        {
            IsCanceled = true;
        }

        protected virtual void RequestFrames()
        {
            var mft = MediaFrameTargetFormat.ByteArrayTargetFormat;
            // The target rate is SearchFPS scaled by 1000: 2 frames per second becomes 2000.
            mft.TargetFrameRate = (long)SearchPreferences.SearchFPS * 1000;

            // Frames between SearchStart and SearchEnd arrive through the DecodeFrames callback.
            ArchiveCameraGridObject.RequestArchiveFrames(DecodeFrames, mft, MediaTypes, -1, SearchStart, SearchEnd, float.MaxValue);
        }

        private void ProcessFrames()
        {
            _amountOfSleeping = 0;
            // Motion state is carried from pair to pair: whether the last pair moved, and the time
            // of the last recorded event.
            var wasMotionBefore = false;
            var lastMotionTime = 0L;
            var isFirstFrame = true;
            var lastProcessStep = DateTime.Now;
            SearchStartedTime = DateTime.Now;
            // DecodeFrames sets SearchEndReached on the last-frame marker. The loop then drains
            // the queue until only one frame is left, stops after 60 s without a processed frame,
            // or ends at SearchEnd or on cancel.
            SearchEndReached = false;

            var imageProcessingStopwatch = new Stopwatch();
            imageProcessingStopwatch.Reset();

            //Read the data
            while (!IsCanceled && ActualImageTime < SearchEnd && (Images.Count > 1 || !SearchEndReached))
            {
                //Search canceled because preview frames didnt arrive long enough
                if ((DateTime.Now - lastProcessStep).TotalSeconds > 60)
                {
                    break;
                }

                //When we dont have any images in the queue just wait
                if (Images.Count > 1)
                {
                    // At least two frames are needed: Images[0] is the previous frame and
                    // Images[1] the current one. Removing index 0 afterwards makes the current
                    // frame the previous one for the next pass.
                    imageProcessingStopwatch.Start();
                    lastProcessStep = DateTime.Now;
                    Progress.NumberOfFramesProcessed++;
                    FpsProcessTotal++;

                    var referenceFrame = Images[1]; //The Mediaframe of the currentImageTime
                    ActualImageTime = referenceFrame.TimeStamp;

                    if (isFirstFrame)
                    {
                        isFirstFrame = false;
                        CalculateStartEndOfMask(referenceFrame.Width, referenceFrame.Height);
                    }

                    // The mask is built from the first frame's size. When the current frame's size
                    // differs from the previous one, the mask is rebuilt and this pair is not
                    // checked for motion.
                    if (!DoImagesHaveTheSameSize(referenceFrame))
                    {
                        CalculateStartEndOfMask(referenceFrame.Width, referenceFrame.Height);
                    }
                    else
                    {
                        (wasMotionBefore, lastMotionTime) = WasMotionBefore(referenceFrame, wasMotionBefore, lastMotionTime);
                    }

                    UpdateProgressTime(lastProcessStep);
                    UpdateProgressBar(referenceFrame);

                    lock (ImagesLock)
                    {
                        if (Images.Count > 0)
                        {
                            Images.RemoveAt(0);
                        }
                    }
                    imageProcessingStopwatch.Stop();
                }
                else
                {
                    Thread.Sleep(20);
                    _amountOfSleeping++;
                }
            }
            // Both flags are set after the loop however it ended, including a stall or a cancel,
            // so Start's wait loop ends.
            SearchEndReached = true;
            EndReached = true;
            Log.Info("ProcessFrames", "ISearch Image processing took: " + imageProcessingStopwatch.Elapsed);
            Log.Info("ProcessFrames", "Waited for images and sleeping: " + TimeSpan.FromMilliseconds(_amountOfSleeping * 20));
        }

        private void UpdateProgressTime(DateTime frameSeen)
        {
            var frameSearchTime = DateTime.Now - frameSeen;

            if (frameSearchTime.TotalSeconds > 0)
            {
                Progress.MilliWorkingFramerate = (int)(1.0 / frameSearchTime.TotalMilliseconds); //in ms
            }
        }

        private bool DoImagesHaveTheSameSize(MediaFrame actualFrame)
        {
            // Images.First() is the previous frame, still queued at index 0.
            var referenceFrame = Images.First();
            return referenceFrame.Height == actualFrame.Height && referenceFrame.Width == actualFrame.Width;
        }

        private (bool wasMotionBefore, long lastMotionTime) WasMotionBefore(MediaFrame referenceFrame, bool wasMotionBefore, long lastMotionTime)
        {
            // No motion clears the flag but keeps the time of the last recorded event.
            if (!ImageProcessor.IsMotion(referenceFrame.DataArray, Images[0].DataArray, SearchPreferences.PixelThreshold))
            {
                return (false, lastMotionTime);
            }

            // Ongoing motion within the dead time adds no result and keeps the earlier event time,
            // so the dead time counts from the start of the event, not from the latest moving
            // frame.
            if (wasMotionBefore && IsFrameInDeadTime(referenceFrame.TimeStamp, lastMotionTime))
            {
                return (true, lastMotionTime);
            }

            // For a new event, a copy of the frame is stored and its time becomes the reference
            // for the dead time.
            AddResult(referenceFrame.GetCopy());
            Progress.NumberOfEvents++;
            return (true, referenceFrame.TimeStamp);
        }

        private bool IsFrameInDeadTime(long referenceFrameTime, long lastMotionTime)
        {
            // A preference DeadTime of 0 or less turns the check off. Otherwise a frame is in dead
            // time up to and including DeadTime*1000 units after the last event: DeadTime 5 and a
            // last event at 10000 cover frames up to 15000.
            return SearchPreferences.DeadTime > 0 && !(referenceFrameTime > lastMotionTime + DeadTime * 1000);
        }

        private void UpdateProgressBar(MediaFrame referenceFrame)
        {
            // Runs only on every FrameDistanceUpdate-th processed frame.
            if (Progress.NumberOfFramesProcessed % FrameDistanceUpdate != 0)
            {
                return;
            }

            // Gives the fraction of the time range covered, from the current frame's time stamp:
            // halfway gives 0.5 and 50 percent.
            var progress = (double)(referenceFrame.TimeStamp - SearchStart) / (SearchEnd - SearchStart);
            Progress.ProgressPercentage = (int)(progress * 100);
            // The frames of the whole range, from the rate so far: 500 frames at 25 % give 2000.
            if (progress > 0)
            {
                Progress.NumberOfFramesToBeProcessed = (long)(Progress.NumberOfFramesProcessed / progress);
            }

            var durationSinceStart = DateTime.Now - SearchStartedTime;

            UpdateProgressState?.Invoke(Progress);

            // The archive view follows the newest result found so far.
            if (JumpToPointInArchive != null && ISearchResults.Count > 0)
            {
                JumpToPointInArchive(ISearchResults.Last().TimeStamp);
            }

            // Without progress no remaining time is estimated, which also keeps
            // CalculateRemainingTime from dividing by zero.
            if (progress <= 0)
            {
                return;
            }

            var timeLeft = CalculateRemainingTime(durationSinceStart.TotalSeconds, progress);
            // Only the Minutes and Seconds components of the span are passed, each 0 to 59.
            UpdateTimeLeft?.Invoke(timeLeft.Minutes, timeLeft.Seconds);
        }

        private TimeSpan CalculateRemainingTime(double timeNeededSoFar, double progress)
        {
            // Scales the elapsed time by the share still to do: 60 s at 0.25 gives 180 s.
            return TimeSpan.FromSeconds(timeNeededSoFar * ((1 - progress) / progress));
        }

        private void CalculateStartEndOfMask(int width, int height)
        {
            // Rebuilds the mask for this size and finds the byte index of the first and last
            // masked pixel, stepping 3 bytes per pixel. With no masked pixel FirstByteMask ends at
            // the mask length, which leaves the motion scan empty; the backward scan stops at the
            // first index not above 3.
            ImageProcessor.Width = width;
            ImageProcessor.DetectionMask = CalculateMask(AreaOfInterest, width, height);

            int i;
            for (i = 0; i < ImageProcessor.DetectionMask.Length; i += 3)
            {
                if (ImageProcessor.DetectionMask[i] > 0)
                {
                    break;
                }
            }
            ImageProcessor.FirstByteMask = i;

            for (i = ImageProcessor.DetectionMask.Length - 3; i > 3; i -= 3)
            {
                if (ImageProcessor.DetectionMask[i] > 0)
                {
                    break;
                }
            }
            ImageProcessor.LastByteMask = i;
        }

        private void DecodeFrames(MediaFrame incomingMediaFrame)
        {
            // Applies back-pressure: the delivering thread blocks, polling every 10 ms, while more
            // than 50 frames wait.
            while (Images.Count > 50)
            {
                Thread.Sleep(10);
            }

            incomingMediaFrame.ReferenceByteArray();

            // The last-frame marker only signals the end of the stream and is not queued.
            if (incomingMediaFrame.LastFrame)
            {
                SearchEndReached = true;
                return;
            }

            // Frames without pixel data are dropped.
            if (incomingMediaFrame.DataArray == null)
            {
                return;
            }

            // Bild wird auf max 640x480 verkleinert, um Performance zu sparen, da die Detection auf einem VGA Bild fast uneingeschränkt möglich ist

            incomingMediaFrame = DownsSizeFrameIfNeeded(incomingMediaFrame);

            lock (ImagesLock)
            {
                // The frame is added under ImagesLock, the same lock the worker holds when it
                // removes the oldest frame.
                if (incomingMediaFrame.FrameData != null)
                {
                    Images.Add(incomingMediaFrame);
                }
            }
        }

        private MediaFrame DownsSizeFrameIfNeeded(MediaFrame incomingMediaFrame)
        {
            var hasBeenDownsized = false;

            var height = incomingMediaFrame.Height;
            var width = incomingMediaFrame.Width;

            // Portrait frames are capped at 480 wide and 640 high, and all others, square ones
            // included, at 640 by 480. Each side is clamped on its own, so 1920x1080 becomes
            // 640x480 and the aspect ratio can change.
            if (height > width)
            {
                if (incomingMediaFrame.Width > 480)
                {
                    width = 480;
                    hasBeenDownsized = true;
                }
                if (incomingMediaFrame.Height > 640)
                {
                    height = 640;
                    hasBeenDownsized = true;
                }
            }
            else
            {
                if (incomingMediaFrame.Width > 640)
                {
                    width = 640;
                    hasBeenDownsized = true;
                }
                if (incomingMediaFrame.Height > 480)
                {
                    height = 480;
                    hasBeenDownsized = true;
                }
            }

            if (hasBeenDownsized)
            {
                // The frame is resized through the ref parameter, and whatever it then refers to
                // is returned.
                ImageProcessing.ResizeMediaFrameWithoutCopy(ref incomingMediaFrame, width, height);
            }

            return incomingMediaFrame;
        }
    }
}
