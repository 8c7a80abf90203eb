using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Camera
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// This class is synchronizing archive playback. The common usage is to have one instance of the synchronizer
    /// per camera archive connection.
    /// </summary>
    public class ArchiveSynchronizer
    {
        private static readonly ILogger LogEnhancedArchive = LoggerFactory.GetLoggerForName("SolneDor.BusinessLogic.EnhancedArchivePlaybackLogs");
        readonly Stopwatch _streamTimer = new Stopwatch();
        long _startTimeStamp = -1;
        /// <summary>
        /// Sessions are keyed by the requester hash. Only hashes added by Register are accepted by
        /// the Report methods; the others are ignored.
        /// </summary>
        readonly Dictionary<int, float> _maxPlaybackSpeedPerSession = new Dictionary<int, float>();

        readonly Dictionary<int, long> _currentTimeStampPerSession = new Dictionary<int, long>();

        readonly Dictionary<int, bool> _readyForPlaybackPerSession = new Dictionary<int, bool>();

        private bool _isPlayingForwardProperty = true;
        private float _playbackSpeedProperty;
        private float _currentPlaybackSpeedProperty;
        private bool _restartingProperty;

        /// <summary>
        ///   Gets or sets the playback speed of the synchronizer.
        /// </summary>
        /// <value>
        ///   Speed -1.0F = Opposite Direction as fast as possible 0 = STOP 1.0F = Forward as fast as possible.
        /// </value>
        /// <remarks>
        ///   These are the over all limits of the archive. The real speed may depend on the camera streaming
        ///   capabilities.
        /// </remarks>
        public float PlaybackSpeed
        {
            // Changing the requested speed stops and resets the running timer. A value of zero
            // keeps the previous direction.
            get { return _playbackSpeedProperty; }
            set
            {
                _streamTimer.Stop();
                _streamTimer.Reset();
                _playbackSpeedProperty = value;
                if (value > 0)
                {
                    _isPlayingForwardProperty = true;
                }
                else if (value < 0)
                {
                    _isPlayingForwardProperty = false;
                }
            }
        }

        /// <summary>
        ///   Returns true if at least one session is not ready for playback yet (i.e. buffering) OR all sessions are
        ///   Resetted.
        /// </summary>
        public bool SynchronizedPause
        {
            get
            {
                lock (_maxPlaybackSpeedPerSessionLock)
                {
                    // Returns false when no session is registered.
                    return (_readyForPlaybackPerSession.Any(s => s.Value == false));
                }
            }
        }

        /// <summary>
        ///   Returns true if all sessions are resetted after being paused form playback.
        /// </summary>
        public bool SynchronizedRestarting
        {
            get
            {
                return _restartingProperty;
            }
        }

        /// <summary>
        ///   Reset all sessions for the specified bufferedFrameRequesterExHash to false (typically by MediaSession
        ///   Buffering)
        /// </summary>
        public void Pause(int hashCode)
        {
            lock (_maxPlaybackSpeedPerSessionLock)
            {
                if (_maxPlaybackSpeedPerSession.ContainsKey(hashCode))
                {
                    // Read before this session is marked not ready. If another session already
                    // caused a pause, the existing pause timestamp is kept, so the first pause
                    // point stays in effect. The nested lock is re-entrant on the same thread.
                    _pauseTimestamp = SynchronizedFrameTimestamp;
                    _restartingProperty = false;
                    _readyForPlaybackPerSession[hashCode] = false;
                }
            }
        }

        /// <summary>
        ///   Get the currently limiting playback speed taking all sessions into account.
        /// </summary>
        /// <value>
        ///   The current playback speed.
        /// </value>
        /// <remarks>
        ///   This is a synchronized value that might differ significantly from the PlaybackSpeed, if one or multiple
        ///   sessions do not support that speed.
        /// </remarks>
        public float CurrentPlaybackSpeed
        {
            get
            {
                return _currentPlaybackSpeedProperty;
            }
        }

        /// <summary>
        ///   Clears all registrations.
        /// </summary>
        public void ClearRegistrations()
        {
            lock (_maxPlaybackSpeedPerSessionLock)
            {
                _maxPlaybackSpeedPerSession.Clear();
                _currentTimeStampPerSession.Clear();
                _readyForPlaybackPerSession.Clear();
            }
        }

        /// <summary>
        ///   Updates the timestamp on the CurrentTimeStamp property of a registered session.
        /// </summary>
        /// <param name="bufferedFrameRequesterExHash">
        ///   The BufferedFrameRequester extended hash.
        /// </param>
        /// <param name="timestamp"> The timestamp. </param>
        public void ReportNewCurrentTimeStampPerSession(int bufferedFrameRequesterExHash, long timestamp)
        {
            lock (_maxPlaybackSpeedPerSessionLock)
            {
                if (_maxPlaybackSpeedPerSession.ContainsKey(bufferedFrameRequesterExHash))
                {
                    _currentTimeStampPerSession[bufferedFrameRequesterExHash] = timestamp;
                }    
            }
        }

        /// <summary>
        ///   Marks a session as ready for playback
        /// </summary>
        /// <param name="bufferedFrameRequesterExHash">
        ///   The BufferedFrameRequester extended hash.
        /// </param>
        public void ReportReadyForPlaybackPerSession(int bufferedFrameRequesterExHash)
        {
            lock (_maxPlaybackSpeedPerSessionLock)
            {
                if (_maxPlaybackSpeedPerSession.ContainsKey(bufferedFrameRequesterExHash))
                {
                    _readyForPlaybackPerSession[bufferedFrameRequesterExHash] = true;
                    // Stays true while any registered session is still not ready. The early return
                    // leaves it set, and it is cleared only once every session has reported ready.
                    _restartingProperty = true;
                    foreach (var key in _maxPlaybackSpeedPerSession.Keys)
                    {
                        bool tmpFlag;
                        if (!_readyForPlaybackPerSession.TryGetValue(key, out tmpFlag) || !tmpFlag)
                        {
                            return;
                        }
                    }
                    _restartingProperty = false;
                }
            }
        }

        /// <summary>
        ///   A client reportst the maximuum supported playback speed of its session to the synchronizer.
        /// </summary>
        /// <param name="bufferedFrameRequesterExHash">The buffered frame requester ex hash.</param>
        /// <param name="speed">The speed.</param>
        /// <remarks>
        ///   Setting this property may result in a change of the CurrentPlaybackSpeed, if the new speed is the
        ///   maximum or minimum supported playback speed.
        /// </remarks>
        public void ReportNewMaxPlaybackSpeed(int bufferedFrameRequesterExHash, float speed)
        {
            try
            {
                lock (_maxPlaybackSpeedPerSessionLock)
                {
                    if (_maxPlaybackSpeedPerSession.ContainsKey(bufferedFrameRequesterExHash))
                    {
                        _maxPlaybackSpeedPerSession[bufferedFrameRequesterExHash] = speed;
                        if (IsPlayingForward)
                        {
                            // Playing forward, the slowest session limits the whole group. The
                            // timer restarts from the furthest timestamp reached.
                            var newPlaybackSpeed = _maxPlaybackSpeedPerSession.Values.Min();
                            if (newPlaybackSpeed != _currentPlaybackSpeedProperty)
                            {
                                LogEnhancedArchive.Debug(
                                    "ReportNewMaxPlaybackSpeed", "Setting Playbackspeed to :" +
                                                                 newPlaybackSpeed +
                                                                 " requested Speed was:" + PlaybackSpeed);
                                _currentPlaybackSpeedProperty = newPlaybackSpeed;
                                _streamTimer.Stop();
                                _streamTimer.Reset();
                                // With speed zero or no reported timestamps, the timer stays
                                // stopped and SynchronizedRunningTimestamp falls back to frame
                                // timestamps.
                                if (_currentPlaybackSpeedProperty != 0 && _currentTimeStampPerSession.Count > 0)
                                {
                                    _startTimeStamp = _currentTimeStampPerSession.Values.Max();
                                    _streamTimer.Restart();
                                }
                            }
                        }
                        else
                        {
                            // Playing backwards the speeds are negative, so Max picks the one
                            // closest to zero. For example, with -2 and -4 this gives -2, and the
                            // timer restarts from the earliest timestamp.
                            var newPlaybackSpeed = _maxPlaybackSpeedPerSession.Values.Max();
                            if (newPlaybackSpeed != _currentPlaybackSpeedProperty)
                            {
                                LogEnhancedArchive.Debug(
                                    "ReportNewMaxPlaybackSpeed", "Setting Playbackspeed to :" +
                                                                 newPlaybackSpeed +
                                                                 " requested Speed was:" + PlaybackSpeed);
                                _currentPlaybackSpeedProperty = newPlaybackSpeed;
                                _streamTimer.Stop();
                                _streamTimer.Reset();
                                if (_currentPlaybackSpeedProperty != 0 && _currentTimeStampPerSession.Count > 0)
                                {
                                    _startTimeStamp = _currentTimeStampPerSession.Values.Min();
                                    _streamTimer.Restart();
                                }
                            }
                        }


                    }
                }
            }
            catch ( Exception ex )
            {
                LogEnhancedArchive.Debug( "ReportNewMaxPlaybackSpeed", "Exception  :" + ex.Message );
            }
        }


        /// <summary>
        /// Gets the synchronized frame timestamp either last reported frame or paused value
        /// </summary>
        public long SynchronizedFrameTimestamp
        {
            get
            {
                lock (_maxPlaybackSpeedPerSessionLock)
                {
                    // While paused with a recorded pause point, the timestamp is frozen at that
                    // point.
                    if (SynchronizedPause && _pauseTimestamp != -1)
                    {
                        return _pauseTimestamp;
                    }
                    else
                    {
                        // Returns 0 when no session has reported a timestamp yet.
                        if (_currentTimeStampPerSession.Count == 0)
                        {
                            return 0;
                        }
                        if (IsPlayingForward)
                        {
                            var maxTimestamp = _currentTimeStampPerSession.Values.Max();
                            return maxTimestamp;
                        }
                        else
                        {
                            var minTimestamp = _currentTimeStampPerSession.Values.Min();
                            return minTimestamp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the synchronized running timestamp which is not by a recieved stream, but by a running timer
        /// </summary>
        public long SynchronizedRunningTimestamp
        {
            get
            {
                if (CurrentPlaybackSpeed == 0 || !_streamTimer.IsRunning)
                {
                    return SynchronizedFrameTimestamp;
                }
                // Example: start 10000, 500 ms elapsed at speed 2 gives 11000. At speed -1 it
                // gives 9500.
                var virtualTimestamp = _startTimeStamp + (long)(_streamTimer.ElapsedMilliseconds * CurrentPlaybackSpeed);
                return virtualTimestamp;
            }
        }


        /// <summary>
        ///   Unregisters the specified BufferedFrameRequester ex hash.
        /// </summary>
        /// <param name="bufferedFrameRequesterExHash">
        ///   The BufferedFrameRequester ex hash.
        /// </param>
        public void UnRegister(int bufferedFrameRequesterExHash)
        {
            lock (_maxPlaybackSpeedPerSessionLock)
            {
                _maxPlaybackSpeedPerSession.Remove(bufferedFrameRequesterExHash);
                _currentTimeStampPerSession.Remove(bufferedFrameRequesterExHash);
                _readyForPlaybackPerSession.Remove(bufferedFrameRequesterExHash);
            }
        }

        /// <summary>
        ///   Registers the specified BufferedFrameRequester extended hash.
        /// </summary>
        /// <param name="bufferedFrameRequesterExHash">
        ///   The BufferedFrameRequester extended hash.
        /// </param>
        public void Register(int bufferedFrameRequesterExHash)
        {
            lock (_maxPlaybackSpeedPerSessionLock)
            {
                if (!_maxPlaybackSpeedPerSession.ContainsKey(bufferedFrameRequesterExHash))
                {
                    // A new session starts with a maximum speed of 0. Playing forward, Min stays 0
                    // until every session has reported a speed.
                    _maxPlaybackSpeedPerSession.Add(bufferedFrameRequesterExHash, 0);
                }
            }
        }

        #region helper functions

        private bool IsPlayingForward { get { return _isPlayingForwardProperty; } }

        /// <summary>
        ///   Gets a value indicating whether [archive is full speed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if full speed; otherwise, <c>false</c>.
        /// </value>
        public bool IsFullspeed
        {
            get
            {
                // Single.MaxValue and Single.MinValue are used as the markers for "as fast as
                // possible" forwards and backwards.
                if (PlaybackSpeed == Single.MaxValue || PlaybackSpeed == Single.MinValue)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        ///   Determines whether the specified buffered frame requester ex hash is registered.
        /// </summary>
        /// <param name="bufferedFrameRequesterExHash">
        ///   The buffered frame requester ex hash.
        /// </param>
        /// <returns> </returns>
        public bool IsRegistered(int bufferedFrameRequesterExHash)
        {
            lock (_maxPlaybackSpeedPerSessionLock)
            {
                return _maxPlaybackSpeedPerSession.ContainsKey(bufferedFrameRequesterExHash);
            }
        }

        private readonly object _maxPlaybackSpeedPerSessionLock = new object();

        /// <summary>
        ///   Represents the current timestamp at which the video was paused. Is -1 if not paused.
        /// </summary>
        private long _pauseTimestamp = -1;


        /// <summary>
        ///   Calculates the Timings.
        /// </summary>
        /// <param name="frameTimestamp">The current frame timestamp.</param>
        /// <param name="bufferedFrameRequesterExHash">The session that outputs the current frame.</param>
        /// <returns>
        /// -2 means we have to retransmit because this stream is behind
        /// -1 means that we have to drop this frame
        /// >0 indicates the amount of milliseconds to wait before we output this frame
        /// </returns>
        public long CalculateTimings(long frameTimestamp, int bufferedFrameRequesterExHash)
        {
            long waitForOutput = 0;

            lock (_maxPlaybackSpeedPerSessionLock)
            {
                if (!(_maxPlaybackSpeedPerSession.ContainsKey(bufferedFrameRequesterExHash)))
                {
                    // 0 means the frame is output immediately.
                    return waitForOutput; //Should not happen but better output than crash;
                }
            }

            if (IsFullspeed)
            {
                return waitForOutput; // fullspeed
            }

            var playerPlaybackSpeed = CurrentPlaybackSpeed;
            // When the synchronized speed is still zero, the requested speed is used for the
            // calculation instead.
            if (CurrentPlaybackSpeed == 0)
            {
                playerPlaybackSpeed = PlaybackSpeed;
            }

            if (SynchronizedPause)
            {
                // While paused, a frame before the pause point in the playing direction returns
                // its negative distance. Frames at or beyond the pause point return 0.
                var pauseTimestamp = _pauseTimestamp;
                if (pauseTimestamp != 0)
                {
                    if (IsPlayingForward)
                    {
                        var pauseDist = frameTimestamp - pauseTimestamp;
                        if (pauseDist < 0)
                        {
                            return pauseDist;
                        }
                    }
                    else
                    {
                        var pauseDist =  pauseTimestamp - frameTimestamp;
                        if (pauseDist < 0)
                        {
                            return pauseDist;
                        }
                    }
                }
                return waitForOutput; // paused and frame already in the past, show as fast as possible.
            }

            if (playerPlaybackSpeed == 0)
            {
                return waitForOutput; // stopped, no speed to derive a wait from
            }

            var streamTimerStart = _startTimeStamp;
            if (CurrentPlaybackSpeed == 0 || !_streamTimer.IsRunning)
            {
                streamTimerStart = SynchronizedFrameTimestamp;
            }

            var elapsedMilliSeconds = _streamTimer.ElapsedMilliseconds;

            if (IsPlayingForward)
            {
                // Example: frame 11000, timer start 10000, speed 2 and 300 ms elapsed gives 500 -
                // 300 = 200 ms to wait. A negative result means the frame is already late.
                waitForOutput = (long)(((frameTimestamp - streamTimerStart) / playerPlaybackSpeed) - elapsedMilliSeconds);
            }
            else
            {
                waitForOutput = (long)(((streamTimerStart - frameTimestamp) / -playerPlaybackSpeed) - elapsedMilliSeconds);
            }
            return waitForOutput;

        }

        #endregion

    }
}
