using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SolneDor.Base;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// The player an archive audio tile loads its audio frames into and plays them from (AudioGridObject,
    /// ArchiveAudioPanel). Times are archive times in milliseconds.
    /// </summary>
    public interface ISoundPlayer
    {
        /// <summary>Raised when playback reaches the end of the loaded audio.</summary>
        event EventHandler<AudioEventArgs> OnAudioEnd;

        /// <summary>Raised while playing, with the current archive time.</summary>
        event EventHandler<AudioEventArgs> OnAudioTick;

        bool Playing { get; }

        /// <summary>Between SoundPlayer.MinVolume and SoundPlayer.MaxVolume.</summary>
        float Volume { get; set; }

        bool Mute { get; set; }

        void Init();

        /// <summary>Stops playback and drops the loaded audio.</summary>
        void Close();

        long GetCurrentTime();

        void Pause();

        /// <summary>
        /// Loads one audio frame that starts at the given archive time. Room tone and an audio start begin a new clip,
        /// audio (isPcm: 16-bit mono PCM) is added to it, an audio end closes it.
        /// </summary>
        void LoadByteArray(byte[] data, AudioHeader.AUDIO_FRAME_SUB_TYPE audioType, long time, bool isPcm = false);

        /// <summary>Plays the loaded audio from the given archive time on.</summary>
        void RunAt(long time);

        /// <summary>Writes the loaded audio to a file (PCM as a WAV file, other audio as it came).</summary>
        Error SaveAs(string fileName);
    }

    /// <summary>
    /// The one sound player of the client's archive audio. It keeps the audio of the current clip, plays it from
    /// RunAt's time on and reports the time on a timer, so a tile's time moves on while its audio plays.
    /// </summary>
    public class SoundPlayer : ISoundPlayer, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const float MinVolume = 0f;
        public const float MaxVolume = 1f;

        /// <summary>The archive audio is 8 kHz 16-bit mono PCM.</summary>
        public const int SampleRate = 8000;
        private const int BytesPerSample = 2;

        private const double TickIntervalMs = 100;

        private static readonly object InstanceLock = new object();
        private static SoundPlayer _instance;

        private readonly object _lock = new object();
        private readonly List<byte> _pcm = new List<byte>();
        private readonly List<byte> _encoded = new List<byte>();
        private System.Timers.Timer _tickTimer;
        private System.Media.SoundPlayer _output;
        private long _clipStartTime;
        private long _runStartTime;
        private DateTime _runStartedAt;
        private long _currentTime;
        private bool _playing;
        private float _volume = MaxVolume;

        public event EventHandler<AudioEventArgs> OnAudioEnd;
        public event EventHandler<AudioEventArgs> OnAudioTick;

        public static SoundPlayer GetInstance()
        {
            lock (InstanceLock)
            {
                return _instance ?? (_instance = new SoundPlayer());
            }
        }

        public bool Playing
        {
            get { lock (_lock) return _playing; }
        }

        public float Volume
        {
            get { return _volume; }
            set { _volume = Math.Max(MinVolume, Math.Min(MaxVolume, value)); }
        }

        public bool Mute { get; set; }

        /// <summary>Length of the loaded PCM audio in milliseconds.</summary>
        public long LoadedDuration
        {
            get { lock (_lock) return _pcm.Count / BytesPerSample * 1000L / SampleRate; }
        }

        public void Init()
        {
            lock (_lock)
            {
                if (_tickTimer != null)
                {
                    return;
                }
                _tickTimer = new System.Timers.Timer(TickIntervalMs) { AutoReset = true };
                _tickTimer.Elapsed += (s, e) => OnTick();
            }
        }

        public void Close()
        {
            lock (_lock)
            {
                StopPlaying();
                _pcm.Clear();
                _encoded.Clear();
                _clipStartTime = 0;
                _currentTime = 0;
            }
        }

        public long GetCurrentTime()
        {
            lock (_lock)
            {
                return _playing ? PlayingTime() : _currentTime;
            }
        }

        public void Pause()
        {
            lock (_lock)
            {
                if (_playing)
                {
                    _currentTime = PlayingTime();
                }
                StopPlaying();
            }
        }

        public void LoadByteArray(byte[] data, AudioHeader.AUDIO_FRAME_SUB_TYPE audioType, long time, bool isPcm = false)
        {
            lock (_lock)
            {
                switch (audioType)
                {
                    case AudioHeader.AUDIO_FRAME_SUB_TYPE.RoomTone:
                    case AudioHeader.AUDIO_FRAME_SUB_TYPE.AudioStart:
                        StopPlaying();
                        _pcm.Clear();
                        _encoded.Clear();
                        _clipStartTime = time;
                        _currentTime = time;
                        break;
                    case AudioHeader.AUDIO_FRAME_SUB_TYPE.AudioEnd:
                        break;
                    default:
                        if (data == null || data.Length == 0)
                        {
                            break;
                        }
                        if (_pcm.Count == 0 && _encoded.Count == 0)
                        {
                            _clipStartTime = time;
                        }
                        if (isPcm)
                        {
                            _pcm.AddRange(data);
                        }
                        else
                        {
                            _encoded.AddRange(data);
                        }
                        break;
                }
            }
        }

        public void RunAt(long time)
        {
            byte[] wave = null;
            lock (_lock)
            {
                StopPlaying();
                long offset = Math.Max(0, time - _clipStartTime);
                if (offset >= LoadedDurationUnlocked())
                {
                    _currentTime = time;
                    return;
                }
                _runStartTime = time;
                _runStartedAt = DateTime.UtcNow;
                _currentTime = time;
                _playing = true;
                _tickTimer?.Start();

                if (!Mute && Volume > MinVolume)
                {
                    int start = (int)(offset * SampleRate / 1000) * BytesPerSample;
                    wave = CreateWave(_pcm, start, _pcm.Count - start, Volume);
                }
            }

            if (wave != null)
            {
                PlayOutput(wave);
            }
        }

        public Error SaveAs(string fileName)
        {
            try
            {
                byte[] content;
                lock (_lock)
                {
                    if (_pcm.Count > 0)
                    {
                        content = CreateWave(_pcm, 0, _pcm.Count, MaxVolume);
                    }
                    else if (_encoded.Count > 0)
                    {
                        content = _encoded.ToArray();
                    }
                    else
                    {
                        return new Error(ErrorCode.Exportfailure);
                    }
                }
                File.WriteAllBytes(fileName, content);
                return Error.OK;
            }
            catch (Exception ex)
            {
                Log.Error(nameof(SaveAs), ex.Message);
                return new Error(ErrorCode.Exportfailure);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                StopPlaying();
                _tickTimer?.Dispose();
                _tickTimer = null;
            }
        }

        /// <summary>
        /// A WAV file (RIFF, 16-bit mono PCM at SampleRate) of the given part of the samples, scaled by the volume.
        /// </summary>
        public static byte[] CreateWave(IList<byte> pcm, int start, int count, float volume)
        {
            count -= count % BytesPerSample;
            using (var stream = new MemoryStream(44 + count))
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(new[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F' });
                writer.Write(36 + count);
                writer.Write(new[] { (byte)'W', (byte)'A', (byte)'V', (byte)'E', (byte)'f', (byte)'m', (byte)'t', (byte)' ' });
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(SampleRate);
                writer.Write(SampleRate * BytesPerSample);
                writer.Write((short)BytesPerSample);
                writer.Write((short)(8 * BytesPerSample));
                writer.Write(new[] { (byte)'d', (byte)'a', (byte)'t', (byte)'a' });
                writer.Write(count);
                for (int i = start; i < start + count; i += BytesPerSample)
                {
                    short sample = (short)(pcm[i] | (pcm[i + 1] << 8));
                    writer.Write((short)Math.Round(sample * volume));
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        private long LoadedDurationUnlocked()
        {
            return _pcm.Count / BytesPerSample * 1000L / SampleRate;
        }

        private long PlayingTime()
        {
            return _runStartTime + (long)(DateTime.UtcNow - _runStartedAt).TotalMilliseconds;
        }

        private void OnTick()
        {
            long time;
            bool ended = false;
            lock (_lock)
            {
                if (!_playing)
                {
                    return;
                }
                time = PlayingTime();
                long end = _clipStartTime + LoadedDurationUnlocked();
                if (time >= end)
                {
                    time = end;
                    _currentTime = end;
                    StopPlaying();
                    ended = true;
                }
            }

            if (ended)
            {
                OnAudioEnd?.Invoke(this, new AudioEventArgs(time));
            }
            else
            {
                OnAudioTick?.Invoke(this, new AudioEventArgs(time));
            }
        }

        private void StopPlaying()
        {
            _playing = false;
            _tickTimer?.Stop();
            try
            {
                _output?.Stop();
            }
            catch (Exception ex)
            {
                Log.Debug(nameof(StopPlaying), ex.Message);
            }
            _output?.Dispose();
            _output = null;
        }

        private void PlayOutput(byte[] wave)
        {
            try
            {
                var output = new System.Media.SoundPlayer(new MemoryStream(wave));
                lock (_lock)
                {
                    if (!_playing)
                    {
                        output.Dispose();
                        return;
                    }
                    _output = output;
                }
                output.Play();
            }
            catch (Exception ex)
            {
                // Without a sound device the time still moves on, the audio is not heard.
                Log.Info(nameof(PlayOutput), ex.Message);
            }
        }
    }
}
