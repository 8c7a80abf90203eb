/*
 * Finds one point in an archived time range by bisection. The frames at SearchStart and SearchEnd
 * act as references, and each probe frame between them is judged closer to one or the other, which
 * moves that bound to the probe time. StartSection runs the probing on a worker thread and polls
 * every 100 ms until the worker sets EndReached, or IsCanceled is set by the IsCancelled callback
 * or by the worker. SearchStartNeu, SearchEndNeu and RequestedImageTime are the moving bounds and
 * the probe time, read and written across both threads.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolneDor.Media;

namespace SolneDor.Media
{
    public class ISearchBisection : ISearchImpl, ISearch
    {
        static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ISearchBisection));

        /// <summary>
        /// Holds the most recent probe frame. The first one sets the mask size for the whole
        /// search.
        /// </summary>
        private MediaFrame _actualSearchFrame;

        /// <summary>
        /// Set when the tenth-step scan has already chosen the next probe time, so the next request
        /// keeps RequestedImageTime instead of taking the midpoint.
        /// </summary>
        private bool _probeRequested;

        /// <summary>
        /// function that can be filled from the outside that shows a message box and waits for a reply of the user
        /// </summary>
        public Func<ISearchUserFeedbackResult> ShowUserFeedBack = null;

        public List<MediaFrame> Start()
        {
            // An invalid time range gives null, not an empty list.
            if (IsTimeValid())
            {
                return StartSection();
            }
            return null;
        }

        public List<MediaFrame> StartSection()
        {
            ISearchResults.Clear();
            // An empty or inverted range returns the just-cleared list without starting a worker.
            if (SearchEnd <= SearchStart)
            {
                return ISearchResults;
            }

            Log.Info("StartSection",
                $"SearchStart {TimeConversion.LongToDateTime(SearchStart)}, SearchEnd {TimeConversion.LongToDateTime(SearchEnd)}");
            IsCanceled = false;
            EndReached = false;
            FpsProcessTotal = 0;
            Images.Clear();
            RequestedImageTime = SearchStart;
            SearchEndNeu = SearchEnd;
            SearchStartNeu = SearchStart;

            Log.Debug("StartSection", $"SearchEndNeu: {TimeConversion.LongToDateTimeStringWithMillisec(SearchEndNeu)}");
            Log.Debug("StartSection", $"SearchStartNeu: {TimeConversion.LongToDateTimeStringWithMillisec(SearchStartNeu)}");
            Log.Debug("StartSection", $"SearchEnd: {TimeConversion.LongToDateTimeStringWithMillisec(SearchEnd)}");
            Log.Debug("StartSection", $"SearchStart: {TimeConversion.LongToDateTimeStringWithMillisec(SearchStart)}");

            // Both reference frames are fetched before the worker starts, since every CompareScene
            // call compares against them.
            ImageStart = GetSingleImageSynchronized(SearchStart);
            ImageEnd = GetSingleImageSynchronized(SearchEnd);

            ISearchIPThread = new Thread(ProcessFramesSingleSearch)

            {
                Priority = ThreadPriority.Normal,
                Name = "ISearchIPThread",
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture
            };
            ISearchIPThread.Start();

            SearchStartedTime = DateTime.Now;

            // The calling thread waits here until the worker reaches the end or a cancel arrives,
            // either from the IsCancelled callback or set by the worker itself.
            while (!IsCanceled & !EndReached)
            {
                if (IsCancelled != null)
                {
                    IsCanceled = IsCancelled();
                }
                Thread.Sleep(100);
            }

            // The worker is joined only after a normal end. After a cancel the method goes on
            // without waiting for it.
            if (EndReached)
            {
                ISearchIPThread.Join();
            }

            if (EndReached && !IsCanceled)
            {
                Cancel?.Invoke();
            }

            // After a normal end RequestedImageTime is the midpoint of the final narrowed bounds.
            JumpToPointInArchive?.Invoke(RequestedImageTime);
            GC.Collect();
            Log.Info("StartSection", ISearchResults.Any() ? $"Found result at {TimeConversion.LongToDateTime(ISearchResults.Last().TimeStamp)}" : "Found no result");
            return ISearchResults;
        }

        public void Stop() { }

        public void SetEndTime(int step)
        {
            // step is scaled by 1000 into time units: step 5 with RequestedImageTime 60000 gives
            // SearchEnd 55000.
            SearchEnd = RequestedImageTime - step * 1000;
            Log.Info("SetEndTime", $"RequestedImageTime: {RequestedImageTime}");
        }

        public void SetStartTime(int step)
        {
            // Mirrors SetEndTime: the start bound moves step*1000 units past the last requested
            // time.
            SearchStart = RequestedImageTime + step * 1000;
            Log.Info("SetStartTime", $"RequestedImageTime: {RequestedImageTime}");
        }

        /// <summary>
        /// Requests next image for ISearch Single
        /// </summary>
        private MediaFrame RequestFramesSingleSearch()
        {
            if (!_probeRequested)
            {
                // Takes the midpoint of the current bounds unless a probe time was preset: bounds
                // 0 and 10000 give 5000.
                RequestedImageTime = (SearchEndNeu + SearchStartNeu) / 2;
            }
            _probeRequested = false;

            // EndReached is set once the bounds are less than 1000 units apart, but this last
            // frame is still fetched and processed before the worker loop exits.
            if (SearchStartNeu + 1000 > SearchEndNeu)
            {
                EndReached = true;
            }

            return GetSingleImageSynchronized(RequestedImageTime);
        }

        private int CompareScene(MediaFrame data)
        {
            var imageStartMotion = ImageProcessor.CompareScenes(data, ImageStart);
            var imageEndMotion = ImageProcessor.CompareScenes(data, ImageEnd);

            // Result 2 means the frame differs from both references by more than MaxJumpValue.
            // Otherwise 0 means the frame is closer to the end image, and 1 means it is closer to
            // the start image or equally close.
            if (imageStartMotion > (int)SearchPreferences.MaxJumpValue && imageEndMotion > (int)SearchPreferences.MaxJumpValue)
            {
                return 2;
            }

            return imageStartMotion > imageEndMotion ? 0 : 1;
        }

        private void CalculateMaskOnce()
        {
            // The mask is built from the first probe frame's size and is not rebuilt for later
            // frames.
            ImageProcessor.Width = _actualSearchFrame.Width;
            ImageProcessor.DetectionMask = CalculateMask(AreaOfInterest, _actualSearchFrame.Width, _actualSearchFrame.Height);

            int i;
            for (i = 0; i < ImageProcessor.DetectionMask.Length; i += 3)
            {
                if (ImageProcessor.DetectionMask[i] > 0)
                {
                    break;
                }
            }
            // FirstByteMask is the byte index of the first masked pixel. With no masked pixel it
            // ends at or past the mask length, leaving CompareScenes an empty range.
            ImageProcessor.FirstByteMask = i;

            // Scans backwards for the last masked pixel. The scan stops at the first index not
            // above 3, and that index is the value kept when nothing is found.
            for (i = ImageProcessor.DetectionMask.Length - 3; i > 3; i -= 3)
            {
                if (ImageProcessor.DetectionMask[i] > 0)
                {
                    break;
                }
            }
            ImageProcessor.LastByteMask = i;
        }

        private void ProcessFramesSingleSearch()
        {
            // Counts consecutive probes that matched neither reference.
            var nbImageSame = 0;
            var calcMask = true;
            _probeRequested = false;

            while (!IsCanceled && !EndReached)
            {
                _actualSearchFrame = RequestFramesSingleSearch();

                // A probe without frame data ends the search as canceled.
                if (_actualSearchFrame.FrameData == null)
                {
                    IsCanceled = true;
                    return;
                }

                if (calcMask)
                {
                    calcMask = false;
                    CalculateMaskOnce();
                }

                var result = CompareScene(_actualSearchFrame);

                // The frame resembles the end image, so the change lies before it and the end
                // bound moves down to the probe time.
                if (result == 0)
                {
                    SearchEndNeu = RequestedImageTime;

                    if (_actualSearchFrame.FrameData is byte[] image)
                    {
                        AddResult((byte[])image.Clone(), RequestedImageTime, _actualSearchFrame.Width, _actualSearchFrame.Height);
                    }
                    RequestedImageTime = (SearchEndNeu + SearchStartNeu) / 2;
                    nbImageSame = 0;
                }
                else if (result == 1)
                {
                    // The frame resembles the start image, so the change lies after it and the
                    // start bound moves up to the probe time.
                    SearchStartNeu = RequestedImageTime;

                    if (_actualSearchFrame.FrameData is byte[] image)
                    {
                        AddResult((byte[])image.Clone(), RequestedImageTime, _actualSearchFrame.Width, _actualSearchFrame.Height);
                    }
                    RequestedImageTime = (SearchEndNeu + SearchStartNeu) / 2;
                    nbImageSame = 0;
                }
                else
                {
                    nbImageSame++;

                    if (_actualSearchFrame.FrameData is byte[] image)
                    {
                        AddResult((byte[])image.Clone(), RequestedImageTime, _actualSearchFrame.Width, _actualSearchFrame.Height);
                    }
                    // With neither reference matching, probes step through tenths of the range
                    // from the start bound: with bounds 0 and 10000, the third such probe requests
                    // 3000.
                    RequestedImageTime = SearchStartNeu + nbImageSame * ((SearchEndNeu - SearchStartNeu) / 10);
                    _probeRequested = true;

                    // Ten such probes in a row end the search as canceled.
                    if (nbImageSame > 9)
                    {
                        IsCanceled = true;
                    }
                }

                var progress = (RequestedImageTime - SearchStartNeu) * 200.0 / (SearchEndNeu - SearchStartNeu);

                var durationSinceStart = DateTime.Now - SearchStartedTime;

                if (UpdateProgressState != null)
                {
                    Progress.ProgressPercentage = (int)progress;
                    UpdateProgressState(Progress);
                }


                if (progress > 0)
                {
                    // Estimates remaining seconds from elapsed time and percentage: 30 s at 25
                    // gives 90 s, reported as 1 min 30 s.
                    var timeLeft = (durationSinceStart.TotalSeconds) * (100.0 - progress) / (progress);
                    var timeLeftMin = Math.Floor((timeLeft / 60));
                    var timeLeftSec = Math.Round(timeLeft - (timeLeftMin * 60));
                    UpdateTimeLeft?.Invoke((int)timeLeftMin, (int)timeLeftSec);
                }
            }
        }
    }
}
