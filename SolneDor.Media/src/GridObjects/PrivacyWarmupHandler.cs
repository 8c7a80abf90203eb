/*
 * Runs a privacy mask warmup for a camera when a fill-mode privacy mask applies. It initializes
 * the media agent on a background task, asks the agent for archive frames from the ten minutes
 * before the start time, and watches incoming frames by transaction ID. WarmupPrivacyMask starts
 * the sequence. StartPrivacyMaskWarmup sends the request once the agent connects or a one-minute
 * wait ends. IgnorePrivacyWarmupFrame collects full-frame timestamps until enough have arrived.
 * The shared PrivacyWarmup object holds the running flag, transaction ID, goto timestamp and
 * timeout timer. The warmup ends when enough frames arrive, when initialization fails or times
 * out, or when the timer fires.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SolneDor.Media.GridObjects
{
    internal class PrivacyWarmupHandler : IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(PrivacyWarmupHandler));

        private readonly ICameraGridObject _cameraGridObject;
        private readonly PrivacyMaskCheck _privacyMaskCheck;
        private readonly Action _resetContinueFrameAction;
        private readonly PrivacyWarmup _privacyWarmup;        

        /// <summary>
        /// Timestamps of full frames from matching transactions; frames from every re-request are
        /// added to the same list, so the density check covers all of them.
        /// </summary>
        private readonly List<long> _privacyWarmUpFrameTimes = new List<long>();

        private IMediaAgent MediaAgent => _cameraGridObject.MediaAgent;

        /// <summary>
        /// Recomputed on every read from the current stream mode and initialization timestamp, so a
        /// re-request may use a different window than the first request.
        /// </summary>
        private long PrivacyWarmupTimestamp => _privacyWarmup
            .GetTimestamp(_cameraGridObject.StreamMode, _cameraGridObject.InitializationTimeStamp);

        public bool IsCurrentlyRunning => _privacyWarmup.IsCurrentlyRunning;

        public long GotoTimestamp { set => _privacyWarmup.GotoTimestamp = value; }

        public int TransactionID => _privacyWarmup.TransactionID;




        internal event Action<MediaFrame> NewMediaFrameEvent;

        public PrivacyWarmupHandler(ICameraGridObject cameraGridObject,
            PrivacyMaskCheck privacyMaskCheck, 
            Action resetContinueFrameAction, PrivacyWarmup privacyWarmup = null)
        {
            _cameraGridObject = cameraGridObject;
            _privacyMaskCheck = privacyMaskCheck;
            _resetContinueFrameAction = resetContinueFrameAction;
            // Without an injected state object, the warmup timer limit is 10000 ms.
            _privacyWarmup = privacyWarmup ?? new PrivacyWarmup((long)TimeSpan.FromSeconds(10).TotalMilliseconds);
        }

        public void Dispose()
        {
            // A timer exists only after a successful start request, hence the null check.
            _privacyWarmup.Timer?.Dispose();
        }

        private void PrivacyWarmupTimerCallback(object state)
        {
            if (_privacyWarmup.IsCurrentlyRunning)
            {
                Log.Warn(nameof(PrivacyWarmupTimerCallback),
                    $"Warmup timer hit the limit of {_privacyWarmup.Timeout} milliseconds.");

                PrivacyWarmupCompleted();
            }
        }

        private void PrivacyWarmupCompleted()
        {
            _privacyWarmup.WarmupCompleted();

            // restore StreamMode when warmup completed. this was used for privacymask management in server.
            if (_cameraGridObject.StreamMode == StreamMode.LIVE_AND_ARCHIVE)
            {
                _cameraGridObject.StreamMode = StreamMode.LIVE_AND_ARCHIVE;
                return;
            }

            // Outside LIVE_AND_ARCHIVE, a positive GotoTimestamp set during the warmup is replayed
            // as an archive goto; a value of zero or less means no goto is pending.
            if (_privacyWarmup.GotoTimestamp > 0)
            {
                _cameraGridObject.Goto(GotoMode.ARCHIVE, _privacyWarmup.GotoTimestamp);
            }
        }
        public bool WarmupPrivacyMask(Action<MediaFrame> newEncodedOnetimeFrameCallback, Action resetNewEncodedFramesCallbackAction)
        {
            // Returns true without starting anything when a warmup is already running or when a
            // one-time frame callback is supplied.
            if (_privacyWarmup.IsCurrentlyRunning || newEncodedOnetimeFrameCallback != null)
            {
                return true;
            }

            var startTime = PrivacyWarmupTimestamp;
            var privacyMask = _privacyMaskCheck.GetPrivacyMask(_cameraGridObject.VideoSourceEntity, startTime);

            // A warmup is needed only if configuration doesn't skip it, the mask at the start time
            // is enabled with the FILL flag, and no earlier warmup has finished; otherwise the
            // method returns false.
            if (!ConfigurationManager.Conf.SkipPrivacyWarmup && privacyMask.Enabled &&
                privacyMask.Mode.HasFlag(PrivacyMaskMode.FILL) && !_privacyWarmup.IsFinished)
            {
                // Without READ rights on the camera entity, the method returns false before any
                // state changes.
                if (!UserHasArchiveRights())
                {
                    return false;
                }

                // Set before the background work starts, so a second call during initialization
                // returns true at once.
                _privacyWarmup.IsCurrentlyRunning = true;
                resetNewEncodedFramesCallbackAction?.Invoke();

                var initTimeout = TimeSpan.FromMinutes(1);
                var cancellationToken = new CancellationTokenSource();
                // The token cancels after one minute. The continuation runs once the task finishes
                // or the timeout elapses, whichever comes first.
                cancellationToken.CancelAfter(initTimeout);

                var initTask = Task.Run(InitMediaAgentAndWaitForConnection, cancellationToken.Token);
                // The continuation runs on whichever task finishes first; StartPrivacyMaskWarmup
                // tells the two cases apart through initTask.IsCompleted.
                Task.WhenAny(initTask, Task.Delay(initTimeout))
                    .ContinueWith(_ => StartPrivacyMaskWarmup(startTime, initTask, initTimeout));

                return true;
            }

            return false;
        }

        private bool UserHasArchiveRights()
        {
            return _cameraGridObject.UserInformationProvider.CheckUserRights(
                _cameraGridObject.Entity.ID, RightType.READ);
        }

        private void StartPrivacyMaskWarmup(long startTime, Task mediaAgentInitializationTask, TimeSpan initTimeout)
        {
            // Reached when the one-minute delay won the race or the init task was cancelled or
            // threw; the warmup is then completed without requesting frames.
            if (!mediaAgentInitializationTask.IsCompleted || mediaAgentInitializationTask.IsCanceled || mediaAgentInitializationTask.IsFaulted)
            {
                Log.Warn(nameof(StartPrivacyMaskWarmup),
                    $"Could not initialize MediaAgent within {(long)initTimeout.TotalSeconds} seconds.");

                PrivacyWarmupCompleted();
                return;
            }

            Log.Info(nameof(StartPrivacyMaskWarmup), $"startTime: {startTime}");
            // Requests the window from 600000 ms (10 minutes) before startTime up to startTime;
            // the returned transaction ID is what IgnorePrivacyWarmupFrame matches frames against.
            var result = MediaAgent.StartPrivacyWarmup(startTime - 600000, startTime, -1);
            _privacyWarmup.TransactionID = result.TransactionID;

            if (result.Error != Error.OK)
            {
                Log.Warn(nameof(StartPrivacyMaskWarmup), "StartPrivacyWarmup Failed: " + result.Error);
                _privacyWarmup.IsCurrentlyRunning = false;

                // On failure, a synthetic last frame of type PRIVACY_WARMUP_COMPLETED carrying the
                // new transaction ID is raised so subscribers learn the warmup ended; the ID is
                // narrowed to ushort.
                var frame = new MediaFrame(Error.OK)
                {
                    FrameType = FrameType.PRIVACY_WARMUP_COMPLETED,
                    TransactionID = (ushort)_privacyWarmup.TransactionID,
                    LastFrame = true
                };
                NewMediaFrameEvent?.Invoke(frame);
            }
            else
            {
                // One-shot timer: it fires once after Timeout ms and completes the warmup if it is
                // still running.
                _privacyWarmup.Timer = new Timer(PrivacyWarmupTimerCallback, null, _privacyWarmup.Timeout, Timeout.Infinite);
            }

            // Runs after both the failure branch and the success branch.
            _resetContinueFrameAction?.Invoke();
        }

        private void InitMediaAgentAndWaitForConnection()
        {
            MediaAgent.Init(StreamMode.AUTO);

            // Polls every 10 ms until the agent reports a connection.
            while (!MediaAgent.Connected)
            {
                Thread.Sleep(10);
            }
        }

        private bool IsPrivacyWarmupReadyToGetCompleted()
        {
            // Sorted copy of the list; its first and last entries give the earliest and latest
            // full-frame times, and both are 0 when the list is empty.
            var privacyWarmupFrameTimesOrdered = _privacyWarmUpFrameTimes.OrderBy(p => p).ToList();

            var endMin = privacyWarmupFrameTimesOrdered.LastOrDefault();
            var startMin = privacyWarmupFrameTimesOrdered.FirstOrDefault();

            // The required frame count is 0.9d² − 18d + 100 for a span of d minutes: a 5-minute
            // span needs 32.5 frames, a 10-minute span needs 10 (the curve's lowest point), and a
            // 20-minute span needs 100 again.
            var diffMin = ((endMin - startMin) + 1) / 60000d;
            var framesPerMin = ((0.9 * diffMin * diffMin) - 18 * diffMin) + 100;

            framesPerMin = framesPerMin < 10 ? 10 : framesPerMin;
            if (_privacyWarmUpFrameTimes.Count < framesPerMin)
            {
                // This value is frames per minute. For a 5-minute span, 32.5 / 5 = 6.5, which
                // gives (6.5 / 60) * 1000 = 108 milli-fps; the result is capped at 1000, which is
                // one frame per second.
                var fps = framesPerMin / diffMin;
                var fpMilli = (long)((fps / 60) * 1000); //SLC is in MilliFPS!

                fpMilli = fpMilli > 1000 ? 1000 : fpMilli;

                Log.Info(nameof(IsPrivacyWarmupReadyToGetCompleted),
                    $"We have {_privacyWarmUpFrameTimes.Count} frames in a time range of {diffMin} minutes --> we need {framesPerMin} frames. " +
                    $"So we want {fps}  frames per minute --> request more Privacy Warmup Frames with {fpMilli} milli fps. ");


                // The new transaction ID replaces the old one, so frames still arriving from the
                // earlier request no longer match.
                var result = MediaAgent.StartPrivacyWarmup(PrivacyWarmupTimestamp - 600000, PrivacyWarmupTimestamp, fpMilli); //600000 -> predecessor time in milli

                _privacyWarmup.TransactionID = result.TransactionID;

                return false;
            }

            return true;
        }

        internal bool IgnorePrivacyWarmupFrame(ref MediaFrame newMediaFrame)
        {
            // Frames from any other transaction are regular frames and pass through unchanged.
            if (newMediaFrame.TransactionID != _privacyWarmup.TransactionID)
            {
                return false;
            }

            newMediaFrame.IsPrivacyWarmupFrame = true;

            if (newMediaFrame.IsFullFrame)
            {
                // Only full frames count toward the density check.
                _privacyWarmUpFrameTimes.Add(newMediaFrame.TimeStamp);
            }

            if (newMediaFrame.LastFrame)
            {
                // At the end of a batch, either the warmup completes or a denser request has
                // already been sent under a new transaction ID.
                if (IsPrivacyWarmupReadyToGetCompleted())
                {
                    PrivacyWarmupCompleted();
                }

                // A PRIVACY_WARMUP_COMPLETED frame is the only one this method asks the caller to
                // drop.
                if (newMediaFrame.FrameType == FrameType.PRIVACY_WARMUP_COMPLETED)
                {
                    return true;
                }

                // Other warmup frames reach the caller with LastFrame cleared, because the frame
                // is passed by ref.
                newMediaFrame.LastFrame = false;
            }

            return false;
        }
    }
}
